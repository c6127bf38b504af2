/*
 * Simple dialog that fills a message label and a title label through Initialize; Start and Update
 * are empty, so the labels change only when Initialize is called.
 */
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
    // クローズボタンしかない汎用的なダイアログ
    public class SimpleCloseDialogController : GameDialogBase
    {
        [SerializeField]
        UILabel messageLabel;

        [SerializeField]
        UILabel titleLabel;

        public void Initialize(string message, string title)
        {
            this.messageLabel.text = message;
            this.titleLabel.text = title;
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
