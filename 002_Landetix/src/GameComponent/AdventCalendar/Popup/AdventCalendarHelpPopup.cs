/*
 * Fills a help dialog from the campaign's help model: title and text labels, a cut scene replay
 * button shown only once the help model is opened, and a background material loaded by the help
 * model ID. The campaign's cut scene model is kept so the replay button can pass it to
 * OnPlayCutSceneCallback, which defaults to an empty lambda.
 */
using System;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.AdventCalendar;
using UnityEngine;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.AdventCalendar.Popup
{
    /// <summary>
    /// アドベントカレンダーのヘルプポップアップ
    /// </summary>
    public class AdventCalendarHelpPopup : GameDialogBase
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
        UITexture texture;

        /// <summary>カットシーン再生ボタン</summary>
        [SerializeField]
        GameObject cutSceneButtonObject;
        #endregion



        #region Model
        /// <summary>本モデル</summary>
        public AdventHelpModel helpModel;
        public AdventCutSceneModel cutSceneModel;

        #endregion

        #region answer
        /// <summary>カットシーンを再生するイベントのコールバック</summary>
        public Action<AdventCutSceneModel> OnPlayCutSceneCallback = (a) => { };

        #endregion

        #region public method
        /// <summary>
        /// アドベントカレンダーのヘルプのモデルを初期化する
        /// </summary>
        /// <param name="campaignModel">初期化に使用するモデル</param>
        public void Initialize(AdventCampaignModel campaignModel)
        {
                // Both models go into public fields so the click handler can use them after
                // Initialize returns.
                this.helpModel = campaignModel.HelpModel;
                this.cutSceneModel = campaignModel.CutSceneModel;

                //左上テキスト文章を取得
                this.titleLabel.text = helpModel.Title;

                //説明文章を取得
                this.textLabel.text = helpModel.Text;


            // Button visibility follows IsOpened only; the stored cut scene model is not checked
            // here.
            if (!helpModel.IsOpened)
            {
                //カットシーン再生ボタンを非表示
                cutSceneButtonObject.SetActive(false);
            }
            else
            {
                //カットシーン再生ボタンを表示
                cutSceneButtonObject.SetActive(true);
            }

            
            //アドベントカレンダー背景画像をパスとして取得
            this.texture.material = this.ReplaceMaterial(this.texture.material, this.helpModel.ID);
        }

        /// <summary>
        /// カットシーン再生ボタンを押したときの操作イベント
        /// </summary>
        public void OnClickCutSceneButton()
        {
            // Sends the campaign cut scene model stored by Initialize, not one taken from the help
            // model.
            this.OnPlayCutSceneCallback.Invoke(this.cutSceneModel);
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
            // Same texture swap as the area popup but with help texture paths: the material is
            // copied, both textures get clamp wrapping and go on _MainTex and _MaskTex, and a
            // failed load logs the main path and leaves the copy unchanged.
            Material material = new Material(mat);
            if (material != null)
            {
                    //テクスチャのアセットパスを取得、テクスチャとマスクテクスチャをアセットパスから読み込む
                string texturePath = Landetix.Library.Resource.Path.AdventCalendar.HelpTexturePath(campaignID);
                Texture2D tex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(texturePath);

                string maskTexturePath = Landetix.Library.Resource.Path.AdventCalendar.HelpMaskTexturePath(campaignID);
                Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskTexturePath);

                //マテリアルに読み込んだテクスチャを変更する
                if (tex != null && maskTex != null)
                {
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
