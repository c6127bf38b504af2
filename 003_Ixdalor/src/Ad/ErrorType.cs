namespace Ixdalor.Ad
{
    /// <summary>
    /// This is the enum to indicate the type of error happens when finding/showing the Ad
    /// </summary>
    public enum ErrorType
    {
				/// <summary>Internal error.</summary>
				INTERNAL_ERROR, 
				/// <summary>Invalid request/</summary>
				INVALID_REQUEST, 
				/// <summary>Network error.</summary>
				NETWORK_ERROR, 
				/// <summary>There is not ads to be shown.</summary>
				NO_FILL, 
				/// <summary>Platform side error.</summary>
				SERVER_ERROR
    }
}
