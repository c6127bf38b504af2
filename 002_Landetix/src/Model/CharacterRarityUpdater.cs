/*
 * Assigns the user's CharacterRarity to itself, so the property's setter runs again with the same
 * value.
 */
using UnityEngine;
using Landetix.Model.WarField;
using TeldaRel;

namespace Landetix.Model
{
	public class CharacterRarityUpdater
	{
		public void UpdateCharacterRarity()
		{
			var userModel  = ModelFacade.Get<UserModel>();
			userModel.CharacterRarity = userModel.CharacterRarity;
		}

	}
}
