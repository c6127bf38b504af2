/*
 * Fills one opponent character thumbnail on the match preparation screen from an
 * IRmcCharacterModel. It shows a masked bust-up image, attribute, rarity, life text, frame and a
 * single abnormal-state icon. Initialize must run first, because it stores the resource cache that
 * Setup reads and the Animation that Show and Hide play. Setup keeps the model, and OnLongTap
 * later reuses it to open the character detail view.
 */
using UnityEngine;

using Landetix.Model.RankMatch;
using Landetix.Library.Resource;
using Landetix.Library;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.RankMatch {
    // 対戦表示用
    public class RmcPrepareOpponentIconController : GameBehaviour {

        [SerializeField] private UISprite frameSprite;
        [SerializeField] private UITexture characterImageTexture;
        [SerializeField] private Shader characterImageShader;
        [SerializeField] private Texture2D characterEdgeMaskTexture;
        [SerializeField] private UIAttributeIcon attributeIcon;
        [SerializeField] private RmcCharacterRarityController rarityController;
        [SerializeField] private UILabel lifeLabel;
        [SerializeField] private GameObject characterDetailPrefab;
        [SerializeField] private GameObject[] abnormalStateIconGOs;

        private Animation anim;
        private IResourceCache resourceCache;
        private IRmcCharacterModel characterModel;

        public void Initialize(IResourceCache resourceCache) {
            this.resourceCache = resourceCache;

            anim = GetComponent<Animation>();
        }

        /// <summary>
        /// overridingLife works as a sentinel: -1 means show the model's CurrentLife, and any other
        /// value, 0 included, is printed as given. For example, Setup(model, 0) shows "0" whatever
        /// CurrentLife holds.
        /// </summary>
        public void Setup(IRmcCharacterModel characterModel, int overridingLife = -1) {
            this.characterModel = characterModel;

            LoadBustUp(this.characterModel.CharacterID);
            attributeIcon.Setup(this.characterModel.AttributeID);
            rarityController.Setup(this.characterModel.Rarity);
            if (overridingLife != -1) {
                // 強制的に表示する数値
                lifeLabel.text = overridingLife.ToString();
            }
            else {
                lifeLabel.text = this.characterModel.CurrentLife.ToString();
                
            }
            SetupFrameSprite();
            SetupAbnormalStateIcon();
        }

        private void SetupFrameSprite() {
            // Slot 1 gets the leader frame; every other slot, 0 included, gets the silver frame.
            if (characterModel.SlotID == 1)
                frameSprite.spriteName = "IconLeaderBG";
            else
                frameSprite.spriteName = "IconSilverBG";
        }

        // 最初の1つだけ表示する
        private void SetupAbnormalStateIcon() {
            // When the list is empty or the index is out of range, no icon is touched, so an icon
            // turned on by an earlier Setup stays visible.
            var abnormalStates = characterModel.AbnormalStateAttacks;
            if (abnormalStates.Count == 0)
                return;

            var abnormalState = abnormalStates[0];
            // Entries are 1-based: a first entry of 1 selects abnormalStateIconGOs[0], 2 selects
            // [1], and so on.
            int index = (int)(abnormalState - 1);

            if (index < 0 || index >= abnormalStateIconGOs.Length)
                return;

            for (int i = 0; i < abnormalStateIconGOs.Length; i++) {
                // Only the selected icon is turned on; every other icon is turned off.
                abnormalStateIconGOs[i].SetActive(i == index);
            }
        }

        public void Show(System.Action onFinish = null) {
            StartCoroutine(anim.PlayWithCallback("EnemyUnitsThumbnailIn", onFinish));
        }

        public void Hide(System.Action onFinish = null) {
            StartCoroutine(anim.PlayWithCallback("EnemyUnitsThumbnailOut", onFinish));
        }

        private void LoadBustUp(uint characterID) {
            // A new Material is created on every call and handed to the texture widget, so each
            // Setup makes another one.
            var material = new Material(characterImageShader);

            var casting = Path.Character.BustUpStill(characterID);
            var texture = resourceCache.GetResource<Texture2D>(casting);
            // A missing texture only logs a warning; the null is still assigned to the widget and
            // the material.
            if (texture == null) Debug.LogWarning("No texture loaded: " + casting);
            characterImageTexture.mainTexture = texture;
            material.SetTexture("_MainTex", texture);

            casting = Path.Character.BustUpStillMask(characterID);
            var maskTexture = resourceCache.GetResource<Texture2D>(casting);
            if (maskTexture == null) Debug.LogWarning("No texture loaded: " + casting);
            material.SetTexture("_MaskTex", maskTexture);

            material.SetTexture("_SecondMaskTex", characterEdgeMaskTexture);

            characterImageTexture.material = material;
        }

        public void OnLongTap() {
            // Ignores taps that arrive before Setup has given this icon a model.
            if (characterModel == null) return;

            TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay", null);

            // The detail job is built from the stored model and the serialized prefab, then passed
            // to the shared job manager to run.
            var job = new RmcShowCharacterDetailJobCreator().Create(characterModel, characterDetailPrefab, null);
            TeldaRel.JobManager.Run(job);
        }
    }
}
