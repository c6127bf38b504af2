/*
 * Draws one PvP character slot and opens its detail panel on long tap. Initialize stores the
 * resource cache and thumbnail shader and prepares the rarity stars. Setup decides whether the
 * slot is shown, hidden, or shown as a secret. When the slot is disclosed it fills the image,
 * attribute, rarity and life, and it switches the frame between normal and special-feature looks.
 * LoadThumbnail builds a masked material per character. OnLongTap rebuilds a special-feature model
 * from the stored character and event IDs for the detail panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Common.Particle;
using Landetix.Model.SpecialFeature.Character;

namespace Landetix.GameComponent.Pvp.Controller {
	public class PvpCharacterIconController : GameBehaviour {
		[SerializeField] private UITexture characterImageTexture;
		[SerializeField] private bool isMainCharacter = false;

		[SerializeField] private UISprite frameSprite;
		[SerializeField] private UISprite specialFeatureFrameSprite;
		[SerializeField] private UISprite specialFeatureCornereSprite1;
		[SerializeField] private UISprite specialFeatureCornereSprite2;
		[SerializeField] private UISprite specialFeatureTextSprite;
		[SerializeField] private PvpCharacterAttributeController characterAttributeController;
		[SerializeField] private PvpCharacterRarityController characterRarityController;

		[SerializeField] private UISprite secretSlotIconSprite;
		[SerializeField] private UIWidget emptySlotWidget;
		[SerializeField] private UILabel lifeLabel;
		
		[SerializeField] private GameObject characterDetailPrefab;
		[SerializeField] private GameObject skillGageMaxEffectGO;

		[SerializeField] private Animation specialFeatureBlinkAnimation;
		
		private IResourceCache resourceCache;
		private Shader characterImageShader;
		/// <summary>
		/// Kept from the latest Setup for OnLongTap; while it is null, long taps do nothing.
		/// </summary>
		private IPvpCharacter currentCharacter;

		/// <summary>
		/// Stored only to be passed to the special-feature builder on long tap; it may be null.
		/// </summary>
		private IList<int> eventIds;

		public bool IsMainCharacter {
			get {
				return this.isMainCharacter;
			}
		}

		private string blinkAnimationClipName = "PvpSpecialFeatureBlink";
		private int characterDetailSortingOrder = 6;

		public void Initialize(IResourceCache resourceCache, Shader characterImageShader) {
			this.resourceCache = resourceCache;
			this.characterImageShader = characterImageShader;
			this.characterRarityController.Initialize();
		}

		/// <summary>
		/// Depends on Initialize, because LoadThumbnail uses the stored cache and shader.
		/// </summary>
		public new void Setup(IPvpCharacter character, bool isDisclosed, IList<int> eventIds = null) {

			this.currentCharacter = character;
			this.eventIds = eventIds;

			UILongTapIcon longTapIcon = GetComponent<UILongTapIcon>();

			// Only a disclosed empty slot is deactivated. An undisclosed slot stays active and
			// shows the secret icon, even with no character.
			bool isSlotEnabled = (character == null && isDisclosed) ? false : true;
			bool isValidSpecialFeature = false;
			gameObject.SetActive(isSlotEnabled);

			PvpSpecialFeature pvpSpecialFeature = null;
			if (character != null) {
				// Casts to PvpCharacter to reach its GameObject, so a character must be a
				// PvpCharacter component. The frame counts as special only when the slot is
				// disclosed and at least one special feature exists.
				pvpSpecialFeature = (character as PvpCharacter).gameObject.GetComponent<PvpSpecialFeature>();
				isValidSpecialFeature = pvpSpecialFeature != null
					&& pvpSpecialFeature.SpecialFeatureCharacter.SpecialFeatures.Count > 0
					&& isDisclosed;
			}

			SetSpecialFeatureFrame(isValidSpecialFeature);

			// In this branch the secret icon ends at alpha 1, while the empty-slot widget, life
			// label and special frame end at 0. Long tap is also disabled.
			if (! isDisclosed) {
				characterImageTexture.alpha = 0;
				characterAttributeController.Visible = false;
				characterRarityController.Visible = false;
				if (secretSlotIconSprite != null) {
					secretSlotIconSprite.alpha = (! isDisclosed) ? 1 : 0;
				}
				if (emptySlotWidget != null) {
					emptySlotWidget.alpha = isDisclosed ? 1 : 0;
				}
				if (lifeLabel != null) {
					lifeLabel.alpha = 0;
				}
				if (longTapIcon != null) {
					longTapIcon.enabled = false;
				}

				if (specialFeatureFrameSprite != null) {
					specialFeatureFrameSprite.alpha = 0;
				}

			} else {
				// A disclosed null character cannot reach here with any effect, because the object
				// was deactivated above.
				if (character != null) {
					characterImageTexture.alpha = 1;
					characterAttributeController.Visible = true;
					characterAttributeController.Setup(character.AttributeID);
					characterRarityController.Visible = true;
					characterRarityController.Setup(character.Rarity);
					LoadThumbnail(resourceCache, character.CharacterID);
					if (secretSlotIconSprite != null) {
						secretSlotIconSprite.alpha = 0;
					}
					if (emptySlotWidget != null) {
						emptySlotWidget.alpha = 0;
					}
					if (lifeLabel != null) {
						lifeLabel.text = character.EffectiveMaxLife.ToString();
						lifeLabel.color = new Color(1f, 1f, 1f);
						lifeLabel.alpha = 1;
						// A LevelMaxModel feature replaces the base life with the special
						// feature's EffectiveMaxLife, shown in a distinct tint instead of white.
						if ((pvpSpecialFeature != null)
						     && (pvpSpecialFeature.SpecialFeatureCharacter.GetSpecialFeature<LevelMaxModel>() != null)) {
							lifeLabel.text = pvpSpecialFeature.EffectiveMaxLife.ToString();
							lifeLabel.color = new Color(1f, 0.69411767f, 0.54509807f);
						}
					}
					if (longTapIcon != null) {
						longTapIcon.enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// The plain frame and the special-feature parts are shown or hidden together, and the
		/// blink clip plays only with the special frame. Every optional sprite is null-checked.
		/// </summary>
		private void SetSpecialFeatureFrame (bool isValidSpecialFeature) {
			frameSprite.alpha = isValidSpecialFeature ? 0 : 1;
			if (specialFeatureFrameSprite != null) {
				specialFeatureFrameSprite.alpha = isValidSpecialFeature ? 1 : 0;
			}
			if (specialFeatureCornereSprite1 != null) {
				specialFeatureCornereSprite1.alpha = isValidSpecialFeature ? 1 : 0;
			}
			if (specialFeatureCornereSprite2 != null) {
				specialFeatureCornereSprite2.alpha = isValidSpecialFeature ? 1 : 0;
			}
			if (specialFeatureTextSprite != null) {
				specialFeatureTextSprite.GetComponent<AnimatedAlpha>().alpha = isValidSpecialFeature ? 1 : 0;
			}
			if (specialFeatureBlinkAnimation != null) {
				if (isValidSpecialFeature) {
					specialFeatureBlinkAnimation.Play(blinkAnimationClipName);
				} else {
					specialFeatureBlinkAnimation.Stop(blinkAnimationClipName);
				}
			}
		}

		private void LoadThumbnail(IResourceCache resourceCache, uint characterID) {
			// Cleared first so no earlier character's image stays if loading fails.
			characterImageTexture.material = null;
			characterImageTexture.mainTexture = null;

			// A new Material is created on each call, so each icon keeps its own textures.
			Material material = new Material(this.characterImageShader);
			
			string thumbnailPath = Path.Character.Thumbnail(characterID);
			Texture2D thumbnail = resourceCache.GetResource<Texture2D>(thumbnailPath);
			// A missing texture is only logged, and null is still assigned to the texture and
			// material.
			if (thumbnail == null) {
				Debug.LogWarning("No texture loaded: " + thumbnailPath);
			}

			characterImageTexture.mainTexture = thumbnail;
			material.SetTexture("_MainTex", thumbnail);

			string thumbnailMaskPath = Path.Character.ThumbnailMask(characterID);
			Texture2D thumbnailMask = resourceCache.GetResource<Texture2D>(thumbnailMaskPath);
			if (thumbnailMask == null) {
				Debug.LogWarning("No texture loaded: " + thumbnailMaskPath);
			}
			material.SetTexture("_MaskTex", thumbnailMask);
			characterImageTexture.material = material;
		}

		public void OnLongTap() {
			if (currentCharacter == null) {
				return;
			}

			DeALAudio.Instance.Play("CommonUISE", "Okay");

			// The panel is added under the PvpUIRootController ancestor, which must exist, rather
			// than under the icon.
			PvpUIRootController uiRootController = GetComponentInParent<PvpUIRootController>();

			GameObject characterDetailGO = NGUITools.AddChild(uiRootController.gameObject, characterDetailPrefab);
			UIPanel panel = characterDetailGO.GetComponent<UIPanel>();
			panel.depth = 2000;

			// The IPvpUserCharacter component is expected on the same object as the current
			// character, and its UserCharacterModel is combined with the stored event IDs.
			IPvpUserCharacter pvpUserCharacter =
				(currentCharacter as Component).GetComponent(typeof(IPvpUserCharacter)) as IPvpUserCharacter;

			var builder = new SpecialFeatureUserCharacterBuilder();
			ISpecialFeatureUserCharacter specialFeatureUserCharacter =
				builder.BuildByEventIdsAndUserCharacter(eventIds, pvpUserCharacter.UserCharacterModel);
			IOrganizedSpecialFeatureUserCharacter organizedSpecialFeatureUserCharacter =
				new OrganizedSpecialFeatureUserCharacterModel(specialFeatureUserCharacter, currentCharacter.CharacterTypeEffectApplicationModel);

			CharacterDetailController controller = characterDetailGO.GetComponent<CharacterDetailController>();
			controller.Initialize(organizedSpecialFeatureUserCharacter, 0);
			// Uses sorting order 6 from characterDetailSortingOrder, plus depth 2000 on the panel.
			controller.SetPanelSortingOrder(characterDetailSortingOrder);
			controller.Closing += () => {
			};
		}

		/// <summary>
		/// Plays once with no delay on the ParticlePlayer of skillGageMaxEffectGO; hiding also has
		/// no delay.
		/// </summary>
		public void ShowSkillGaugeMaxEffect() {
			ParticlePlayer particlePlayer = skillGageMaxEffectGO.GetComponent<ParticlePlayer>();
			particlePlayer.Show(repeat: false, delay: 0);
		}

		public void HideSkillGaugeMaxEffect() {
			ParticlePlayer particlePlayer = skillGageMaxEffectGO.GetComponent<ParticlePlayer>();
			particlePlayer.Hide(delay: 0);
		}

		/// <summary>
		/// Only an icon whose blink clip is already playing is rewound to normalized time 0 and
		/// replayed, so stopped blinks stay stopped.
		/// </summary>
		public void RestartSpecialFeatureBlink () {
			if (specialFeatureBlinkAnimation != null
			    && specialFeatureBlinkAnimation.IsPlaying(this.blinkAnimationClipName)) {
				specialFeatureBlinkAnimation.Stop(this.blinkAnimationClipName);
				specialFeatureBlinkAnimation [this.blinkAnimationClipName].normalizedTime = 0;
				specialFeatureBlinkAnimation.Play(this.blinkAnimationClipName);
			}
		}
	}
}
