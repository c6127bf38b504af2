/*
 * Shows the profile's favorite character and lets the owner swap it through a selection dialog
 * that is created on first use. Each pick is previewed at once in the parameters panel. Cancelling
 * restores the character stored on the profile, and confirming writes the pick into the
 * ProfileUserModel. Initialize must run before OnChangeCharacter, because the cancel and confirm
 * handlers read profileUserModel.
 */
using UnityEngine;
using System;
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
	public class ProfileCharacterController : GameBehaviour
	{
		[SerializeField]ProfileParametersController parametersController;

		[SerializeField]GameObject parent;

		[SerializeField]GameObject changeFavoriteCharacterPrefab;

		/// <summary>
		/// Set when the dialog reports a pick during the current open. It gates both the restore on
		/// cancel and the write on confirm.
		/// </summary>
		bool characterChanged=false;
		ProfileUserModel profileUserModel;
		ChangeFavoriteCharacterController favoriteCharacterController;

		public Action OnCloseStart=delegate() {};

		public ProfileCharacterController()
		{
		}

		public void Initialize(ProfileUserModel profileUserModel)
		{
			this.profileUserModel = profileUserModel;

			parametersController.Initialize(profileUserModel.FriendCharacterModel);

			// Dropping the reference makes the next OnChangeCharacter instantiate a fresh dialog.
			favoriteCharacterController=null;
		}

		void CreateChangeFavoriteCharacter( Action callback )
		{
			var background = NGUITools.AddChild( parent, changeFavoriteCharacterPrefab );
			UIMisc.ToForefront( background, false );

			var changeController = background.GetComponent<ChangeFavoriteCharacterController>();
			favoriteCharacterController=changeController;

			// Handlers are wired before Initialize, so anything the dialog raises from then on
			// reaches this controller.
			changeController.OnCloseCancelStart = OnCloseCancelStart;
			changeController.OnCanceled = OnCanceled;

			changeController.OnCloseConfirmStart = OnCloseConfirmStart;
			changeController.OnConfirmed = OnConfirmed;

			changeController.OnSelectCharacter = OnSelectCharacter;

			changeController.Initialize( callback );
		}

		void OnSelectCharacter( UserCharacterModel userCharacterModel )
		{
			characterChanged=true;
			parametersController.Initialize(userCharacterModel);
		}

		void OnCanceled()
		{
		}

		void OnCloseCancelStart()
		{
			if (characterChanged)
			{
				// Undo the preview by redrawing the character stored on the profile.
				parametersController.Initialize(profileUserModel.FriendCharacterModel);
			}

			OnCloseStart();
		}

		void OnConfirmed()
		{
			var userCharacterModel = favoriteCharacterController.GetSelectedUserCharacterModel();
			// Nothing is written when the dialog closes without a pick, or when it returns no
			// selection.
			if (characterChanged && userCharacterModel!=null)
			{
				profileUserModel.SetCharacterModel( userCharacterModel );
			}
		}

		void OnCloseConfirmStart()
		{
			OnCloseStart();
		}

		public void OnChangeCharacter()
		{
			// Reset on each open, so picks from an earlier session don't count.
			characterChanged=false;

			if (favoriteCharacterController==null)
			{
				// On first use the dialog is shown only when it invokes the callback passed to its
				// Initialize.
				CreateChangeFavoriteCharacter(delegate() {
					favoriteCharacterController.Show();
				});
			}
			else
			{
				favoriteCharacterController.Show();
			}
		}
	}
}
