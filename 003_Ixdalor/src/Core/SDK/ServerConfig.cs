namespace Ixdalor.Core.SDK
{
    /// <summary>
    /// The platform servers the SDK can talk to; URLConfig.initialize sets its URLs from one.
    /// </summary>
    public class ServerConfig
    {
        public enum ServerType
        {
            production,
            sandbox,
            test_service,
            dev_service,
            dev_sandbox
        }
    }
}
