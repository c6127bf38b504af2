/*
 * Shows one PvP user's unit as a total life label and a row of character icons. Initialize stores
 * the user, blanks the label, sets the widget alpha to 0 and hands the resource cache and shader
 * to every icon controller. Setup must come afterwards, since it reads the stored user to fill the
 * label and the icons.
 */
namespace Landetix.GameComponent.Pvp.Controller
{
	using System;
	using System.Collections.Generic;
	using Landetix.GameComponent.Pvp.Controller;
	using Landetix.GameComponent.Pvp.Model;
	using Landetix.Library.Resource;
	using Landetix.Model.SpecialFeature.Character;
	using UnityEngine;
	using Debug = UnityEngine.Debug;

	public class PvpUserUnitController : GameBehaviour
	{
		[SerializeField] private UILabel lifeLabel;
		[SerializeField] private PvpCharacterIconController[] characterIconControllers;
		[SerializeField] private Shader characterImageShader;

		private IPvpUser user;
		private bool _active;

		public bool Active
		{
			get { return this._active; }
			set
			{
				this._active = value;
				this.gameObject.SetActive(value);
			}
		}

		public void Initialize(IPvpUser user, IResourceCache resourceCache)
		{
			this.user = user;
			this.lifeLabel.text = string.Empty;
			this.GetComponent<UIWidget>().alpha = 0;

			Array.ForEach(this.characterIconControllers, characterIconController => characterIconController.Initialize(resourceCache, this.characterImageShader));
		}

		public void Setup(IList<int> eventIds = null)
		{
			// Sums every character's max life as a uint. A character's PvpSpecialFeature value
			// counts only when that component exists and carries a LevelMaxModel feature.
			// Otherwise the character's own EffectiveMaxLife counts.
			var totalMaxLife = 0u;
			user.Unit.Characters.ForEach(character =>
			{
				var specialFeatureCharacterComponent = ((PvpCharacter)character).gameObject.GetComponent<PvpSpecialFeature>();
				totalMaxLife += specialFeatureCharacterComponent != null && specialFeatureCharacterComponent.SpecialFeatureCharacter.GetSpecialFeature<LevelMaxModel>() != null ?
					specialFeatureCharacterComponent.EffectiveMaxLife : character.EffectiveMaxLife;
			});
			this.lifeLabel.text = totalMaxLife.ToString();

			// Icon controller i shows the character in slot i + 1, because slot IDs are 1-based
			// here. For example, with three icons and characters in slots 1 and 3, the middle icon
			// is set up with null. Two characters sharing a slot make Add throw.
			var characterBySlotID = new Dictionary<byte, IPvpCharacter>();
			user.Unit.Characters.ForEach(character => characterBySlotID.Add(character.SlotID, character));
			for (int i = 0, length = this.characterIconControllers.Length; i < length; ++i)
			{
				var characterIconController = this.characterIconControllers[i];
				if (characterBySlotID.ContainsKey((byte) (i + 1)))
				{
					characterIconController.Setup(characterBySlotID[(byte) (i + 1)], isDisclosed: true, eventIds: eventIds);
				}
				else
				{
					characterIconController.Setup(null, isDisclosed: true, eventIds: eventIds);
				}
			}
		}

		public void RestartSpecialFeatureBlinkAnimation()
		{
			for (int i = 0, length = this.characterIconControllers.Length; i < length; ++i)
			{
				var characterIconController = this.characterIconControllers[i];
				characterIconController.RestartSpecialFeatureBlink();
			}
		}
	}
}
