/*
 * Fills a character profile panel: the bust-up portrait and its shadow, names, attribute icon,
 * level, life, the three combat stats with rank icons, rarity, clan mark and character type. The
 * CharacterModel overload takes everything from master data, showing level 1 and the minimum stat
 * values. The FriendCharacterModel and UserCharacterModel overloads call it first and then
 * overwrite level and stats with the character's own values and set the character type. On each
 * call both portrait materials are built anew, with textures fetched from the cached resource
 * manager.
 */
using UnityEngine;
using Landetix.Model.Character;
using System.Collections.Generic;
using Landetix.Model.Character.CharacterType;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Friend;
using Landetix.Library.Resource;
using CharacterTypeController = Landetix.GameComponent.CharacterDetail.CharacterTypeController;

namespace Landetix.GameComponent.Profile
{
    public class ProfileParametersController : GameBehaviour
    {
        [SerializeField] private UITexture charBustupTextue;
        [SerializeField] private UITexture charBustupShadowTextue;
        [SerializeField] private UILabel nameText;
        [SerializeField] private UILabel nickText;
        [SerializeField] private UILabel kanaText;
        [SerializeField] private UISprite attrIcon;
        [SerializeField] private UILabel levelText;
        [SerializeField] private UILabel powerText;
        [SerializeField] private UILabel attackText;
        [SerializeField] private UISprite attakIcon;
        [SerializeField] private UILabel defenceText;
        [SerializeField] private UISprite defenceIcon;
        [SerializeField] private UILabel wisdomText;
        [SerializeField] private UISprite wisdomIcon;
        [SerializeField] private CharacterDetailUIRarity rarityController;
        [SerializeField] private CharacterTypeController characterTypeController;
        [SerializeField] private ClanMark clanMarkController;

        /// <summary>
        /// Indexed by AttributeID minus 2, so AttributeID 2 selects the first entry and AttributeID
        /// 4 selects "icon_bow_l"; only AttributeID 2 to 7 fall inside the array.
        /// </summary>
        private string[] kindIconName = { "icon_spear_l", "icon_horse_l", "icon_bow_l", "icon_gun_l", "icon_enhance_l", "icon_money_l" };
        /// <summary>
        /// Maps a rank ID to its sprite name; a rank ID outside 1 to 10 makes the lookup in
        /// SetRankIcon throw KeyNotFoundException.
        /// </summary>
        private static IDictionary<uint, string> spriteName = new Dictionary<uint, string>() {
			{ 1, "rank_g" },
			{ 2, "rank_f" },
			{ 3, "rank_e" },
			{ 4, "rank_d" },
			{ 5, "rank_c" },
			{ 6, "rank_b" },
			{ 7, "rank_a" },
			{ 8, "rank_s" },
			{ 9, "rank_s2" },
			{ 10, "rank_s3" },
		};

        /// <summary>
        /// Holds one view model per character type ID for the life of this component, so showing
        /// the same type again reuses the same instance.
        /// </summary>
        private System.Collections.Generic.IDictionary<uint, CharacterTypeViewModel> characterTypeViewModels = new System.Collections.Generic.Dictionary<uint, CharacterTypeViewModel>();

        public void Initialize(FriendCharacterModel cm)
        {
            // Must run first: the base overload writes level and stat texts from master minimums,
            // and the lines below replace them with this character's values.
            Initialize(cm.CharacterModel);

            levelText.text = GetLevelString(cm.CharacterLevel, cm.CharacterMaxLevel);
            powerText.text = cm.Life.ToString();
            attackText.text = cm.Attack.ToString();
            defenceText.text = cm.Defense.ToString();
            wisdomText.text = cm.Wisdom.ToString();
            SetRankIcon(attakIcon, cm.Attack);
            SetRankIcon(defenceIcon, cm.Defense);
            SetRankIcon(wisdomIcon, cm.Wisdom);
            SetCharacterType(cm.CurrentCharacterTypeModel);
        }

        public void Initialize(UserCharacterModel cm)
        {
            // Same order as the friend overload: master data first, then this character's own
            // level, stats and type.
            Initialize(cm.CharacterModel);

            levelText.text = GetLevelString(cm.CharacterLevel, cm.CharacterMaxLevel);
            powerText.text = cm.Life.ToString();
            attackText.text = cm.Attack.ToString();
            defenceText.text = cm.Defense.ToString();
            wisdomText.text = cm.Wisdom.ToString();
            SetRankIcon(attakIcon, cm.Attack);
            SetRankIcon(defenceIcon, cm.Defense);
            SetRankIcon(wisdomIcon, cm.Wisdom);
            SetCharacterType(cm.CurrentCharacterTypeModel);
        }

