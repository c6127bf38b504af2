/*
 * One row of the profile message list. Initialize stores the message ID and text and shows the
 * text on the label. The selector later reads ID from whichever cell is centered.
 */
using UnityEngine;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// ユーザーメッセージリストのセルです。
    /// </summary>
    public class UserProfileMessageListCell : GameBehaviour
    {
        private uint id = new uint();
        private string message = null;

        [SerializeField]
        private UILabel messageLabel = null;

        /// <summary>
        /// IDを取得します。
        /// </summary>
        public uint ID { get { return this.id; } }

        /// <summary>
        /// メッセージを取得します。
        /// </summary>
        public string Message { get { return this.message; } }

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        /// <param name="id">ユーザーメッセージリストのID</param>
        /// <param name="message">表示するメッセージ</param>
        public void Initialize(uint id, string message)
        {
            // Both values are stored before the label is set, so ID and Message match the shown
            // text.
            this.message = message;
            this.id = id;

            this.messageLabel.text = this.message;
        }
    }
}
