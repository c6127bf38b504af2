/*
 * Abstract base for the character part of a gacha content entry. Initialize anchors the widget,
 * builds a CharacterModel for CharacterID, lets the subclass fill the stills through
 * SetContentAdditional, plays the named in-animation and starts a coroutine that waits for it to
 * finish. Subclasses pass textures to SetCharaTexture, which applies the same set to the main
 * still and its shadow so the two stay matched. GachaContentMasterEntry must be assigned before
 * Initialize, because the default CharacterID reads it.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.Model.FeaturedContent;
using Landetix.Dao.MasterData;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.FeaturedContent
{
    /// <summary>
    /// キャラクター演出
    /// </summary>
    public abstract class GachaContentCharacterBase : FeaturedContentObject, IFeaturedGachaContentObject, IFeaturedGachaContentParts
    {
        #region Serialized Field

        [SerializeField] private UIWidget anchorWidget;
        [SerializeField] private Animation charaAnimation;
        [SerializeField] private string inAnimationName;
        [SerializeField] private CharacterFullBodyStill charaTexture;
        [SerializeField] private CharacterFullBodyStill charaTextureShadow;
        #endregion

        #region Protected Field
        /// <summary>
        /// Virtual so a subclass can supply the ID another way; the default throws a
        /// NullReferenceException if GachaContentMasterEntry is unset.
        /// </summary>
        protected virtual uint           CharacterID { get { return this.GachaContentMasterEntry.CharacterID; } }
        #endregion
    
        #region implemented abstract members of FeaturedContentObject

        #region public method
        /// <summary>
        /// 演出を初期化して再生開始
        /// </summary>
        /// <param name="anchorTransform">アンカー設定先</param>
        /// <param name="fxParent">FX演出用エフェクト親</param>
        public void Initialize(Transform anchorTransform, Transform[] fxParent)
        {
            // アンカーの設定
            this.anchorWidget.SetAnchor(anchorTransform);
            
            // 中身の生成
            SetContent();
            
            // アニメーションの再生
            charaAnimation.Play(inAnimationName);
            
            // The coroutine only waits; nothing follows when the animation ends, and this object
            // is not destroyed.
            StartCoroutine(ObserveInAnimation());
        }
        #endregion
        #endregion
        #region IUseFeaturedContentObject implementation

        public FeaturedContentModel FeaturedContentModel {
            get; 
            set;
        }

        public FeaturedGachaContentMasterEntry GachaContentMasterEntry {
            get; 
            set;
        }
        #endregion

        #region private method
        /// <summary>
        /// 中身の生成
        /// </summary>
        private void SetContent()
        {                            
            // キャラクターモデルの生成
            Landetix.Model.Character.CharacterBuilder cBuilder = new CharacterBuilder();
            // The model is built here and passed on; this base class reads nothing from it itself.
            CharacterModel   characterModel = cBuilder.BuildByCharacterID(CharacterID);

            SetContentAdditional(characterModel);
        }

        protected abstract void SetContentAdditional(CharacterModel characterModel);

        protected void SetCharaTexture(Texture baseTexture, Texture maskTexture, Vector2 offset)
        {
            // The main still and the shadow get identical base, mask and offset.
            charaTexture.SetTexture(baseTexture, maskTexture, offset);
            charaTextureShadow.SetTexture(baseTexture, maskTexture, offset);
        }

        /// <summary>
        /// アニメーション監視コルーチン
        /// </summary>
        private IEnumerator ObserveInAnimation()
        {
            while (charaAnimation.isPlaying) {
                yield return null;
            }
        }
        #endregion
    }
}
