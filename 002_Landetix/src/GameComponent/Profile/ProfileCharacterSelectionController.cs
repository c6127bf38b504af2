/*
 * Enables the attached UIButton only on the viewer's own profile, and disables it on anyone
 * else's.
 */
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Item;
using Landetix.Model.User;
using Landetix.Model.Profile;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Profile.FavoriteCharacter;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Profile
{
	public class ProfileCharacterSelectionController : MonoBehaviour
	{
		public ProfileCharacterSelectionController()
		{
		}

		/// <summary>
		/// Requires a UIButton on the same GameObject. The button state is set on every call, so
		/// reusing the component for another profile resets it.
		/// </summary>
		public void Initialize( ProfileUserModel userModel )
		{
			if (userModel.IsOwn)
			{
				var button = GetComponent<UIButton>();
				button.isEnabled=true;
			}
			else
			{
				var button = GetComponent<UIButton>();
				button.isEnabled=false;
			}
		}
	}
}
