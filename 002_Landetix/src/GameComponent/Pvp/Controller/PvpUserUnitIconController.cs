/*
 * Drives a single unit icon: a round thumbnail of the unit's main character, its attribute and
 * rarity markers, and a sound chosen by attribute. Initialize must run before Setup, because Setup
 * loads the thumbnail through the stored resource cache. Activate and Inactivate toggle both the
 * object and the widget alpha.
 */
namespace Landetix.GameComponent.Pvp.Controller
{
	using System.Collections.Generic;
	using Landetix.GameComponent.Common.Sound;
	using Landetix.GameComponent.Pvp.Model;
	using Landetix.Library.Resource;
	using UnityEngine;
	using Debug = global::Debug;
	using Path = Landetix.Library.Resource.Path;

	public class PvpUserUnitIconController : GameBehaviour
	{
		[SerializeField] private UITexture characterImageTexture;
		[SerializeField] private PvpCharacterAttributeController characterAttributeController;
		[SerializeField] private PvpCharacterRarityController characterRarityController;

		public IPvpUnit unit { get; private set; }

		protected bool Visible
		{
			get { return this.visible; }
			set
			{
				this.visible = value;
				this.GetComponent<UIWidget>().alpha = value ? 1f : 0f;
			}
		}

		private bool visible;
		/// <summary>
		/// Maps an attribute ID to the two strings passed to DeALAudio.Play. Only IDs 2 to 5 are
		/// listed, so PlaySE with any other attribute throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<uint, string[]> seSettingByAttribute = new Dictionary<uint, string[]>
		{
			{2, new []{"BattleSquadSpearSE", "AppearSpear_Large"}},
			{3, new []{"BattleSquadHorseSE", "AppearHorse_Large"}},
			{4, new []{"BattleSquadArcherSE", "AppearArcher_Large"}},
			{5, new []{"BattleSquadRifleSE", "AppearRifle_Large"}},
		};
		private IResourceCache resourceCache;

		public void Initialize(IResourceCache resourceCache)
		{
			this.resourceCache = resourceCache;

			this.characterRarityController.Initialize();
			this.Inactivate();
		}

		public void Setup(IPvpUnit unit)
		{
			this.unit = unit;
			var mainCharacter = unit.MainCharacter;
			// Without a main character the unit is still stored, but the attribute, rarity and
			// thumbnail keep whatever the previous Setup left.
			if (mainCharacter != null)
			{
				this.characterAttributeController.Setup(mainCharacter.AttributeID);
				this.characterRarityController.Setup(mainCharacter.Rarity);
				this.LoadCircleThumbnail(mainCharacter.CharacterID);
			}
		}

		public void Activate()
		{
			this.gameObject.SetActive(true);
			this.Visible = true;
		}

		public void Inactivate()
		{
			this.Visible = false;
			this.gameObject.SetActive(false);
		}

		public void PlaySE()
		{
			var seInfo = seSettingByAttribute[unit.MainCharacter.AttributeID];
			DeALAudio.Instance.Play(seInfo[0], seInfo[1], null);
		}

		public void LoadCircleThumbnail(uint characterID)
		{
			var shader = Shader.Find("Landetix/WarField/DoubleMaskedSprite");
			var tex2D = Resources.Load<Texture2D>("Textures/WarField/Unit/WhiteCircle128");

			this.characterImageTexture.material = null;
			this.characterImageTexture.mainTexture = null;

			// A fresh material is built on every call. _MainTex takes the character thumbnail,
			// _MaskTex the character's mask, and _SecondMaskTex the circle texture loaded from
			// Resources.
			var material = new Material(shader);

			var thumbnailKey = Path.Character.Thumbnail(characterID);
			var thumbnail = this.resourceCache.GetResource<Texture2D>(thumbnailKey);
			// A missing texture is only logged; null is still assigned and the material is still
			// applied.
			if (thumbnail == null)
			{
				Debug.LogWarning("No texture loaded: " + thumbnailKey);
			}
			this.characterImageTexture.mainTexture = thumbnail;
			material.SetTexture("_MainTex", thumbnail);

			var thumbnailMaskKey = Path.Character.ThumbnailMask(characterID);
			var thumbnailMask = this.resourceCache.GetResource<Texture2D>(thumbnailMaskKey);
			if (thumbnailMask == null)
			{
				Debug.LogWarning("No texture loaded: " + thumbnailMaskKey);
			}
			material.SetTexture("_MaskTex", thumbnailMask);
			material.SetTexture("_SecondMaskTex", tex2D);
			this.characterImageTexture.material = material;
		}
	}
}
