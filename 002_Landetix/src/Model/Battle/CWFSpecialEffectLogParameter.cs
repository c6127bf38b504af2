/*
 * Collects the non-empty display messages of a reviser's effects into an array for the battle log.
 * Build counts the usable messages first, then fills an array of exactly that size. A null
 * reviser, no effects, or only empty messages gives an empty array rather than null.
 */
namespace Landetix.Model.Battle
{
	/// <summary>
	/// CWF特殊効果log parameter: ログにCWF特殊効果の条件を渡す
	/// </summary>
	public class CWFSpecialEffectLogParameter
	{		
		public class SpecialEffectMessage
		{
			public SpecialEffectMessage(string _message) { this.message = _message; }
			
			public string message { get; private set; }
		}

		/// <summary>
		/// The special effect messages.
		/// </summary>
		public SpecialEffectMessage[] specialEffectMessages { get; private set; }		
		
		//コンストラクタ
		private CWFSpecialEffectLogParameter(SpecialEffectMessage[] specialEffects) {
			// Copies the array, so later changes to the caller's array do not reach the log.
			if(specialEffects!=null && specialEffects.Length >0 ) {
				this.specialEffectMessages = (SpecialEffectMessage[])specialEffects.Clone();
			}
			else {
				this.specialEffectMessages = new SpecialEffectMessage[0];
			}
		}
		
		public static CWFSpecialEffectLogParameter Build(CWFSpecialEffectReviser reviser) {
			SpecialEffectMessage[] validEffectList = null;			
			if(reviser != null && reviser.DoseExistAnyValidEffect){
				var resultLength = 0;
				foreach(var effect in reviser.ValidEffectList) {					
					// ShowMessage is read once when counting and again when filling. Both passes
					// must use the same test so the array fits exactly.
					if(string.IsNullOrEmpty(effect.ShowMessage) == false) {
						resultLength++;
					}
				}				
				
				if(resultLength > 0) {
					validEffectList = new SpecialEffectMessage[resultLength];
					var count = 0;
					foreach(var effect in reviser.ValidEffectList) {					
						if(string.IsNullOrEmpty(effect.ShowMessage) == false) {
							validEffectList[count] = new SpecialEffectMessage(effect.ShowMessage);
							count++;
						}
					}					
				}
			}
			
			return new CWFSpecialEffectLogParameter(validEffectList);
		}
	}
}
