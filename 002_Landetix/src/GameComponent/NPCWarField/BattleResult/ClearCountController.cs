/*
 * Shows a range badge and a two-digit counter with sprites. Initialize stores the range and the
 * count, then sets the range sprite and both digit sprites.
 */
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
		public class ClearCountController : GameBehaviour
		{
				[SerializeField]
				private UISprite	spriteRange;
	
				[SerializeField]
				private UISprite	spriteNumber0;
	
				[SerializeField]
				private UISprite	spriteNumber1;
	
				[SerializeField]
				[Range(0, 99)]
				private int			count			= 0;
	
				[SerializeField]
				private RoundRangeType rangeType 	= RoundRangeType.Range1;
	
				public void Initialize(RoundRangeType rangeType, int nCount)
				{
						this.rangeType	= rangeType;
						this.count		= nCount;
		
						this.SetRange();
						this.SetCount();
				}
	
				private void SetRange()
				{
						// The enum's integer value is capped at 4, so every higher range shows the
						// same "for_clear4" sprite.
						int nRange					= Mathf.Min((int)this.rangeType, 4);
						this.spriteRange.spriteName = string.Format("for_clear{0}", nRange);
						this.spriteRange.MakePixelPerfect();
				}
	
				private void SetCount()
				{
						// Only the last two digits are shown. 123 becomes 23 and shows "2" and
						// "3", while 7 leaves the tens sprite empty and shows "7".
						int nValue 				= this.count % 100;
			
						if (nValue < 10)
						{
								this.spriteNumber0.spriteName = string.Empty;
								this.spriteNumber1.spriteName = nValue.ToString();
						}
						else
						{
								int n10			 			= nValue/10;
								int n1						= nValue%10;
					
								this.spriteNumber0.spriteName = n10.ToString();
								this.spriteNumber1.spriteName = n1.ToString();
						}
				}
		}
}
