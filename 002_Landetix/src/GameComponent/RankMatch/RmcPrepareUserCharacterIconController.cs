/*
 * Drives one of the player's own character thumbnails on the match preparation screen. It shows
 * the bust-up image, attribute, rarity, a counting life label, a life gauge, the frame, one
 * abnormal-state icon, and an overlay texture that darkens dead characters and carries the boost
 * blink. Initialize caches the resource cache plus the Animation, label Animation and
 * AnimatedAlpha that every later method uses, so it must run before Setup. The boost flow is
 * ShowBoostEffect, then either HideBoostEffect to cancel or ConfirmBoost, which refills life with
 * sound, particles and a tweened gauge. isBlinking links the zoom animation's callback to a later
 * cancel.
 */
using UnityEngine;

using Landetix.Model.RankMatch;
using Landetix.Library.Resource;
using Landetix.Library;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.RankMatch {
    // 参加中キャラクター用
    public class RmcPrepareUserCharacterIconController : GameBehaviour {

        [SerializeField] private UISprite frameSprite;
        [SerializeField] private UITexture characterImageTexture;
        [SerializeField] private UITexture characterBoostEffectTexture;
        [SerializeField] private Shader characterImageShader;
        [SerializeField] private Shader characterBoostEffectShader;
        [SerializeField] private Texture2D characterEdgeMaskTexture;
        [SerializeField] private UIAttributeIcon attributeIcon;
        [SerializeField] private RmcCharacterRarityController rarityController;
        [SerializeField] private CountupUILabel lifeLabel;
        [SerializeField] private UISprite lifeGaugeSprite;
        [SerializeField] private GameObject characterDetailPrefab;
        [SerializeField] private GameObject[] abnormalStateIconGOs;
        [SerializeField] private string recoveryEffectPrefabName;

        private Animation anim;
        private IResourceCache resourceCache;
        private IRmcCharacterModel characterModel;
        private Animation lifeLabelAnim;
        /// <summary>
        /// True while the boost effect is on. The callback after the CharacterBoost zoom checks it,
        /// so a cancel during the zoom keeps the blink from starting.
        /// </summary>
        private bool isBlinking;
        private  AnimatedAlpha boostEffectTextureAlpha; 

        private readonly Color deadColorRGB = new Color(0.16f, 0.04f, 0.04f); // 40,10,10
        private readonly Color boostColorRGB = new Color(0.706f, 0.706f, 0.706f); // 180,180,180

        public void Initialize(IResourceCache resourceCache) {
            this.resourceCache = resourceCache;
            
            anim = GetComponent<Animation>();
            lifeLabelAnim = lifeLabel.GetComponent<Animation>();
            boostEffectTextureAlpha = characterBoostEffectTexture.GetComponent<AnimatedAlpha>();
        }

        public void Setup(IRmcCharacterModel characterModel) {
            this.characterModel = characterModel;

            LoadBustUp(this.characterModel.CharacterID);
            attributeIcon.Setup(this.characterModel.AttributeID);
            rarityController.Setup(this.characterModel.Rarity);
            lifeLabel.SetValueWithoutAnimation(this.characterModel.CurrentLife);
            // The gauge fill is the life ratio; for example, CurrentLife 30 of Life 120 gives
            // 0.25.
            float currentLifeRate = (float)this.characterModel.CurrentLife / (float)this.characterModel.Life;
            lifeGaugeSprite.fillAmount = currentLifeRate;

            // ライフ0なら黒色で初期化した状態にする
            if (this.characterModel.CurrentLife <= 0) {
                // The overlay is tinted with deadColorRGB at full opacity so it covers the
                // bust-up. For a living character, Setup does not reset the overlay here.
                characterBoostEffectTexture.color = deadColorRGB;
                boostEffectTextureAlpha.alpha = 1f;
            }

            // Any zoom callback still pending from an earlier ShowBoostEffect will now skip the
            // blink.
            isBlinking = false;

            SetupFrameSprite();
            SetupAbnormalStateIcon();
        }

        private void SetupFrameSprite() {
            if (characterModel.SlotID == 1)
                frameSprite.spriteName = "IconLeaderBG";
            else
                frameSprite.spriteName = "IconSilverBG";
        }

        // 最初の1つだけ表示する
        private void SetupAbnormalStateIcon() {
            var abnormalStates = characterModel.AbnormalStateAttacks;
            if (abnormalStates.Count == 0)
                return;

            var abnormalState = abnormalStates[0];
            int index = (int)(abnormalState - 1);

            if (index < 0 || index >= abnormalStateIconGOs.Length)
                return;

            for (int i = 0; i < abnormalStateIconGOs.Length; i++) {
                abnormalStateIconGOs[i].SetActive(i == index);
            }
        }

        public void Show(System.Action onFinish = null) {
            // The caller's callback, or an empty one when null, runs first. The appended step then
            // starts the boost effect with zoom, after the slide-in ends, only when the session is
            // boosted.
            onFinish = (onFinish == null) ? () => {} : onFinish;
            onFinish += () => {
                if (RmcSessionAPI.IsBoost)
                    ShowBoostEffect(true);
            };

            StartCoroutine(anim.PlayWithCallback("MyUnitsThumbnailIn", onFinish));
        }

        /// <summary>
        /// 演出無しで即座に画面上に表示させる。
        /// </summary>
        public void ShowImmediately() {
            // Poses the slide-in clip at its end instead of playing it. Unlike Show, this never
            // starts the boost effect.
            anim.SampleEnd("MyUnitsThumbnailIn");
        }

        public void Hide(System.Action onFinish = null) {
            StartCoroutine(anim.PlayWithCallback("MyUnitsThumbnailOut", onFinish));
        }

        public void ShowBoostEffect(bool withZoomEffect = false) {
            SetBoostOnTextureColor();
            isBlinking = true;

            if (withZoomEffect) {
                // With zoom, CharacterBoost plays first, and the blink follows only if
                // HideBoostEffect has not run in the meantime.
                StartCoroutine(anim.PlayWithCallback("CharacterBoost", () => {
                    if (isBlinking)
                        anim.Play("CharacterBoostBlink");
                }));
            }
            else {
                anim.Play("CharacterBoostBlink");
            }
        }

        public void HideBoostEffect() {
            // The blink clip is sampled at its start before Stop, so the thumbnail is left at the
            // blink's first-frame pose rather than mid-blink.
            anim.SampleBegin("CharacterBoostBlink");
            anim.Stop();

            isBlinking = false;
            // Only a dead character gets the dark overlay back. For a living one, the color and
            // alpha stay as SetBoostOnTextureColor left them.
            SetBoostOffTextureColor();
        }

        public void ConfirmBoost() {
            // The label counts up to the full Life value, and below the gauge is tweened from its
            // current fill to 1 over 0.3 seconds. CurrentLife in the model is not changed here.
            lifeLabel.SetValue(characterModel.Life, true);
            lifeLabelAnim.Play("RecoverLifeGauge");
            TeldaRel.Singleton<DeALAudio>.Instance.Play("BattleSkillRepairSE", "SkillRecovery", null);
            // The particle prefab is located by joining the fixed effects folder with the
            // serialized recoveryEffectPrefabName.
            ParticlePrefabManager.AddChild(this.gameObject, "Prefabs/Battle/Effects/UIEffect/" + recoveryEffectPrefabName);

            System.Action<float> actionLifeGauge = (float val) => {
                lifeGaugeSprite.fillAmount = val;
            };

            iTween.ValueTo(gameObject, iTween.Hash(
                "from", lifeGaugeSprite.fillAmount,
                "to", 1f,
                "time", 0.3f,
                "onupdate", actionLifeGauge));
        }

        private void LoadBustUp(uint characterID) {
            var material = new Material(characterImageShader);
            // A second material, built from the boost shader, is given the same bust-up, mask and
            // edge-mask textures as the main one and is assigned to the overlay texture.
            var casting = new Material(characterBoostEffectShader);

            var path = Path.Character.BustUpStill(characterID);
            var texture = resourceCache.GetResource<Texture2D>(path);
            if (texture == null) Debug.LogWarning("No texture loaded: " + path);
            characterImageTexture.mainTexture = texture;
            characterBoostEffectTexture.mainTexture = texture;
            material.SetTexture("_MainTex", texture);
            casting.SetTexture("_MainText", texture);

            path = Path.Character.BustUpStillMask(characterID);
            var maskTexture = resourceCache.GetResource<Texture2D>(path);
            if (maskTexture == null) Debug.LogWarning("No texture loaded: " + path);
            material.SetTexture("_MaskTex", maskTexture);
            casting.SetTexture("_MaskTex", maskTexture);

            material.SetTexture("_SecondMaskTex", characterEdgeMaskTexture);
            casting.SetTexture("Mask2ndTex", characterEdgeMaskTexture);

            characterImageTexture.material = material;
            characterBoostEffectTexture.material = casting;
        }

        private void SetBoostOnTextureColor() {
            characterBoostEffectTexture.color = boostColorRGB;
            // Alpha 0 hides the overlay that a dead character's tint had made fully opaque.
            boostEffectTextureAlpha.alpha = 0f;
        }

        private void SetBoostOffTextureColor() {
            if (characterModel.CurrentLife <= 0) {
                characterBoostEffectTexture.color = deadColorRGB;
                boostEffectTextureAlpha.alpha = 1f;
            }
        }

        public void OnLongTap() {
            // Ignores taps that arrive before Setup has given this icon a model.
            if (characterModel == null) return;

            TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay", null);

            var job = new RmcShowCharacterDetailJobCreator().Create(characterModel, characterDetailPrefab, null);
            TeldaRel.JobManager.Run(job);
        }
    }
}
