/*
 * Sets the clear-reward title sprite for a round range, capping the range at 4 so that higher
 * ranges reuse that sprite, then resizes the sprite to its native size.
 */
using UnityEngine;

namespace Landetix.GameComponent.Pvp.BattleResult
{
	public class ClearTitleController : GameBehaviour 
    {
        [SerializeField]
        private UISprite spriteRange;

        [SerializeField]
        private RoundRangeType rangeType = RoundRangeType.Range1;

        public void Initialize(RoundRangeType rangeType)
        {
            this.rangeType = rangeType;
            SetRange();
        }

        private void SetRange()
        {
            int nRange = Mathf.Min((int)rangeType, 4);
            this.spriteRange.spriteName = "clear_reward" + nRange;
            this.spriteRange.MakePixelPerfect();
        }
	}
}
