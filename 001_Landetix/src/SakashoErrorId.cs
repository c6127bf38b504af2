/// <summary>
/// The error ids of the SDK and its server. An error answer carries the number as decimal text
/// (SakashoError.ErrorCode). The SAKASHO_ERROR_n names are the server's numbered errors; where the
/// SDK has its own name for one of them, that name shares the number.
/// </summary>
public enum SakashoErrorId
{
	UNKNOWN = 0,
	Unknown = UNKNOWN,
	Undefined = UNKNOWN,

	// Client and connection
	HTTP_BODY_NOT_FOUND = 100,
	STORE_SERVER_ERROR = 101,
	USER_CANCELLED = 102,

	// Server's numbered errors
	SAKASHO_ERROR_123 = 123,
	CLIENT_APP_VERSION_MISMATCH = SAKASHO_ERROR_123,
	SAKASHO_ERROR_171 = 171,
	SAKASHO_ERROR_1014 = 1014,

	// Validation
	ErrorValidationCorrectionRequired = 200,

	// Payment and inventory
	INSUFFICIENT_CURRENCY = 300,
	REQUIRE_BIRTH_YEAR = 301,
	LIMIT_OF_BIRTHDAY_PURCHASE = 302,
	OVERFLOW_YEAR_COST = 303,
	INVENTORY_NOT_FOUND = 304,

	// Friends
	AlreadyFriend = 400,
	MaxCountExceed = 401,

	// Rankings
	HighscoreUnavailable = 500,
	NO_RANKING = 501,
	NO_SCORING_INTERVAL = 502,
	NO_SCORE_IN_RANKING = 503,
	NO_TARGET_IN_RANKING = 504,
	SAKASHO_RANKING_NORECORD = 505,
	SAKASHO_RANKING_LOST = 506,
	SAKASHO_RANKING_BAN = 507,
	SAKASHO_RANKING_RULEINVALID = 508,

	// Message board, black list and NG words of the middleware server
	MIDDLEWARE_SERVER_BBS_THREAD_NOT_FOUND_ERROR = 600,
	MIDDLEWARE_SERVER_BBS_THREAD_READ_NOT_ALLOW_ERROR = 601,
	MIDDLEWARE_SERVER_BBS_COMMENT_NOT_FOUND_ERROR = 602,
	MIDDLEWARE_SERVER_BBS_MAX_COMMENTS_OVER = 603,
	ERR_BULLETIN_INVALID_COMMENT_INDEX_THE_REST_OF_SUCCESSED = 604,
	MIDDLEWARE_SERVER_BLACK_LIST_ADD_COUNT_OVER = 605,
	MIDDLEWARE_SERVER_NGWORD_IS_INCLUDED = 606,
}
