namespace TeldaRel
{
    /// <summary>
    /// The object that JobManager's jobs run on: made on first use and kept across scenes.
    /// </summary>
    public class JobManagerBehaviour : Singleton<JobManagerBehaviour>
    {
    }
}
