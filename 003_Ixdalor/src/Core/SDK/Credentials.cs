namespace Ixdalor.Core.SDK
{
    /// <summary>
    /// The consumer key and secret the application signs its platform requests with; Session
    /// keeps the one shared instance.
    /// </summary>
    public class Credentials
    {
        public string ConsumerKey { get; set; }

        public string ConsumerSecret { get; set; }
    }
}
