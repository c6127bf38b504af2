using Landetix.GameComponent.Common.UI;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
    /// <summary>
    /// はいといいえの二択のダイアログ
    /// </summary>
    public class YesNoDialogController : GameBehaviour
    {
        /// <summary>
        /// ダイアログを消す際のイベント
        /// </summary>
        public event Action Close = () => { };

        /// <summary>
        /// ダイアログのメッセージ
        /// </summary>
        [SerializeField]
        private UILabel messageLabel;

        /// <summary>
        /// 「はい」ボタンのUIButton
        /// </summary>
        [SerializeField]
        private UIButton yesButton;

        /// <summary>
        /// 「いいえ」ボタンのUIButton
        /// </summary>
        [SerializeField]
        private UIButton noButton;

        /// <summary>
        /// ダイアログのAnimation
        /// </summary>
        private Animation anim;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        /// <param name="yesCallback">はいボタンを押した時に呼ぶコールバック</param>
        /// <param name="noCallback">いいえボタンを押した時に呼ぶコールバック</param>
        public void Initialize(string message, Action yesCallback, Action noCallback)
        {
            this.messageLabel.text = message;
            this.yesButton.onClick.Add(new EventDelegate(() => yesCallback()));
            this.noButton.onClick.Add(new EventDelegate(() => noCallback()));
            this.anim = GetComponent<Animation>();
        }

        /// <summary>
        /// ダイアログ表示
        /// </summary>
        public void Show()
        {
            // Plays the clip only when both the Animation and the clip exist; otherwise the dialog
            // shows with no animation.
            if (this.anim && this.anim["ShowDialog"])
            {
                this.anim.Play("ShowDialog");
            }
        }

        /// <summary>
        /// ダイアログ非表示
        /// </summary>
        public void Hide()
        {
            StartCoroutine(HideEnumerator());
        }

        /// <summary>
        /// ダイアログ非表示
        /// </summary>
        /// <returns></returns>
        private IEnumerator HideEnumerator()
        {
            if (this.anim && this.anim["HideDialog"])
            {
                this.anim.Play("HideDialog");

                while (this.anim.isPlaying)
                {
                    yield return null;
                }
            }

            Close();
        }

        #region MonoBehaviour method

        // Use this for initialization
        void Start() { }

        // Update is called once per frame
        void Update() { }

        #endregion MonoBehaviour method
    }
}
