/*
 * Abstract base for the character info panel of a gacha content entry. Initialize anchors the
 * widget and builds a CharacterModel for CharacterID. From it, it fills the name, nickname,
 * attribute icon, debut stamp, max-level stats and type view, lets the subclass add its part, then
 * plays the debut or normal in-animation. Three flags report progress: IsInAnimationStop after the
 * in-animation, IsFadeOutAnimationPlaying once PlayFadeOutAnimation is called, and
 * IsFadeOutAnimationStop when the fade-out ends. The flags are only ever set to true and never
 * reset. GachaContentMasterEntry must be assigned before Initialize.
 */
using UnityEngine;
using System.Collections;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.Model.FeaturedContent;

namespace Landetix.GameComponent.FeaturedContent
{
    public abstract class GachaContentCharacterInfoBase : FeaturedContentObject, IFeaturedGachaContentObject, IFeaturedGachaContentParts
    {
        #region Serialized Field

        [SerializeField] private UIWidget anchorWidget;
        [SerializeField] private Animation infoAnimation;
        [SerializeField] private string inAnimationName;
        [SerializeField] private string debutInAnimationName;
        [SerializeField] private string fadeOutAnimationName;

        [SerializeField] private UILabel charaName;
        [SerializeField] private UILabel charaNameOutline;
        [SerializeField] private UILabel charaNickName;
        [SerializeField] private UILabel charaNickNameOutline;
        [SerializeField] private UISprite charaAttributeIcon;
        [SerializeField] private GameObject debutStampObj;
        
        [SerializeField] private Transform       parentRarityStar;
        [SerializeField] private GameObject      prefabRarityStar;
        
        /// <summary>
        /// Horizontal spacing between rarity stars: for rarity 3, the stars sit at x = 0, 66 and
        /// 132.
        /// </summary>
        protected readonly float rarityStarDistance = 66f;
        
        
        
        [SerializeField] private UILabel charaLevel;
        [SerializeField] private UILabel charaAttack;
        [SerializeField] private UILabel charaDefence;
        [SerializeField] private UILabel charaWisdom;
        [SerializeField] private CharacterTypeController characterType;

        #endregion
        
        #region Private Field
        /// <summary>
        /// Set by the observing coroutines and read through the public properties below.
        /// </summary>
        private bool isInAnimationStop;
        private bool isFadeOutAnimationPlaying;
        private bool isFadeOutAnimationStop;
        #endregion
        
        #region Protected Field
        /// <summary>
        /// The default reads GachaContentMasterEntry, so it must be set before Initialize;
        /// subclasses may override it.
        /// </summary>
        protected virtual uint           CharacterID { get { return this.GachaContentMasterEntry.CharacterID; } }

        #endregion
        
        #region Public Property
        
        public  bool                     IsInAnimationStop { get { return isInAnimationStop; } }
        public  bool                     IsFadeOutAnimationPlaying { get { return isFadeOutAnimationPlaying; } }
        public  bool                     IsFadeOutAnimationStop { get { return isFadeOutAnimationStop; } }
        
        #endregion

        #region implemented abstract members of FeaturedContentObject

        /// <summary>
        /// 演出を初期化して再生開始
        /// </summary>
        /// <param name="anchorTransform">アンカー設定先</param>
        /// <param name="fxParent">FX演出用エフェクト親</param>
        public void Initialize(Transform anchorTransform, Transform[] fxParent)
        {
            // アンカーの設定
            anchorWidget.SetAnchor(anchorTransform);
            
            // 中身の生成
            SetContent();

            // SetContent has already filled every label by this point, so the panel's content is
            // in place before it animates in.
            string playAnimation = string.Empty;
            // Debut entries play debutInAnimationName and also get the debut stamp that SetContent
            // switched on.
            if (this.GachaContentMasterEntry.IsDebut) {
                playAnimation = debutInAnimationName;
            } else {
                playAnimation = inAnimationName;
            }

            // アニメーションの再生            
            infoAnimation.Play(playAnimation);
            
            StartCoroutine(ObserveInAnimation());
        }
        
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
        
