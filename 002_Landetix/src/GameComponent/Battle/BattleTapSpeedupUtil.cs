/*
 * Helpers that make battle waits and animations run faster while the screen is held, using the
 * battle HUD's screen tap detection. Each member first checks whether the battle HUD singleton
 * exists. Without it, they fall back to a plain WaitForSeconds, to false, or to normal speed, so
 * they can also be called outside a battle scene.
 */
using Landetix.GameComponent;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// TapSpeedupを行うクラスです。
    /// </summary>
	public static class BattleTapSpeedupUtil
	{	
		// 戦闘中、タップ中の倍速デフォルト値
		public  const float _tapSpeedupScaleDefault = 1.75f;
		/// <summary>
		/// Every speed-up here uses this factor; with the default 1.75, a held tap makes animations
		/// run at 1.75 times their normal speed.
		/// </summary>
		public const float TapSpeedupScale = _tapSpeedupScaleDefault;

        /// <summary>
        /// BattleSceneSingletonBaseがなければ通常のWaitForSecondsを返します。
        /// </summary>
		public static YieldInstruction WaitTime(float waitTime) {
            if (BattleSceneSingletonBase<BattleHUD>.DoseExist) {
                // How the wait changes while the screen is tapped is decided by the HUD's
                // detector; without a HUD the full waitTime is always waited.
                return BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.WaitIfNotScreenIsTapped(waitTime);
            } else {
                return new WaitForSeconds(waitTime);
            }
		}

        /// <summary>
        /// BattleSceneSingletonBaseがなければ通常のWaitForSecondsを返します。
        /// </summary>
		public static YieldInstruction WaitTimeDouble(float waitTime)
		{
			// The scale is handed to the detector, which applies it while the screen is tapped;
			// the fallback ignores it and waits the full time.
			float scale = BattleTapSpeedupUtil.TapSpeedupScale;
            if (BattleSceneSingletonBase<BattleHUD>.DoseExist) {
                return BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.WaitIfScreenTapDoubleSpeed(waitTime, scale);
            } else {
                return new WaitForSeconds(waitTime);
            }
		}

        /// <summary>
        /// タップされているかを取得します。
        /// BattleSceneSingletonBaseがなければfalseを返します。
        /// </summary>
        public static bool IsScreenPressed
		{
			get 
            {
                if (BattleSceneSingletonBase<BattleHUD>.DoseExist) {
				    // Reads the HUD's pressed state at the moment of the call; without a HUD there
				    // is nothing to press, so false is returned.
				    return BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.IsPressed;
                } else {
                    return false;
                }
			}
		}

        /// <summary>
        /// タップされている場合にスピードアップする処理を共通化したものになります。
        /// 返されるboolがtrueの場合は必ずタップされていたので、
        /// 呼び出し側で何らかのキー解除するなりの処理を行ってください。
        /// ※タップが用意だったりタップ自体が一概に難しいため、「タップされていた事」を返します。
        /// BattleSceneSingletonBaseがなければ通常のAnimationのスピードをそのまま返します。
        /// </summary>
        /// <param name="anim">AnimationComponent</param>
        /// <returns>タップされたか</returns>
        public static bool CheckAndSetTapSpeedUp(Animation anim)
        {
			float scale = BattleTapSpeedupUtil.TapSpeedupScale;

			bool tapped = false;

			// Reset to 1 when the screen is not pressed, so releasing the tap returns every state
			// to normal speed on the next call; for example, held gives 1.75 and released gives 1.
			float speed = 1f;
			if (IsScreenPressed) {
				speed = scale;
				tapped = true;
			}

            // Iterating an Animation yields its AnimationStates, so every clip, playing or not,
            // gets the same speed.
            foreach (AnimationState state in anim) {
                state.speed = speed;
			}

			return tapped;
        }
    }
}
