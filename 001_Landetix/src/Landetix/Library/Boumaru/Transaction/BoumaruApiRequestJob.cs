/*
 * Base for Boumaru API request jobs that produce a BoumaruApiAsyncResult. Timeout and
 * PostSessionIfUnauthorized read and write straight through to the function a subclass stores.
 */
using TeldaRel;

namespace Landetix.Library.Boumaru.Transaction {
	public abstract class BoumaruApiRequestJob : ResultfulJob<BoumaruApiAsyncResult> {
		/// <summary>
		/// Reading or setting either property before a subclass assigns this throws
		/// NullReferenceException.
		/// </summary>
		protected BoumaruApiRequestFunction BoumaruApiRequestFunction;

		public bool PostSessionIfUnauthorized {
			get {
				return this.BoumaruApiRequestFunction.PostSessionIfUnauthorized;
			}
			set {
				this.BoumaruApiRequestFunction.PostSessionIfUnauthorized = value;
			}
		}

		public float Timeout {
			get {
				return this.BoumaruApiRequestFunction.Timeout;
			}
			set {
				this.BoumaruApiRequestFunction.Timeout = value;
			}
		}
	}
}
