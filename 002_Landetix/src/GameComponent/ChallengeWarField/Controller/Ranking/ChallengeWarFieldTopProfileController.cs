/*
 * Opens a profile panel for a tapped ranking row. It instantiates the profile prefab under
 * parentGO and builds a FriendCharacterModel from the row's profile data. It then initializes and
 * opens the panel inside a coroutine, raising ProfileOpen before opening and ProfileClosed when
 * the panel closes. A touch guard keyed to this instance blocks input from the start of the
 * routine until Open's callback fires, and OnDestroy releases it if the object goes away first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel.Transaction;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Profile;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Friend;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking
{
	public class ChallengeWarFieldTopProfileController
	: GameBehaviour
	{
		[SerializeField] private GameObject parentGO;

		[SerializeField] private GameObject profileTopPrefab;

		/// <summary>
		/// Null until a profile opened outside Friends mode has finished opening. After that it
		/// holds the profile controller's FriendPlayerIDSet and answers the friend check for every
		/// later row.
		/// </summary>
		private HashSet<uint> friendIDSet;

		public event System.Action ProfileOpen = () => {};
		public event System.Action ProfileClosed = () => {};

		private string ShowProfileTouchGuardKey
		{
			// The instance ID in the key keeps the guards of separate controllers apart, so one
			// controller's OnDestroy does not release another's guard.
			get { return "ChallengeWarFieldTopProfileController.ShowProfile." + this.GetInstanceID(); }
		}

		private void OnDestroy()
		{
			TouchGuardManager.UnguardAllIfNecessary(this.ShowProfileTouchGuardKey);
		}

		public void ShowProfile(ChallengeWarFieldRankingItemContent itemContent, ChallengeWarFieldRankingUIMode? rankingMode)
		{
			this.StartCoroutine(this.ShowProfileRoutine(itemContent, rankingMode));
		}

		private IEnumerator ShowProfileRoutine(ChallengeWarFieldRankingItemContent itemContent, ChallengeWarFieldRankingUIMode? rankingUIMode)
		{
			string touchGuardKey = this.ShowProfileTouchGuardKey;
			TouchGuardManager.Guard(touchGuardKey);

			var detailGO = NGUITools.AddChild(this.parentGO, this.profileTopPrefab);
			NGUITools.SetLayer(detailGO, this.parentGO.layer);
			var profileController = detailGO.GetComponent<ProfileController>();
			// Each opened panel destroys its own GameObject on close, after ProfileClosed has been
			// raised.
			profileController.OnClosed = () =>
			{
				this.ProfileClosed();
				Object.Destroy(detailGO);
			};

			var itemData = itemContent.ItemData;

			var profile = itemData.Profile;

			var inheritedTraitSlotStrategyBuilder = new InheritedTraitSlotStrategyBuilder();
			var inheritedTraitSlotStrategy = inheritedTraitSlotStrategyBuilder.Build();

			var characterTypeBuilder = new CharacterTypeBuilder();
			bool isFriend = false;
			bool shouldGetFriend = false;
			// In Friends mode every listed row is a friend. Otherwise a cached set answers by user
			// ID. With no set yet, the row counts as not a friend and shouldGetFriend marks the
			// set for capture after Open.
			if (rankingUIMode != null && rankingUIMode.Value == ChallengeWarFieldRankingUIMode.Friends)
			{
				isFriend = true;
			}
			else if (this.friendIDSet != null)
			{
				if (this.friendIDSet.Contains(profile.UserID))
				{
					isFriend = true;
				}
			}
			else
			{
				shouldGetFriend = true;
			}

			var characterTypeID = profile.CharacterCurrentCharacterTypeID;
			// When the stored current type ID is not valid, the type ID used for the model's last
			// argument is taken from the character built by character ID instead.
			if (!CharacterTypeModel.IsCharacterTypeIDValid(characterTypeID))
			{
				var builder = new Landetix.Model.Character.CharacterBuilder();
				characterTypeID = builder.BuildByCharacterID(profile.CharacterID).CharacterTypeID;
			}

			var friendCharacterModel = new FriendCharacterModel(
				profile.UserID,
				profile.Name,
				isFriend,
				(uint)profile.Rank,
				profile.LastPlayData,
				profile.CharacterID,
				profile.CharacterExp,
				profile.CharacterLuck,
				profile.CharacterLimitBreakLevel,
				profile.CharacterCurrentCharacterTypeID,
				profile.CharacterMaturedCharacterTypeIDs,
				new Dictionary<uint, uint>(),
				inheritedTraitSlotStrategy,
				TraitModelBuilder.BuildByTraitIDs,
				characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(profile.CharacterMaturedCharacterTypeIDs),
				characterTypeBuilder.BuildByID(characterTypeID));

			// A friend gets 1 and anyone else gets 2 (0 | 2). The two bits are never set together.
			uint nFlag = isFriend ? 1u : 0;
			if (!isFriend)
			{
				nFlag |= 2u;
			}

			profileController.Initialize(friendCharacterModel, nFlag);
			GameComponent.Common.UI.UIMisc.ToForefront(detailGO, false);

			this.ProfileOpen();

			bool waiting = true;

			profileController.Open(() =>
			{
				waiting = false;
			});

			// Polls once per frame until Open's callback clears waiting, and the touch guard stays
			// on the whole time.
			while (waiting)
			{
				yield return null;
			}

			// The set is read only after Open has finished, and only on the path where no cached
			// set existed and the mode was not Friends.
			if (shouldGetFriend)
			{
				this.friendIDSet = profileController.FriendPlayerIDSet;
			}

			TouchGuardManager.Unguard(touchGuardKey);
		}
	}
}
