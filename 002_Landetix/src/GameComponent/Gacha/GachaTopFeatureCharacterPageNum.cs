/*
 * Displays a page number whose background switches between an active and an inactive look by
 * fading two animation objects against each other. backgroundObj is indexed by BackgroundStatus,
 * so element 0 is the inactive look and element 1 the active look, and the array needs at least
 * two elements. Enable and Disable either set both alphas at once or tween them over fadeDuration.
 */
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
    /// <summary>
    /// フィーチャー武将：ページ番号
    /// </summary>
    public class GachaTopFeatureCharacterPageNum : GameBehaviour
    {
        private enum BackgroundStatus
        {
            Off,
            On,
        }

        /// <summary>
        /// ページ番号
        /// </summary>
        [SerializeField]
        private UILabel num;

        /// <summary>
        /// 背景
        /// </summary>
        [SerializeField]
        private UISprite background;

        /// <summary>
        /// 背景オブジェクトたち
        /// </summary>
        [SerializeField]
        private AnimationObject[] backgroundObj;

        /// <summary>
        /// 色変化の所要時間
        /// </summary>
        [SerializeField]
        private float fadeDuration;
    
        /// <summary>
        /// ページ番号の値を変更する
        /// </summary>
        /// <param name="num"></param>
        public void SetNum(uint num)
        {
            this.num.text = num.ToString();
        }

        /// <summary>
        /// アクティブパターンに変更する
        /// </summary>
        public void Enable(bool isImmediately = false)
        {
            // With isImmediately the alphas jump straight to their final values; otherwise both
            // fades run together over fadeDuration, so one look crossfades into the other.
            if (isImmediately)
            {
                backgroundObj[(int)BackgroundStatus.On].ForceSetAlpha(true);
                backgroundObj[(int)BackgroundStatus.Off].ForceSetAlpha(false);
            }
            else
            {
                backgroundObj[(int)BackgroundStatus.On].TweenAlpha(null, true, fadeDuration);
                backgroundObj[(int)BackgroundStatus.Off].TweenAlpha(null, false, fadeDuration);
            }
        }

        /// <summary>
        /// 非アクティブパターンに変更する
        /// </summary>
        public void Disable(bool isImmediately = false)
        {
            // Mirror of Enable: the inactive object becomes visible and the active one hidden.
            if (isImmediately)
            {
                backgroundObj[(int)BackgroundStatus.On].ForceSetAlpha(false);
                backgroundObj[(int)BackgroundStatus.Off].ForceSetAlpha(true);
            }
            else
            {
                backgroundObj[(int)BackgroundStatus.On].TweenAlpha(null, false, fadeDuration);
                backgroundObj[(int)BackgroundStatus.Off].TweenAlpha(null, true, fadeDuration);
            }
        }
    }
}
