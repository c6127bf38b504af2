/*
 * Fills a dialog for one calendar area from its model. It sets the title, a description with gift
 * details, a background material built from the event's textures, an opened stamp, and buttons
 * whose visibility and label depend on the event type. Initialize must run before the click
 * handlers, which pass the stored AreaModel or its cut scene model to the public callbacks. The
 * callbacks default to empty lambdas, so invoking them with no subscriber does nothing.
 */
using System;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.AdventCalendar;
using Landetix.Model.Item;
using Landetix.Model.Scenario;
using UnityEngine;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.AdventCalendar.Popup
{
    /// <summary>
    /// アドベントカレンダーのエリアポップアップ
    /// </summary>
    public class AdventCalendarAreaPopup : GameDialogBase
    {
        #region serialize field
        /// <summary>タイトルのラベル</summary>
        [SerializeField]
        UILabel titleLabel;

        /// <summary>テキストのラベル</summary>
        [SerializeField]
        UILabel textLabel;

        /// <summary>アドベントカレンダー背景テクスチャ</summary>
        [SerializeField]
        UITexture imageTexture;

        /// <summary>画面遷移ボタン</summary>
        [SerializeField]
        GameObject goToSceneButton;

        /// <summary>カットシーン再生ボタン</summary>
        [SerializeField]
        GameObject goToCutSceneButton;

        /// <summary>スタンプオブジェクト</summary>
        [SerializeField]
        GameObject stampObject;
        #endregion

        #region fields
        /// <summary>別の画面へ移動するイベントのコールバック</summary>
        public Action<AdventAreaModel> OnGoToOtherSceneCallback = (a) => { };

        /// <summary>カットシーンを再生するイベントのコールバック</summary>
        public Action<AdventCutSceneModel> OnPlayCutSceneCallback = (a) => { };
        #endregion

        #region property
        /// <summary>
        /// アドベントカレンダーのエリアのモデルを返却する
        /// </summary>
        public AdventAreaModel AreaModel { get; private set; }
        #endregion

        #region public method
        /// <summary>
        /// アドベントカレンダーのエリアのモデルを初期化する
        /// </summary>
        /// <param name="areaModel">初期化に使用するモデル</param>
        public void Initialize(AdventAreaModel areaModel)
        {
            // Stored first because the button handlers read AreaModel and the material step takes
            // its event ID from it.
            this.AreaModel = areaModel;

            //左上テキスト文章を取得
            this.titleLabel.text = areaModel.EventModel.Title;

            //説明文章を取得
            this.textLabel.text = GetDescriptionText(areaModel);

            //アドベントカレンダー背景画像をパスとして取得
            this.imageTexture.material = this.ReplaceMaterial(this.imageTexture.material, this.AreaModel.EventModel.ID);

            //スタンプの表示非表示
            stampObject.SetActive(areaModel.IsOpened == true ? true : false);

            //遷移先情報、ボタン文字情報取得
            ScenarioTypeLockChecker lockChecker = new ScenarioTypeLockChecker();
            // The label is looked up once and rewritten only by the cases that show or may show
            // the button.
            UILabel gotoButtonText = this.goToSceneButton.GetComponentInChildren<UILabel>();
            // Types not listed leave the button's visibility and label unchanged; reinforcement
            // and event scenario buttons are hidden while that scenario type is locked, but their
            // label is still set.
            switch (areaModel.EventModel.Type)
            {
            case AdventEventType.ShowPopupDefault:
                // 表示のみ
                this.goToSceneButton.SetActive(false);
                break;
            case AdventEventType.ShowPopupURL:
                // 外部URLへ
                this.goToSceneButton.SetActive(true);
                gotoButtonText.text =  TeldaRel.Localize.Text.Get("AdventCalendar.AreaPopup.ShowPopupURL");
                break;
            case AdventEventType.ShowPopupWorld:
                // ワールドマップ
                this.goToSceneButton.SetActive(true);
                gotoButtonText.text =  TeldaRel.Localize.Text.Get("AdventCalendar.AreaPopup.ShowPopupWorld");
                break;
            case AdventEventType.ShowPopupReinforce:
                // 戦場選択画面
                bool isReinforceScenarioLocked = lockChecker.CheckIfReinforcementScenarioLocked();
                this.goToSceneButton.SetActive(!isReinforceScenarioLocked);
                gotoButtonText.text =  TeldaRel.Localize.Text.Get("AdventCalendar.AreaPopup.ShowPopupReinforce");
                break;
            case AdventEventType.ShowPopupEvent:
                // イベントシナリオ画面
                bool isEventScenarioLocked = lockChecker.CheckIfEventScenarioLocked();
                this.goToSceneButton.SetActive(!isEventScenarioLocked);
                gotoButtonText.text =  TeldaRel.Localize.Text.Get("AdventCalendar.AreaPopup.ShowPopupEvent");
                break;
            case AdventEventType.ShowPopupGacha:
                // ガチャ
                this.goToSceneButton.SetActive(true);
                gotoButtonText.text =  TeldaRel.Localize.Text.Get("AdventCalendar.AreaPopup.ShowPopupGacha");
                break;
            case AdventEventType.ShowPopupInfo:
                // お知らせ
                this.goToSceneButton.SetActive(true);
                gotoButtonText.text =  TeldaRel.Localize.Text.Get("AdventCalendar.AreaPopup.ShowPopupInfo");
                break;
            }
            // The cut scene button does not depend on the event type, only on HasCutScene.
            this.goToCutSceneButton.SetActive(areaModel.HasCutScene);
        }

        /// <summary>説明文章の取得</summary>
        private string GetDescriptionText(AdventAreaModel areaModel)
        {
            // アイテム付与
            if(areaModel.EventModel.HasGift)
            {
                // Only the first gift is used: the text acts as a format string where {0} takes
                // the reward name and {1} the amount, e.g. 'Got {0} x{1}' with 'Gem' and 5 gives
                // 'Got Gem x5'.
                AbstractGiftModel giftModel = areaModel.EventModel.GiftModel.GetFirstGiftModel();
                string rewardName = giftModel.RewardName;
                uint amount = giftModel.Amount;
                // Line breaks are replaced before formatting, so the escapes never reach
                // string.Format.
                return string.Format(ReplaceLineBreak(areaModel.EventModel.Text), rewardName, amount );
            }
            
            // アイテム付与なし
            else
            {
                // Without a gift the text is not formatted, so braces in it are shown literally.
                return ReplaceLineBreak(areaModel.EventModel.Text);
            }
        }

        /// <summary>
        /// 説明文章中の改行コード置換
        /// </summary>
        /// <param name="str">置換文字</param>
        /// <returns>改行後の文章</returns>
        private string ReplaceLineBreak( string str )
        {
            // Turns the two-character escape backslash-n, and the same escape written with a yen
            // sign, into real newlines.
            str = str.Replace( "\\n", "\n" );
            return str.Replace( "¥n", "\n" );
        }

        /// <summary>
        /// 見る（遷移）ボタンを押したときの操作イベント
        /// </summary>
        public void OnClickOtherSceneButton()
        {
            this.OnGoToOtherSceneCallback.Invoke( this.AreaModel );
        }

        /// <summary>
        /// カットシーン再生ボタンを押したときの操作イベント
        /// </summary>
        public void OnClickCutSceneButton()
        {
            // Passes the cut scene model of the area given to Initialize; the button is shown only
            // when HasCutScene is true.
            this.OnPlayCutSceneCallback.Invoke(this.AreaModel.CutSceneModel);
        }

        /// <summary>
        /// 閉じるボタンを押したときの操作イベント
        /// </summary>
        public void OnClickCloseButton()
        {
            this.Close();
        }
        #endregion

        #region private method
        /// <summary>
        /// テクスチャを置き換える
        /// </summary>
        /// <param name="mat">元のマテリアル</param>
        /// <param name="campaignID">テクスチャのID</param>
        /// <returns>テクスチャを差し替えたマテリアル</returns>
        private Material ReplaceMaterial(Material mat, uint campaignID)
        {
            // Copies the material so the texture swap affects this popup only, not other users of
            // the source material.
            Material material = new Material(mat);
            if (material != null)
            {
                //テクスチャとマスクテクスチャをアセットパスから読み込む
                string texturePath = Landetix.Library.Resource.Path.AdventCalendar.PopupTexturePath(campaignID);
                Texture2D tex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(texturePath);

                string maskTexturePath = Landetix.Library.Resource.Path.AdventCalendar.PopupMaskTexturePath(campaignID);
                Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskTexturePath);

                //マテリアルに読み込んだテクスチャを変更する
                if (tex != null && maskTex != null)
                {
                    // On success both textures are set to clamp wrapping and assigned to _MainTex
                    // and _MaskTex; if either load fails, an error is logged with the main path
                    // and the copy keeps its original textures.
                    tex.wrapMode = TextureWrapMode.Clamp;
                    maskTex.wrapMode = TextureWrapMode.Clamp;
                    material.SetTexture("_MainTex", tex);
                    material.SetTexture("_MaskTex", maskTex);
                }
                else
                {
                    Debug.LogError("failed to load assetbundle textue : " + texturePath);
                }
            }

            return material;
        }
        #endregion
    }
}
