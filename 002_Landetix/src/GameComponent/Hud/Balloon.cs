/*
 * Speech-balloon widget: sets a message label, enables or disables an optional tap button with a
 * callback, and plays show or hide clips on its Animation component. A tracked state turns
 * repeated Show or Hide calls into no-ops.
 */
using System;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.GameComponent;

namespace Landetix.GameComponent.Hud {
    /// <summary>
    /// 吹き出しコンポーネント
    /// </summary>
    public class Balloon : GameBehaviour {
        enum AnimationState {
            Showed,
            Hidden,
        }
        [SerializeField] string showAnimationName;
        [SerializeField] string hideAnimationName;
        [SerializeField] UILabel messageLabel;
        [SerializeField] UIButton button;
        /// <summary>
        /// Starts Hidden, so the first Show plays the show clip and a Hide before any Show does
        /// nothing.
        /// </summary>
        AnimationState state = AnimationState.Hidden;

       

        System.Action onTapButton;

        public string Message {
            get {
                if (messageLabel == null) {
                    return string.Empty;
                }
                return messageLabel.text;
            }
        }

        /// <summary>
        /// The callback is stored even when no button is assigned; in that case a warning is logged
        /// if tapping was requested or a callback was given.
        /// </summary>
        public void Setup(string message = null, bool isTappable = false, System.Action onTapButton = null) {
            SetMessage(message);
            this.onTapButton = onTapButton;

            if (button == null) {
                if (isTappable || onTapButton != null) {
                    Debug.LogWarning("button needs to be set when isTappable is true!");
                }
            } else if (isTappable) {
                button.isEnabled = true;
            } else {
                button.isEnabled = false;
            }
        }

        // messageLabelを設定します
        public void SetMessage(string message) {
            if (messageLabel == null) {
                Debug.LogWarning("messageLabel is not set!");
                return;
            }
            // Null and empty messages both clear the label.
            if (string.IsNullOrEmpty(message)) {
                messageLabel.text = string.Empty;
            } else {
                messageLabel.text = message;
            }
        }

        // 開いている場合はアニメーションを戻さず固定
        public void Show() {
            // Stopping first lets the new clip replace any hide clip still playing.
            if (state == AnimationState.Showed) {
                return;
            }

            this.GetComponent<Animation>().Stop();
            this.GetComponent<Animation>().clip = this.GetComponent<Animation>().GetClip(showAnimationName);
            this.GetComponent<Animation>().Play();

            state = AnimationState.Showed;

        }

        //　閉じている場合は何もしない
        public void Hide() {
            if (state == AnimationState.Hidden) {
                return;
            }

            this.GetComponent<Animation>().Stop();
            this.GetComponent<Animation>().clip = this.GetComponent<Animation>().GetClip(hideAnimationName);
            this.GetComponent<Animation>().Play();
            state = AnimationState.Hidden;
        }

        // タップ時にコールバックを実行します
        public void OnTapButton() {
            // Does nothing when Setup was given no callback.
            if (onTapButton != null) {
                onTapButton();
            }
        }
    }
}
