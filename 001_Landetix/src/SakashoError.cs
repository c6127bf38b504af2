using System.Collections;

/// <summary>
/// An error answer of the native side or the server. Its JSON is
/// {"responseCode": HTTP status (0 when the request never left the device),
///  "errorCode": the decimal SakashoErrorId as text, "detail": anything the server adds}.
/// </summary>
public class SakashoError
{
	public SakashoError(string json)
	{
		Hashtable answer = Sakasho.JSON.MiniJSON.jsonDecode(json) as Hashtable;
		if (answer == null) {
			// Not an error object: the whole text is the detail, and the id stays UNKNOWN.
			ErrorCode = ((int)SakashoErrorId.UNKNOWN).ToString();
			ErrorDetailJSON = json;
			return;
		}
		ResponseCode = answer["responseCode"] == null ? 0 : System.Convert.ToInt32(answer["responseCode"]);
		ErrorCode = answer["errorCode"] == null ? ((int)SakashoErrorId.UNKNOWN).ToString() : answer["errorCode"].ToString();
		ErrorDetailJSON = answer["detail"] == null ? string.Empty : Sakasho.JSON.MiniJSON.jsonEncode(answer["detail"]);
	}

	/// <summary>HTTP status of the answer; 0 when no server answered.</summary>
	public int ResponseCode { get; private set; }

	/// <summary>The SakashoErrorId's number, as decimal text.</summary>
	public string ErrorCode { get; private set; }

	/// <summary>The server's detail object as JSON, or an empty string.</summary>
	public string ErrorDetailJSON { get; private set; }

	/// <summary>Builds the JSON of an error answer.</summary>
	public static string Encode(int responseCode, string errorCode, object detail)
	{
		Hashtable answer = new Hashtable();
		answer["responseCode"] = responseCode;
		answer["errorCode"] = errorCode;
		answer["detail"] = detail;
		return Sakasho.JSON.MiniJSON.jsonEncode(answer);
	}

	public override string ToString()
	{
		return string.Format("SakashoError responseCode:{0} errorCode:{1} detail:{2}", ResponseCode, ErrorCode, ErrorDetailJSON);
	}
}
