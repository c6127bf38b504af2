/*
 * Turns the callback-based SakashoMaster.GetMasters into a job. The constructor hands a
 * GetMastersFunction to Initialized, and CallFunction starts the request and returns an unfinished
 * SakashoAsyncResult. Later, one of the two callbacks finalizes the job's AsyncResult.
 */
namespace TeldaRel.Sakasho
{
    /// <summary>
    /// Fetches the named master tables from the server; the answer's JSON is in AsyncResult.ResultData.
    /// </summary>
    public class SakashoGetMastersJob : ResultfulJob<SakashoAsyncResult>
    {
        public SakashoGetMastersJob(string[] names, string name = "Anonymous")
        {
            this.Initialized(new GetMastersFunction(names), name);
        }

        private class GetMastersFunction : AsyncFunction<SakashoAsyncResult>
        {
            private readonly string[] names;

            public GetMastersFunction(string[] names)
            {
                this.names = names;
            }

            protected override SakashoAsyncResult CallFunction()
            {
                SakashoMaster.GetMasters(this.names, this.OnSuccess, this.OnError);
                return new SakashoAsyncResult();
            }

            private void OnSuccess(string json)
            {
                // Success always records response code 200 and an empty error code, because the
                // success callback carries only the JSON.
                this.AsyncResult.Finalized(true, json, 200, string.Empty);
            }

            private void OnError(SakashoError error)
            {
                // On failure the error's detail JSON goes where the result data would be, along
                // with the error's own response code and error code.
                this.AsyncResult.Finalized(false, error.ErrorDetailJSON, error.ResponseCode, error.ErrorCode);
            }
        }
    }
}
