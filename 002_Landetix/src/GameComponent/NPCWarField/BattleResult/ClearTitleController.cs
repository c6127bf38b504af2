/*
 * Sets the clear-reward title sprite from the round range, capping the range value at 4 as
 * ClearCountController does.
 */
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
		public class ClearTitleController : GameBehaviour
		{
				[SerializeField]
				private UISprite		spriteRange;
	
				[SerializeField]
				private RoundRangeType	rangeType = RoundRangeType.Range1;
	
				public void Initialize(RoundRangeType rangeType)
				{
						this.rangeType = rangeType;
		
						this.SetRange();
				}
	
				private void SetRange()
				{
						// For example, a range value of 2 gives "clear_reward2", and any value
						// above 4 gives "clear_reward4".
						int nRange					= Mathf.Min((int)this.rangeType, 4);
						this.spriteRange.spriteName = string.Format("clear_reward{0}", nRange);
						this.spriteRange.MakePixelPerfect();
				}		
		}
}
