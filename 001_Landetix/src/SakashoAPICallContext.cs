/// <summary>
/// The handle a wrapper returns for one API call: the callback id its answer will come back on.
/// </summary>
public class SakashoAPICallContext
{
	public SakashoAPICallContext(int callbackId)
	{
		CallbackId = callbackId;
	}

	public int CallbackId { get; private set; }
}
