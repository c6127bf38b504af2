/*
 * Keeps one lazily created, shared Session that caches a consumer key and secret in a Credentials
 * object. Callers reach it through Instance, store the pair with SetConsumer, and read the pair
 * back through Credentials.
 */
using Ixdalor;

namespace Ixdalor.Core.SDK
{
    internal class Session
    {
        // Singleton object.
        private static Session instance;

        // Credentials cache.
        private Credentials credentials = new Credentials();

        public Session() { }

        // Property for singleton instance.
        public static Session Instance
        {
            get
            {
                // The first read creates the instance, and every later read returns that same
                // object.
                if (instance == null)
                    instance = new Session();
                return instance;
            }
        }

        // Set consumer...
        public void SetConsumer(string consumerKey, string consumerSecret)
        {
            this.credentials.ConsumerKey = consumerKey;
            this.credentials.ConsumerSecret = consumerSecret;
        }

        public Credentials Credentials
        {
            get
            {
                // Returns the one Credentials object created with this Session, so values written
                // by SetConsumer show through it.
                return this.credentials;
            }
        }
    }
}
