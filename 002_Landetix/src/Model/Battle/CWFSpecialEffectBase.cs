using Landetix.Library;
using Landetix.Dao.MasterData;
namespace Landetix.Model.Battle {
	/// <summary>
	/// CWFSpecialEffectの基底クラス
	/// </summary>
	public class CWFSpecialEffectBase {
		/// <summary>
		/// The master entry.
		/// </summary>
		protected ChallengeWarFieldSpecialEffectMasterEntry masterEntry;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Landetix.Model.Battle.CWFSpecialEffectBase"/> class.
		/// </summary>
		/// <param name="masterEntry">Master entry.</param>
		public CWFSpecialEffectBase(ChallengeWarFieldSpecialEffectMasterEntry masterEntry) {
			this.masterEntry = masterEntry;
		}
		
		public virtual string ShowMessage {
			get {
				// No master entry gives an empty string, which the log builder skips.
				if(this.masterEntry == null) {
					return string.Empty;
				}
				return this.masterEntry.Description;
			}
		}
	}
}
