/*
 * Draws a flag count of 0–99 with "f"-prefixed digit sprites. One-digit values use a single sprite
 * and blank the two-digit pair; larger values blank the single sprite and fill the tens and ones
 * sprites.
 */
using UnityEngine;

namespace Landetix.GameComponent.Pvp.BattleResult
{
	public class FlagNumberController : MonoBehaviour
    {
        [SerializeField]
        private UISprite spriteNumber;
        
        [SerializeField]
        private UISprite spriteNumber0;

        [SerializeField]
        private UISprite spriteNumber1;

        [SerializeField, Range(0, 99)]
        private int count = 0;

        public void Initialize(int nCount)
        {
            this.count = nCount;
            SetCount();
        }

        private void SetCount()
        {
            // 代入値を制限
            int targetCount = count % 100;

            if (targetCount < 10)
            {
                this.spriteNumber.spriteName = NumberToString(targetCount);
                this.spriteNumber0.spriteName = string.Empty;
                this.spriteNumber1.spriteName = string.Empty;
            }
            else
            {
                // For 37, the tens sprite gets "f3" and the ones sprite "f7"; 137 is first reduced
                // to 37 by the modulo.
                int tensDigit = (targetCount / 10);
                int onesDigit = (targetCount % 10);

                this.spriteNumber.spriteName = string.Empty;
                this.spriteNumber0.spriteName = NumberToString(tensDigit);
                this.spriteNumber1.spriteName = NumberToString(onesDigit);
            }
        }

        private string NumberToString(int n)
        {
            return "f" + n;
        }

        public void SetAmount(uint n)
        {
            // Forwards the amount cast to int, for callers that hold a uint.
            Initialize((int)n);
        }
	}
}
