/*
 * A confirmation dialog that lists two groups of characters in fixed frame arrays, one for high
 * rarity and one for low rarity. SetCharacterList fills each array by index and hides frames with
 * no matching character. The yes button invokes the OnYesButtonClicked delegate and then closes
 * the dialog. The base UICloseDialog open and close hooks turn a background object on before
 * opening and off after the close animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment
{
    /// <summary>
    /// キャラ入れ替え是非を確認するダイアログ
    /// </summary>
    public class CharacterBanishmentConfirmDialog : UICloseDialog
    {
        /// <summary>
        /// レアリティが高いキャラクターのフレーム
        /// </summary>
        [SerializeField]
        private ListSimpleCharacterController[] highRarityCharacterFrame;

        /// <summary>
        /// レアリティが低いキャラクターのフレーム
        /// </summary>
        [SerializeField]
        private ListSimpleCharacterController[] lowRarityCharacterFrame;

        /// <summary>
        /// 背景のオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject backgroundObject;

        /// <summary>
        /// 「はい」ボタンがクリックされたときのコールバック
        /// </summary>
        public Action OnYesButtonClicked = delegate {  };

        /// <summary>
        /// キャラクターの一覧をセットする
        /// </summary>
        /// <param name="resouceCache">リソースのキャッシュ</param>
        /// <param name="highRarityCharacters">
        /// 交換対象のキャラクターのうちレアリティの高いキャラクターの一覧
        /// (フレームの数を超えた分は表示されません)
        /// </param>
        /// <param name="lowRarityCharacters">
        /// 交換対象のキャラクターのうちレアリティの低いキャラクターの一覧
        /// (フレームの数を超えた分は表示されません)
        /// </param>
        public void SetCharacterList(
            IResourceCache resouceCache,
            List<UserCharacterModel> highRarityCharacters,
            List<UserCharacterModel> lowRarityCharacters)
        {
            // レアリティの値が大きいキャラクターの表示
            for (int highRarityCharacterIndex = 0; highRarityCharacterIndex < this.highRarityCharacterFrame.Length; highRarityCharacterIndex++)
            {
                // 指定したキャラクターの描画
                if (highRarityCharacterIndex < highRarityCharacters.Count)
                {
                    // Frame i shows character i. Characters past the frame count are dropped, and
                    // frames past the list count are hidden. For example, 3 frames and 2
                    // characters: frames 0 and 1 are shown and frame 2 is hidden. Both lists must
                    // be non-null, because Count is read.
                    highRarityCharacterFrame[highRarityCharacterIndex].gameObject.SetActive(true);
                    // The empty MoveNext loop runs the frame's initializer to completion in this
                    // call.
                    IEnumerator iter = highRarityCharacterFrame[highRarityCharacterIndex].GetInitializer(resouceCache, highRarityCharacters[highRarityCharacterIndex].CharacterModel);
                    while (iter.MoveNext())
                    {
                    }
                }
                // 指定していないフレームは表示しない
                else
                {
                    highRarityCharacterFrame[highRarityCharacterIndex].gameObject.SetActive(false);
                }
            }

            // レアリティの値が小さいキャラクターの表示
            for (int lowRarityCharacterIndex = 0; lowRarityCharacterIndex < this.lowRarityCharacterFrame.Length; lowRarityCharacterIndex++)
            {
                // 指定したキャラクターの描画
                if (lowRarityCharacterIndex < lowRarityCharacters.Count)
                {
                    // Same index rule as the high-rarity loop, applied to the separate low-rarity
                    // frame array.
                    lowRarityCharacterFrame[lowRarityCharacterIndex].gameObject.SetActive(true);
                    IEnumerator iter = lowRarityCharacterFrame[lowRarityCharacterIndex].GetInitializer(resouceCache, lowRarityCharacters[lowRarityCharacterIndex].CharacterModel);
                    while (iter.MoveNext())
                    {
                    }
                }
                // 指定していないフレームは表示しない
                else
                {
                    lowRarityCharacterFrame[lowRarityCharacterIndex].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 「はい」ボタンをクリックしたときの処理
        /// </summary>
        public void OnYesButtonClick()
        {
            // The handler runs before Close, so it sees the dialog still open. If the handler
            // throws, Close is not reached.
            this.OnYesButtonClicked();
            this.Close();
        }

        /// <summary>
        /// ダイアログが表示される前のイベント
        /// </summary>
        protected override void OnPreDialogOpen()
        {
            // Turned on before the open animation, so the background is already in place as the
            // dialog appears.
            this.backgroundObject.SetActive(true);
        }

        /// <summary>
        /// ダイアログが閉じられたときのイベント
        /// </summary>
        protected override void OnDialogCloseAnimationFinish()
        {
            // Turned off only after the close animation finishes, so the background stays visible
            // while the dialog closes.
            this.backgroundObject.SetActive(false);
        }
    }
}