        public void Initialize(CharacterModel cm)
        {
            var charaID = cm.CharacterID;
            charBustupTextue.material = ReplaceCharaBustupStillMaterial(charBustupTextue.material, charaID);
            charBustupShadowTextue.material = ReplaceCharaBustupStillShadowMaterial(charBustupShadowTextue.material, charaID);
            nameText.text = cm.Name;
            nickText.text = cm.Nickname;
            kanaText.text = cm.Kana;
            attrIcon.spriteName = this.kindIconName[cm.AttributeID - 2];

            // With no concrete character, the level reads as 1 over the enhancement cap, e.g.
            // "1/80" for a cap of 80.
            levelText.text = GetLevelString(1, cm.EnhancementLevelMax);
            powerText.text = cm.CharacterMaster.LifePMin.ToString();
            attackText.text = cm.CharacterMaster.AttackPMin.ToString();
            defenceText.text = cm.CharacterMaster.DefensePMin.ToString();
            wisdomText.text = cm.CharacterMaster.WisdomPMin.ToString();
            SetRankIcon(attakIcon, cm.CharacterMaster.AttackPMin);
            SetRankIcon(defenceIcon, cm.CharacterMaster.DefensePMin);
            SetRankIcon(wisdomIcon, cm.CharacterMaster.WisdomPMin);

            rarityController.Rarity = (int)cm.Rarity;

            clanMarkController.SetClanMarkByClanID(cm.ClanModel.ID);
        }

        /// <summary>
        /// Converts a raw stat value to a rank through CharacterParameterRankBuilder and shows that
        /// rank's sprite. It then sizes the widget to the atlas sprite's own width and height, so
        /// each rank sprite appears at its native size rather than the previous sprite's size.
        /// </summary>
        private void SetRankIcon(UISprite rankIconSprite, uint parameterNum)
        {
            var builder = new CharacterParameterRankBuilder();
            var rank = builder.BuildByParameterValue(parameterNum);

            rankIconSprite.spriteName = spriteName[rank.ID];
            rankIconSprite.width = rankIconSprite.GetAtlasSprite().width;
            rankIconSprite.height = rankIconSprite.GetAtlasSprite().height;
        }

        private void SetCharacterType(CharacterTypeModel characterTypeModel)
        {
            // When no type controller is assigned, the whole step is skipped and no view model is
            // created or cached.
            if (characterTypeController != null)
            {
                CharacterTypeViewModel characterTypeViewModel;

                if (characterTypeViewModels.ContainsKey(characterTypeModel.ID))
                {
                    characterTypeViewModel = characterTypeViewModels[characterTypeModel.ID];
                }
                else
                {
                    characterTypeViewModel = new CharacterTypeViewModel(characterTypeModel);
                    characterTypeViewModels[characterTypeModel.ID] = characterTypeViewModel;
                }

                characterTypeController.ViewModel = characterTypeViewModel;
            }
        }

        /// <summary>
        /// Formats as "level/max"; e.g. level 12 with a cap of 40 gives "12/40".
        /// </summary>
        string GetLevelString(uint level, uint maxLevel)
        {
            return string.Format("{0}/{1}", level.ToString(), maxLevel.ToString());
        }

        /// <summary>
        /// Builds a new portrait material from the masked faded shader and loads the bust-up still
        /// and its mask by character ID. Both textures are set only if both load; otherwise neither
        /// is set and an error is logged with the main texture path. The second mask, fade texture,
        /// main color and alpha are copied from the old material, so existing fade and tint
        /// settings carry over to the new one.
        /// </summary>
        private Material ReplaceCharaBustupStillMaterial(Material mat, uint charaID)
        {
            var newmat = new Material(Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded"));

            if (newmat != null)
            {
                //set main texutre
                string path = Path.Character.BustUpStill(charaID);
                Texture2D mainTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(path);

                string maskTexPath = Path.Character.BustUpStillMask(charaID);

                Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskTexPath);

				if (mainTex != null && maskTex != null)
                {
                    newmat.SetTexture("_MainTex", mainTex);
                    newmat.SetTexture("_MaskTex", maskTex);
                }
                else
                {
                    Debug.LogError("failed to load assetbundle textue : " + path);
                }


                //keep parameters from original
                if (mat != null)
                {
                    newmat.SetTexture("_SecondMaskTex", mat.GetTexture("_SecondMaskTex"));
                    newmat.SetTexture("_FadeTex", mat.GetTexture("_FadeTex"));
                    newmat.SetVector("_MainColor", mat.GetVector("_MainColor"));
                    newmat.SetFloat("_Alpha", mat.GetFloat("_Alpha"));
                }
            }

            return newmat;
        }

		/// <summary>
		/// Shadow variant: only the mask comes from the character ID, and it is set whenever it
		/// loads, on its own. The main texture and the other shader values are copied from the old
		/// material, so the shadow keeps its current main texture and takes this character's mask.
		/// </summary>
		private Material ReplaceCharaBustupStillShadowMaterial(Material mat, uint charaID)
		{
			var newmat = new Material(Shader.Find("Landetix/CharacterDetail/2MaskedColoredFaded"));

			if (newmat != null)
            {
                //set main texutre
                string maskTexPath = Path.Character.BustUpStillMask(charaID);

                Texture2D maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskTexPath);

                if (maskTex != null)
                {
                    newmat.SetTexture("_MaskTex", maskTex);
                }

				//keep parameters from original
				if (mat != null)
				{
                    newmat.SetTexture("_MainTex", mat.GetTexture("_MainTex"));
					newmat.SetTexture("_SecondMaskTex", mat.GetTexture("_SecondMaskTex"));
					newmat.SetTexture("_FadeTex", mat.GetTexture("_FadeTex"));
					newmat.SetVector("_MainColor", mat.GetVector("_MainColor"));
					newmat.SetFloat("_Alpha", mat.GetFloat("_Alpha"));
				}
			}

			return newmat;
		}

    }
}
