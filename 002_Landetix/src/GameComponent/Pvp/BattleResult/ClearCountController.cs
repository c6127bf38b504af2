/*
 * Shows a round-range sprite followed by a count of up to four digit sprites. It places the count
 * label, the first digit and a centering offset from the range sprite's width and the digit width.
 * Initialize draws the range before the count because SetCount reads the range sprite's width
 * after MakePixelPerfect has resized it. With three 20-unit digits, the count label sits 60 units
 * past the range sprite's right edge plus half its own width, and the offset moves to −20.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.BattleResult
{
    public class ClearCountController : GameBehaviour
    {
        [SerializeField]
        private GameObject offsetObject;

        [SerializeField]
        private UISprite spriteRange;

        [SerializeField]
        private UISprite spriteCount;

        [SerializeField]
        private List<UISprite> spriteNumbers;

        [SerializeField, Range(0, 1000)]
        private int count = 0;

        [SerializeField]
        private RoundRangeType rangeType = RoundRangeType.Range1;

        public void Initialize(RoundRangeType rangeType, int nCount)
        {
            this.rangeType = rangeType;
            this.count = nCount;
            SetRange();
            SetCount();
        }

    	private void SetRange()
    	{
            // Range values above 4 share the sprite for 4.
            int nRange = Mathf.Min((int)rangeType, 4);
            this.spriteRange.spriteName = "for_clear" + nRange;
            this.spriteRange.MakePixelPerfect();
    	}

        private int GetDigit(int n)
        {
            // Returns the decimal digit count, counting 0 as one digit. Any value from 1000 up
            // counts as four, which matches the modulo 10000 in SetCount.
            if (n < 10)
            {
                return 1;
            }
            if (n < 100)
            {
                return 2;
            }
            if (n < 1000)
            {
                return 3;
            }
            return 4;
        }

        private void SetCount()
        {
            // 代入値を制限
            int targetCount = count % 10000;

            // 桁数を求める
            int n = GetDigit(targetCount);

            // 桁ごとの数字
            int[] nums = new int[]
            {
                (targetCount / 1) % 10,
                (targetCount / 10) % 10,
                (targetCount / 100) % 10,
                (targetCount / 1000) % 10,
            };

            // 個々の数字の幅
            int numWidth = spriteNumbers[0].width;

            // countの位置調整　_rangeの位置＋_rangeの横幅/2+「桁数」*個々の数字の幅+_countの横幅/2
            this.spriteCount.transform.localPosition = this.spriteRange.transform.localPosition
                + new Vector3(this.spriteRange.width * 0.5f + (float)n * numWidth + this.spriteCount.width*0.5f, 0f, 0f);

            // Offsetの位置調整
            this.offsetObject.transform.localPosition = new Vector3(-(n-1) * numWidth * 0.5f, 0f, 0f);

            // 1桁目数字の位置調整
            this.spriteNumbers[0].transform.localPosition = this.spriteRange.transform.localPosition
                + new Vector3(this.spriteRange.width * 0.5f + ((float)n-1 + 0.5f) * numWidth, 0f, 0f);

            // nums holds digits ones first, and the loop indexes spriteNumbers 0 to 3, so the list
            // needs four sprites. For count 105, n is 3 and nums is [5,0,1,0]: the tens 0 lies
            // within n and is drawn as "0", while the thousands 0 lies beyond n and is blanked.
            // Count 0 gives n 1 and shows a single "0".
            for (int i = 0; i < 4; i++)
            {
                if (nums[i] == 0)
                {
                    if (i < n)
                    {
                        this.spriteNumbers[i].spriteName = nums[i].ToString();
                    }
                    else
                    {
                        this.spriteNumbers[i].spriteName = string.Empty;
                    }
                }
                else
                {
                    this.spriteNumbers[i].spriteName = nums[i].ToString();
                }
            }
        }
    }
}