        #region Private Method
        
        /// <summary>
        /// 中身の生成
        /// </summary>
        private void SetContent()
        {
            // キャラクターモデルの生成
            Landetix.Model.Character. CharacterBuilder cBuilder = new CharacterBuilder();
            CharacterModel   characterModel = cBuilder.BuildByCharacterID(CharacterID);
            
            charaName.text                  = characterModel.Name;
            charaNameOutline.text           = characterModel.Name;
            charaNickName.text              = characterModel.Nickname;
            charaNickNameOutline.text       = characterModel.Nickname;

            string[] ATTRIBUTE_ICON_NAMES = {
                "icon_spear_l",
                "icon_horse_l",
                "icon_bow_l",
                "icon_gun_l",
                "icon_enhance_l",
                "icon_money_l",
            };
            // AttributeID values 2 through 7 map to the six icons (2 gives icon_spear_l, 7 gives
            // icon_money_l); any other value indexes outside the array.
            charaAttributeIcon.spriteName   = ATTRIBUTE_ICON_NAMES[characterModel.AttributeID - 2];
            
            debutStampObj.SetActive(GachaContentMasterEntry.IsDebut);
            
            // Level and stats are shown at the maximum enhancement level: with EnhancementLevelMax
            // 50, the level label reads 50 and attack, defense and wisdom are those of level 50.
            uint maxLevel                   = characterModel.EnhancementLevelMax;
            charaLevel.text                 = maxLevel.ToString();
            charaAttack.text                = characterModel.GetAtkOfLevel(maxLevel).ToString();
            charaDefence.text               = characterModel.GetDefenseOfLevel(maxLevel).ToString();
            charaWisdom.text                = characterModel.GetWisdomOfLevel(maxLevel).ToString();

			characterType.ViewModel         = new Landetix.Model.Character.CharacterType.CharacterTypeViewModel(characterModel.CharacterTypeModel);
            
            // The subclass hook runs last, after every shared label is filled.
            SetContentAdditional(characterModel);
        }

        protected abstract void SetContentAdditional(CharacterModel characterModel);

        protected void SpawnRarityStar(uint rarity)
        {
            // Rarity 0 spawns no stars. Each star is moved along local X only, keeping the Y and Z
            // it was spawned with.
            for (int i = 0; i < rarity; i++) {
                GameObject starObj = FeaturedContentUtil.SpawnPrefab(prefabRarityStar, parentRarityStar);
                Vector3 pos = starObj.transform.localPosition;
                pos.x = i * rarityStarDistance;
                starObj.transform.localPosition = pos;
                starObj.transform.localRotation = new Quaternion(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// アニメーション監視コルーチン
        /// </summary>
        private IEnumerator ObserveInAnimation()
        {
            while (infoAnimation.isPlaying) {
                yield return null;
            }
            
            // Set before the subclass hook, so the flag is already true when
            // ObserveInAnimationAdditional runs.
            isInAnimationStop = true;
            
            ObserveInAnimationAdditional();
        }

        protected abstract void ObserveInAnimationAdditional();
        
        /// <summary>
        /// 終了アニメーション再生
        /// </summary>
        public void PlayFadeOutAnimation()
        {
            // Marked as playing before the clip starts, and it stays true after the fade-out ends.
            isFadeOutAnimationPlaying = true;
            infoAnimation.Play(this.fadeOutAnimationName);

            StartCoroutine(ObserveFadeOutAnimation());
        }
        
        /// <summary>
        /// 終了アニメーション監視コルーチン
        /// </summary>
        private IEnumerator ObserveFadeOutAnimation()
        {
            // Both observers poll the same infoAnimation. If the fade-out starts before the
            // in-animation ends, the two stop flags turn true together when the fade-out stops.
            while (infoAnimation.isPlaying) {
                yield return null;
            }
            
            // The last flag set; nothing here destroys the panel afterwards.
            isFadeOutAnimationStop = true;
        }
        #endregion
    }
}
