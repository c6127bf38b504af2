/*
 * Base for featured-content components. It provides an IsClosed flag backed by a protected field
 * that subclasses can set directly, plus empty virtual Initialize, Close, Start and Update hooks
 * to override.
 */
namespace Landetix.GameComponent.FeaturedContent
{
    using Common;

    public class FeaturedContentObject : GameBehaviour, IFeaturedContentObject
    {
        protected bool isClosed;

        public bool IsClosed
        {
            get
            {
                return this.isClosed;
            }
            set
            {
                this.isClosed = value;
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Close()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }
    }
}
