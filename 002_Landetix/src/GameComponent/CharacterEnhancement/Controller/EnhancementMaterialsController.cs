using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Character.Controller;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterEnhancement.Controller
{
	/// <summary>
	/// The material slots of the enhancement screen, filled from the left. It reports each
	/// character put in (with its slot), taken out, or moved to another slot when one before it
	/// leaves.
	/// </summary>
	public class EnhancementMaterialsController : GameBehaviour
	{
		/// <summary>
		/// The slot cards, left to right; each also carries a ListUserCharacterController.
		/// </summary>
		[SerializeField]
		private ListMaterialCharacterController[] materialCharacterControllers;

		private IResourceCache resourceCache;
		private TimeLine timeLine;
		private Func<IUserCharacter, uint> getLuck;
		private Func<uint, bool> isLuckMax;
		private readonly List<IUserCharacter> characters = new List<IUserCharacter>();

		public event Action<IUserCharacter, byte> CharacterAdded = (a, b) => {};
		public event Action<IUserCharacter> CharacterRemoved = a => {};
		public event Action<IUserCharacter, byte?> CharacterIndexUpdated = (a, b) => {};

		public bool IsCharacterFullySelected
		{
			get { return characters.Count >= materialCharacterControllers.Length; }
		}

		/// <param name="getLuck">The luck a character gives as a material.</param>
		/// <param name="isLuckMax">Whether a luck sum fills the base character's luck.</param>
		public IEnumerator GetInitializer(IResourceCache resourceCache, TimeLine timeLine, Func<IUserCharacter, uint> getLuck, Func<uint, bool> isLuckMax)
		{
			this.resourceCache = resourceCache;
			this.timeLine = timeLine;
			this.getLuck = getLuck;
			this.isLuckMax = isLuckMax;
			UpdateListCharacterView();
			yield break;
		}

		public void AddUserCharacter(IUserCharacter userCharacter)
		{
			if (IsCharacterFullySelected || IndexOf(userCharacter) >= 0)
			{
				return;
			}
			characters.Add(userCharacter);
			UpdateListCharacterView();
			CharacterAdded(userCharacter, (byte)(characters.Count - 1));
		}

		public void RemoveUserCharacter(IUserCharacter userCharacter)
		{
			int index = IndexOf(userCharacter);
			if (index < 0)
			{
				return;
			}
			characters.RemoveAt(index);
			UpdateListCharacterView();
			CharacterRemoved(userCharacter);
			for (int i = index; i < characters.Count; i++)
			{
				CharacterIndexUpdated(characters[i], (byte)i);
			}
		}

		public void RemoveLastCharacter()
		{
			if (characters.Count > 0)
			{
				RemoveUserCharacter(characters[characters.Count - 1]);
			}
		}

		public void RemoveMatched(Predicate<UserCharacterModel> match)
		{
			foreach (var userCharacter in characters.FindAll(c => c is UserCharacterModel && match((UserCharacterModel)c)))
			{
				RemoveUserCharacter(userCharacter);
			}
		}

		public void ResetCharacters()
		{
			while (characters.Count > 0)
			{
				RemoveLastCharacter();
			}
		}

		/// <summary>
		/// Shows each slot's character, its level and the luck it adds while the luck is not full.
		/// </summary>
		public void UpdateListCharacterView()
		{
			uint luckSum = 0;
			for (int i = 0; i < materialCharacterControllers.Length; i++)
			{
				var slot = materialCharacterControllers[i];
				var userCharacter = i < characters.Count ? characters[i] : null;
				var card = slot.GetComponent<ListUserCharacterController>();
				Drain(card.GetInitializer(resourceCache, userCharacter, timeLine));
				Drain(slot.GetInitializer((byte)i, userCharacter != null ? (uint?)userCharacter.CharacterLevel : null, timeLine));

				uint luck = (userCharacter != null && !isLuckMax(luckSum)) ? getLuck(userCharacter) : 0;
				luckSum += luck;
				slot.MaterialLuck = luck > 0 ? (uint?)luck : null;
			}
		}

		private int IndexOf(IUserCharacter userCharacter)
		{
			return characters.FindIndex(c => c.InstanceID == userCharacter.InstanceID);
		}

		private static void Drain(IEnumerator enumerator)
		{
			while (enumerator.MoveNext()) {}
		}
	}
}
