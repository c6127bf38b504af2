/*
 * Turns NGUI press events on this object into battle tap events and exposes the held state to wait
 * coroutines. OnPress sends TAP on press and RELEASE on release to the BattleEventHandler
 * singleton, and it toggles the shared pressed flag. While that flag is set, Update sends
 * TAP_CONTINUOUS every frame. The two public wait methods start coroutines on this component that
 * poll the same flag: one ends early on a tap, the other speeds up its clock once it sees a tap.
 */
namespace Landetix.GameComponent.Battle
{
    using UnityEngine;

    /// <summary>
    /// 画面タップの検出
    /// </summary>
    public class BattleScreenTapDetection : MonoBehaviour
    {
        /// <summary>
        /// 画面タップが押されているか
        /// </summary>
        private bool bPressed = false;

        /// <summary>
        /// 画面タップが押されているか
        /// </summary>
        public bool IsPressed
        {
            get { return bPressed; }
        }
        
        /// <summary>
        /// 画面の押下・解放
        /// </summary>
        /// <param name="isPressed">押されているか</param>
        public void OnPress(bool isPressed)
        {
            // マウスクリックが始まった場合の処理
            if (isPressed)
            {
                // TAP is sent before the flag is set, so handlers reached from this call still see
                // IsPressed as false.
                BattleSceneSingletonBase<BattleEventHandler>.Instance.EventScreenTap(BattleScreenTapEvent.TAP);
                // Tap開始
                bPressed = true;
            }
            else
            {
                // Tap終了
                BattleSceneSingletonBase<BattleEventHandler>.Instance.EventScreenTap(BattleScreenTapEvent.RELEASE);
                bPressed = false;
            }
        }

        /// <summary>
        /// タップ中
        /// </summary>
        private void Update()
        {
            if (IsPressed)
            {
                // Sent every frame for as long as the press lasts, in addition to the single TAP
                // sent at press.
                BattleSceneSingletonBase<BattleEventHandler>.Instance.EventScreenTap(BattleScreenTapEvent.TAP_CONTINUOUS);
            }
        }

        /// <summary>
        /// タップされるまで、または経過待機時間まで待つ
        /// </summary>
        private System.Collections.IEnumerator WaitIfNotScreenIsTappedJob(float waitTime)
        {
            float elapsedTime = 0.0f;
            
            // Ends once waitTime of scaled time has passed, or on the first frame IsPressed is
            // seen. A waitTime of 0 or less finishes without yielding a frame.
            while (elapsedTime < waitTime)
            {
                if (IsPressed)
                {
                    break;
                }
                
                // Time.deltaTime follows Time.timeScale, so while the time scale is 0 the wait
                // never times out and only a tap ends it.
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            
            yield break;
        }

        /// <summary>
        /// 処理スピードアップの為のタップの監視
        /// </summary>
        /// <param name="waitTime">経過待機時間</param>
        public Coroutine WaitIfNotScreenIsTapped(float waitTime)
        {
            // The coroutine runs on this component, so deactivating or destroying the component
            // stops the wait.
            return StartCoroutine(WaitIfNotScreenIsTappedJob(waitTime));
        }

        /// <summary>自然な経過時間か、早送り（スピードアップ）による経過時間かを管理して待つ</summary>
        /// <param name="waitTime">経過待機時間</param>
        /// <param name="tapTimeScale">画面タップ中の経過時間の倍率</param>
        private System.Collections.IEnumerator WaitIfScreenTapDoubleSpeedJob(float waitTime, float tapTimeScale)
        {
            float elapsedTime = 0.0f;
            var isTapSpeedupped = false;

            while (elapsedTime < waitTime)
            {
                // Tap状態を1度でも見つけたら、加速フラグを立てる
                if (!isTapSpeedupped && IsPressed)
                {
                    isTapSpeedupped = true;
                }
                
                // 経過時間に加速するか
                var deltaTime = Time.deltaTime * (isTapSpeedupped ? tapTimeScale : 1.0f);
                elapsedTime += deltaTime;
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// 進化時の高速動作(タップし続けて、処理のスピードアップを狙える)ため
        /// ベースのものとは別のWaitFunctionを持たせる
        /// </summary>
        /// <param name="waitTime">経過待機時間</param>
        /// <param name="tapTimeScale">画面タップ中の経過時間の倍率</param>
        public Coroutine WaitIfScreenTapDoubleSpeed(float waitTime, float tapTimeScale)
        {
            // Returns the started coroutine so callers can yield on it.
            return StartCoroutine(WaitIfScreenTapDoubleSpeedJob(waitTime, tapTimeScale));
        }
    }
}
