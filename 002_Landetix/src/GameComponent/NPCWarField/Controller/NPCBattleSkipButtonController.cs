/*
 * Toggles and displays the battle-skip setting held on a user war-field data entry. Initialize
 * must be called with the entry before clicks do anything, and it sets the icons without
 * animation. Each click flips IsSkipBattle on that entry, then plays the text tween for the new
 * state and hides the other state's text. Without an entry, both the click and the refresh log a
 * warning and return.
 */
using UnityEngine;
using Landetix.Dao.PlayerData;


namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// 【戦闘スキップ】ボタンを管理するコントローラ
    /// </summary>
    public class NPCBattleSkipButtonController : GameBehaviour
    {
        #region フィールド変数

        /// <summary>
        /// ボタンテキスト用トゥイーナ（ON時）
        /// </summary>
        [SerializeField]
        private UIPlayTween playTextsTweenerOn = null;

        /// <summary>
        /// ボタンテキスト用トゥイーナ（OFF時）
        /// </summary>
        [SerializeField]
        private UIPlayTween playTextsTweenerOff = null;

        /// <summary>
        /// 通常時ボタンアイコン
        /// </summary>
       [SerializeField]
        private UISprite manualIcon = null;

        /// <summary>
        /// スキップ時ボタンアイコン
        /// </summary>
        [SerializeField]
        private UISprite skipIcon = null;

        // 『クリソウミ戦場』明細エントリ
        private UserNPCWarFieldDataEntry warFieldDataEntry;

        #endregion

        #region フィールドプロパティ

        /// <summary>
        /// 『クリソウミ戦場』ユーザデータプロパティ
        /// </summary>
        private UserNPCWarFieldDataEntry WarFieldDataEntry
        {
            get
            {
                return warFieldDataEntry;
            }
            set
            {
                warFieldDataEntry = value;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="entry">『クリソウミ戦場』ユーザデータ</param>
        public void Initialize(UserNPCWarFieldDataEntry entry)
        {
            // Passes false so the first icon state is set without playing the ON/OFF text tween.
            WarFieldDataEntry = entry;

            SetSkipButton(false);
        }

        /// <summary>
        /// 破棄時の処理
        /// </summary>
        private void OnDestroy()
        {
            // Drops the reference to the entry when the object is destroyed.
            this.warFieldDataEntry = null;
        }

        /// <summary>
        /// ボタン押下時の処理
        /// </summary>
        public void OnClickButton()
        {
            if (null == WarFieldDataEntry)
            {
                Debug.LogWarning("warFieldDataEntry is null.");
                return;
            }

            // 現在の戦闘スキップ設定を反転させます
            WarFieldDataEntry.IsSkipBattle = !warFieldDataEntry.IsSkipBattle;

            // The setting is written straight onto the entry given to Initialize; the refresh then
            // animates to the new state.
            SetSkipButton();
        }

        /// <summary>
        /// 戦闘スキップ状態に応じた、ボタンの切り替えを行います
        /// </summary>
        /// <param name="isAnime">アニメーションを行うか</param>
        private void SetSkipButton(bool isAnime = true)
        {
            if (null == WarFieldDataEntry)
            {
                Debug.LogWarning("warFieldDataEntry is null.");
                return;
            }

            // Icons switch on every call, while the tween and text swap below run only when
            // isAnime is true.
            bool isSkipOn = WarFieldDataEntry.IsSkipBattle;
            
            // アイコンの切り替え
            ChangeIcon(isSkipOn);
            
            if (!isAnime)
            {
                return;
            }
            
            if (isSkipOn)
            {
                // The ON tweener plays forward. Its sprite is enabled with fillAmount reset to 0
                // so the fill starts empty, and its label is shown. The OFF sprite and label are
                // hidden, so only one state's text is visible.
                playTextsTweenerOn.Play(true);

                playTextsTweenerOn.GetComponent<UISprite>().enabled = true;
                playTextsTweenerOn.GetComponent<UISprite>().fillAmount = 0;

                playTextsTweenerOn.GetComponentInChildren<UILabel>().enabled = true;

                playTextsTweenerOff.GetComponent<UISprite>().enabled = false;
                playTextsTweenerOff.GetComponentInChildren<UILabel>().enabled = false;
            }
            else
            {
                // Mirror of the ON branch, for the OFF tweener.
                playTextsTweenerOff.Play(true);

                playTextsTweenerOff.GetComponent<UISprite>().enabled = true;
                playTextsTweenerOff.GetComponent<UISprite>().fillAmount = 0;

                playTextsTweenerOff.GetComponentInChildren<UILabel>().enabled = true;

                playTextsTweenerOn.GetComponent<UISprite>().enabled = false;
                playTextsTweenerOn.GetComponentInChildren<UILabel>().enabled = false;
            }
        }

        /// <summary>
        /// 戦闘スキップ状態のアイコンを切り替えます
        /// </summary>
        /// <param name="isSkipOn">true:スキップON, false:スキップOFF</param>
        public void ChangeIcon(bool isSkipOn)
        {
            // The manual icon shows when skip is off and the skip icon when it is on, so exactly
            // one is active.
            manualIcon.gameObject.SetActive(!isSkipOn);
            skipIcon.gameObject.SetActive(isSkipOn);
        }

        #endregion
    }
}
