/*
 * Shows one scenario tab's lock and selection state. When locked, the button is disabled, its
 * marker hidden and every LockButton locked. When unlocked, the button is tappable only if not
 * selected, and the marker shows the selection. Initialize must run before Setup, because the lock
 * helpers read cachedGO.
 */
using Landetix.GameComponent.Tutorial;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
    /// <summary>
    /// シナリオ画面選択が画面に表示しているシナリオかどうかで表示を切り替える代わりのクラス
    /// </summary>
    public class ScenarioTypeSelectorButton : GameBehaviour
    {
        [SerializeField] private UIButton button;
        [SerializeField] private GameObject selectedMarkerGO;
        [SerializeField] private LockButton[] lockButtons;

        /// <summary>
        /// キャッシュ用
        /// </summary>
        private GameObject cachedGO;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Must be called before Setup, since Lock and Unlock dereference cachedGO.
            cachedGO = gameObject;
        }

        /// <summary>
        /// ロック状態と選択状態を渡してUIを切り替える
        /// </summary>
        /// <param name="isLocked"></param>
        /// <param name="isSelected"></param>
        public void Setup(bool isLocked, bool isSelected)
        {
            //ロックされている
            if (isLocked)
            {
                Lock();

                // A lock overrides selection: a locked tab is neither tappable nor marked, even
                // when it is the current one.
                button.isEnabled = false;
                selectedMarkerGO.SetActive(false);
            }
            //ロックされていない
            else
            {
                Unlock();

                //選択状態じゃないならタップできる
                button.isEnabled = !isSelected;
                // The marker is visible exactly when the tab is unlocked and selected.
                selectedMarkerGO.SetActive(isSelected);
            }
        }

        /// <summary>
        /// 鍵をかける
        /// </summary>
        private void Lock()
        {
            // LockButton calls are skipped while inactive, so the owner must activate the object
            // before Setup for the lock visuals to change.
            if (cachedGO.activeInHierarchy)
            {
                foreach (LockButton lockButton in lockButtons)
                {
                    lockButton.Lock();
                }
            }
        }

        /// <summary>
        /// 鍵を開ける
        /// </summary>
        private void Unlock()
        {
            if (cachedGO.activeInHierarchy)
            {
                foreach (LockButton lockButton in lockButtons)
                {
                    lockButton.Unlock();
                }
            }
        }
    }
}
