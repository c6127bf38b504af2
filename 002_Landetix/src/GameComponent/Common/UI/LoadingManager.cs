/*
 * Reference-counts requests for one shared loading indicator. Each Open increments the count and
 * creates or revives the indicator; each Close decrements it a frame later and closes the
 * indicator only when the count reaches zero. Open, Open, Close therefore leaves it shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI {
    /// <summary>
    /// LoadingIndicatorを管理するクラス。
    /// </summary>
    public class LoadingManager : TeldaRel.Singleton<LoadingManager> {
        private LoadingIndicator currentIndicator;
        private int indicatorCount = 0;
        
        public static void Open() {
            var instance = TeldaRel.Singleton<LoadingManager>.Instance;
            instance.indicatorCount++;
            if (instance.currentIndicator == null) {
                instance.currentIndicator = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
            }
            // A reused indicator that is in the middle of closing is interrupted so it stays
            // visible.
            if (instance.currentIndicator.State == LoadingIndicatorState.Closing) {
                instance.currentIndicator.InterruptClose();
            }
        }
        
        public static void Close() {
            var instance = TeldaRel.Singleton<LoadingManager>.Instance;
            instance.StartCoroutine(instance.CloseInternal());
        }
        
        private IEnumerator CloseInternal() {
            yield return null; // 複数のシーンが同じフレームで Open と Close を操作する事があるので、本処理を1フレーム遅延させている
            
            // A Close without a matching Open only logs a warning and leaves the count unchanged.
            if (this.indicatorCount <= 0) {
                Debug.LogWarning ("Tried to call LoadingManager.Close before calling LoadingManager.Open.");
                yield break;
            }
            
            this.indicatorCount--;
            // An indicator that is already closing is left alone.
            if (this.indicatorCount <= 0 && this.currentIndicator != null && this.currentIndicator.State != LoadingIndicatorState.Closing) {
                this.currentIndicator.Close();
            }
        }
    }
}
