/*
 * Shows the profile name and the action that goes with it: renaming on the viewer's own profile,
 * or a friend request on someone else's. A rename builds a change-nickname dialog on every request
 * and a can't-change dialog only once, then shows one of them according to the user's setting
 * entry. Closing either rename dialog, or the friend request dialog, raises closeChangename. A
 * confirmed rename rewrites the label from UserModel.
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
using Landetix.Model.UserSetting;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.PlayerRegister;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Profile.FavoriteCharacter;

namespace Landetix.GameComponent.Profile
{
	public class ProfileNameController : GameBehaviour
	{
		[SerializeField]UILabel nameLabel;
		[SerializeField]GameObject changeNameBtn;
		[SerializeField]GameObject friendBtn;
		[SerializeField]GameObject changeNicknamePrefab;
		[SerializeField]GameObject sendRequestViewPrefab;
		[SerializeField]GameObject parent;
		[SerializeField]GameObject cantChangeNicknamePrefab;

		/// <summary>
		/// Created once by Build and reused on every later rename attempt.
		/// </summary>
		GameObject cantChangeNicknameGO = null;

		GameObject inputNameGO;
		ChangeNicknameController changeNicknameController;
		ProfileCantChangeNicknameController cantChangeNicknameController;
		SendRequestFromProfileView sendRequestView;

		ProfileUserModel profileUserModel;
		UserModel userModel;

		/// <summary>
		/// The same key is used to guard and unguard. The guard set in OnRequestFriend is lifted
		/// when the request dialog reports that it has opened.
		/// </summary>
		readonly string TouchGuardKey = "ProfileNameController.Guard"; // タッチガードのキー

		public System.Action closeChangename = delegate { };

		public void Initialize( ProfileUserModel profileUserModel, uint nFlag=0 )
		{
			this.profileUserModel = profileUserModel;

			if ( profileUserModel.IsOwn )
			{
				// userModel is set only here, on the own profile, which is also the only case that
				// shows the change-name button. OnChangeName and OnConfirm read it.
				userModel = ModelFacade.Get<UserModel>();

				SetName( userModel.Name );

				changeNameBtn.SetActive(true);
				friendBtn.SetActive(false);
			}
			else
			{
				userModel = null;

				SetName( profileUserModel.FriendCharacterModel.OwnerName );

				changeNameBtn.SetActive(false);

				// Bit 0 of nFlag hides the friend button: nFlag 1 or 3 hides it, and 0 or 2 shows
				// it. Other bits are not read here.
				if( ( nFlag & 1u ) != 0 )
				{
					friendBtn.SetActive(false);
				}
				else
				{
					friendBtn.SetActive(true);
				}
			}
		}

		public void SetName( string s )
		{
			nameLabel.text = s;
		}

		public void SetEnableChangeName( bool bEnable )
		{
		}

		public void OnChangeName()
		{
			UserSettingDataEntry entry = UserSetting.GetOrCreateUserSettingDaoEntry();

			// Build runs before the check, so the change dialog and its handlers are created even
			// when the can't-change dialog is the one shown.
			Build( userModel, entry );

			// The check and the Initialize call in Build both get the current Unix time and the
			// same second argument.
			if( entry.CanChangeNickname( DateUtil.UnixTime(), 2 ) )	// 最後にニックネーム変更した時間が、設定日時前だったら
			{
				changeNicknameController.Show();
			}
			else
			{
				cantChangeNicknameController.Show(null);
			}
		}

		public void OnRequestFriend()
		{
			TouchGuardManager.Guard( TouchGuardKey );

			GameObject prefab = sendRequestViewPrefab;
			GameObject parent = this.parent;

			// Each request adds a new view under parent.
			GameObject go = NGUITools.AddChild( parent, prefab );
			sendRequestView = go.GetComponent<SendRequestFromProfileView>();

            sendRequestView.Initialize( profileUserModel.FriendCharacterModel );
			sendRequestView.OnDialogOpened = delegate() { TouchGuardManager.Unguard( TouchGuardKey ); };
			sendRequestView.OnDialogClosed = delegate()
			{
				closeChangename();
			};
            sendRequestView.Open();
		}

		void OnCloseStart()
		{
			closeChangename();
		}

		void OnConfirm()
		{
			//プレイヤー名に反映される
			SetName(userModel.Name);
		}

		GameObject Build( UserModel userModel, UserSettingDataEntry userSettingDataEntry )
		{

			// A new dialog is added and subscribed on every call to Build.
			inputNameGO = NGUITools.AddChild( parent, changeNicknamePrefab);
			changeNicknameController = inputNameGO.GetComponent<ChangeNicknameController>();

			changeNicknameController.Initialize( userModel, true, parent, userSettingDataEntry.IsLastTimeToChangeNicknameNext(DateUtil.UnixTime(), 2) );
			changeNicknameController.CloseStart += OnCloseStart;
			changeNicknameController.Confirm += OnConfirm;

			// 不変更エラーは一つ作成して使い回せばいい
			if( cantChangeNicknameGO != null )
			{
				// Once the can't-change dialog exists, only the new change dialog is returned.
				return inputNameGO;
			}

			// 変更不可能コントローラー初期化
			cantChangeNicknameGO = NGUITools.AddChild( parent, cantChangeNicknamePrefab );
			cantChangeNicknameController = cantChangeNicknameGO.GetComponent<ProfileCantChangeNicknameController>();
			cantChangeNicknameController.Initialize( parent, true );
			cantChangeNicknameController.CloseStart += OnCloseStart;

			return inputNameGO;
		}
	}
}
