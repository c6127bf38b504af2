/*
 * Drives an NPC battle panel that shows the player's deck unit 1 and one helper character borrowed
 * from another player, with total-life labels, the leader's passive skill name, thumbnails and
 * long-tap detail dialogs. Initialize must run first: it creates the shared TimeLine, stores the
 * deck and optional war field, and starts a coroutine that picks the helper either from the stored
 * session or from a freshly fetched helper list. UpdateView then draws the player thumbnails,
 * using live battle life from the war field's attacking unit when that unit matches the deck unit.
 * It also starts a coroutine that waits until a helper is selected before drawing the helper.
 * RecoveryUnitLife resets the helper's stored life in the session, asks the war field to recover
 * the unit and redraws through the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using Landetix.Model.Event;
using Landetix.Model.Friend;
using Landetix.Model.NPCWarField;
using UnityEngine;
using ICharacter = Landetix.GameComponent.NPCWarField.Model.ICharacter;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCBattlePlayerController : GameBehaviour 
	{
		[SerializeField]
		private UILabel playerTotalPower;
		[SerializeField]
		private UILabel friendTotalPower;
		[SerializeField]
		private UILabel shukeKessokuLabel;
		/// <summary>
		/// Index 0 is the leader and indexes 1 to 4 show deck slots 2 to 5; the out-of-battle path
		/// reads indexes 0 through 4, so at least five entries are needed.
		/// </summary>
		[SerializeField]
		private List<ListUserCharacterController> playerCharacterControllers;
		[SerializeField]
		private GameObject friendFrame;
		[SerializeField]
		private UILabel friendNameLabel;
		[SerializeField]
		private ListUserCharacterController friendCharacterController;
		[SerializeField]
		private UILabel friendCharacterNameLabel;
		[SerializeField]
		private UIAtlas deckUI;
		[SerializeField]
		private GameObject characterDetailPrefab;
		/// <summary>
		/// Its GetTimingInfo is handed to every detail controller so all thumbnails switch their
		/// detail labels on the same timing.
		/// </summary>
		[SerializeField]
		private UISwitchingLabel switchTimingLabel;

		/// <summary>
		/// Created in Initialize and passed to every thumbnail initializer, so drawing before
		/// Initialize passes null.
		/// </summary>
		private TimeLine timeLine;
		private Func<SwitchingTimingInfo> detailLabelTimer;
		private UserDeckModel userDeckModel;

		public event Action CharacterDetailDialogOpenEvent = () => {};
		public event Action CharacterDetailDialogCloseEvent = () => {};
		/// <summary>
		/// The only deck unit this panel reads in UpdatePlayerView.
		/// </summary>
		public static readonly byte NPCBattleUnitID = 1;

		public UserDeckModel UserDeckModel { get { return userDeckModel; } }
		public IWarField WarField { get; private set; }
		public HelperListViewCondition HelperListViewCondition { get; private set; }
		public FriendCharacterModel SelectedHelper { get; private set; }
		/// <summary>
		/// Set only when a session already in battle is restored or after RecoveryUnitLife; its
		/// SlotID marks the unit slot whose character is excluded from the total and drawn with
		/// zero life.
		/// </summary>
		public SingleHelperData UsedHelper { get; private set; }

		/// <summary>
		/// Replaces the deck and redraws both sides; UpdatePlayerView throws if the deck is null.
		/// </summary>
		public void UpdateDeck(UserDeckModel userDeckModel)
		{
			this.userDeckModel = userDeckModel;
			UpdateView();
		}

		/// <summary>
		/// Friend labels are cleared so no earlier text shows while the helper loads; callback runs
		/// once the helper has been chosen.
		/// </summary>
		public void Initialize(UserDeckModel userDeckModel, IWarField warField = null, Action callback = null)
		{
			timeLine = new TimeLine();
			this.userDeckModel = userDeckModel;
			this.WarField = warField;

			this.HelperListViewCondition = new HelperListViewCondition(null);
			this.friendTotalPower.text = string.Empty;
			this.friendNameLabel.text = string.Empty;
			if (friendCharacterNameLabel != null)
			{
				this.friendCharacterNameLabel.text = string.Empty;
			}
			
			this.StartCoroutine(SelectedHelperInitializer(callback));

			// A long tap on the friend thumbnail opens a detail dialog for the selected helper and
			// does nothing until a helper is known.
			this.friendCharacterController.LongTapped += delegate(ListUserCharacterController tappedObj)
			{
				if (SelectedHelper == null)
				{
					return;
				}

				var audio = TeldaRel.Singleton<DeALAudio>.Instance;
				audio.Play("CommonUISE", "Okay", (Action<PlayCompletedAudioNotice>)null);

				var ximomi = SelectedHelper;
				var detailObject = NGUITools.AddChild(transform.root.FindChild("UI Root").gameObject, this.characterDetailPrefab);
				// Depth 2000 draws the dialog above the panels under UI Root.
				detailObject.GetComponent<UIPanel>().depth = 2000;
				var detailDialog = detailObject.GetComponent<CharacterDetailController>();
				detailDialog.Initialize(ximomi, 0);
				// The dialog's Closing is forwarded to CharacterDetailDialogCloseEvent, and the
				// open event is raised only after the dialog exists.
				detailDialog.Closing += this.CharacterDetailDialogCloseEvent;
				this.CharacterDetailDialogOpenEvent();
			};
		}
		
		/// <summary>
		/// The player side is drawn at once; the friend side is drawn by a coroutine that may wait.
		/// </summary>
		public void UpdateView()
		{
			UpdatePlayerView();
			UpdateFriendView();
		}
		
		/// <summary>
		/// Throws on a missing deck or deck unit; if every slot is empty it shows an alert and
		/// returns without touching any thumbnail.
		/// </summary>
		private void UpdatePlayerView()
		{
			if (this.userDeckModel == null)
			{
				throw new Exception("userDeckModel is null");
			}

			var deckUnit = this.userDeckModel.GetDeckUnit(NPCBattleUnitID);
			if (deckUnit == null)
			{
				throw new Exception("deckUnit is null");
			}

			// Slots are 1-based. For example, with Count 5 and slots 2 and 4 empty, emptyCount is
			// 2 and drawing goes on; with all 5 empty, the alert opens.
			int emptyCount = 0;
			for (int i = 1; i <= deckUnit.Characters.Count; i++)
			{
				if (deckUnit.GetCharacter((byte)i) == null)
				{
					emptyCount++;
				}
			}
			if (deckUnit.Characters.Count <= emptyCount)
			{
				AlertDialog.OpenOk(transform.root.FindChild("UI Root").transform,
					"第一部隊未設定",
					"選択中の部隊に武将が編成されていません。\n\n編成、または武将編成中の部隊を選択してください。",
					null, false);
				return;
			}

			// Battle mode applies only when the war field's attacking unit has the same UnitID as
			// this deck unit.
			var updateFromVssion = false;
			if (this.WarField != null)
			{
				var unit = this.WarField.AttackingUnit;
				if (unit != null && unit.UnitID == deckUnit.UnitID)
				{
					updateFromVssion = true;
				}
			}

			if (updateFromVssion)
			{
				var unit = this.WarField.AttackingUnit;
				// Sums CurrentLife over the unit, skipping the helper's slot. For example, lives
				// 100, 80 and 0 with the helper in the slot holding 80 give 100, shown as "100+".
				var totalRemainingLife = 0U;
				unit.Characters.ForEach(delegate(ICharacter obj)
				{
					if(this.UsedHelper.SlotID.HasValue)
					{
						if(obj.SlotID == this.UsedHelper.SlotID.Value)
						{
							return;
						}
					}
					totalRemainingLife += obj.CurrentLife;
				});

				this.playerTotalPower.text = (totalRemainingLife.ToString() + "+");

				if (this.shukeKessokuLabel != null)
				{
					this.shukeKessokuLabel.text = deckUnit.GetLeaderCharacter().BattlePassiveSkillName;
				}
				
				// The leader thumbnail pairs deck slot 1 with the unit's MainCharacter.
				this.UpdatePlayerLeaderCharacterThumbnail(this.playerCharacterControllers[0],
														  deckUnit.GetCharacter(1),
														  unit.MainCharacter);
				// Controller i shows deck slot i + 1; the unit character is matched by ID to the
				// deck character's InstanceID. It stays null for an empty slot or when no ID
				// matches, which blanks the thumbnail's labels.
				var deckSlotNum = (int) deckUnit.SlotNum;
				for (var i = 1; i < deckSlotNum; ++i)
				{
					var userCharacter = deckUnit.GetCharacter((byte)(i + 1));
					ICharacter unitCharacter = null;
					if (userCharacter != null)
					{
						ICharacter tmpCharacter = unit.Characters.Find(delegate(ICharacter c)
						{
							return c.ID == userCharacter.InstanceID;
						});
						unitCharacter = tmpCharacter;
					}

					this.UpdatePlayerCharacterThumbnail(this.playerCharacterControllers[i],
														userCharacter,
														unitCharacter);
				}
			}
			else
			{
				// Outside battle the total is the deck's TotalLife, and the five slots are mapped
				// one to one.
				this.playerTotalPower.text = (deckUnit.TotalLife.ToString() + "+");
				if (this.shukeKessokuLabel != null)
				{
					this.shukeKessokuLabel.text = deckUnit.GetLeaderCharacter().BattlePassiveSkillName;
				}
				
				this.UpdatePlayerLeaderCharacterThumbnail(this.playerCharacterControllers[0], deckUnit.GetCharacter(1));
				this.UpdatePlayerCharacterThumbnail(this.playerCharacterControllers[1], deckUnit.GetCharacter(2));
				this.UpdatePlayerCharacterThumbnail(this.playerCharacterControllers[2], deckUnit.GetCharacter(3));
				this.UpdatePlayerCharacterThumbnail(this.playerCharacterControllers[3], deckUnit.GetCharacter(4));
				this.UpdatePlayerCharacterThumbnail(this.playerCharacterControllers[4], deckUnit.GetCharacter(5));
			}
		}

		/// <summary>
		/// Copies the choice made in the helper list condition and redraws only the friend side.
		/// </summary>
		public void UpdateSelectedHelper()
		{
			SelectedHelper = HelperListViewCondition.ChosenFriendCharacterModel;
			UpdateFriendView();
		}

		private void UpdateFriendView()
		{
			StartCoroutine(FriendViewUpdater());
		}

		/// <summary>
		/// Polls once per frame until SelectedHelper is set, so UpdateView may be called before the
		/// helper loads; each call starts its own waiter.
		/// </summary>
		private IEnumerator FriendViewUpdater()
		{
			while (SelectedHelper == null)
			{
				yield return null;
			}

			this.StartCoroutine(
				this.friendCharacterController.GetInitializer(TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache, ConvertFriendCharacterModelToUserCharacterModel(SelectedHelper), this.timeLine)
				);
			var detailController = this.friendCharacterController.GetComponent<ListDetailedUserCharacterController>();
			if(detailController != null)
			{
				// The detail label shows the Life property, like the player thumbnails.
				detailController.DetailLabelTarget = UserCharacterModel.Properties.Life;
				this.StartCoroutine(detailController.GetInitializer(timeLine, this.switchTimingLabel.GetTimingInfo));
				detailController.SyncDetailLabelTiming();
			}
			var helperInfo = this.UsedHelper;
			var characterController = this.friendCharacterController;
			// With session helper data, the stored current life is shown, and a life of 0 tints
			// the texture red and shows the defeated icon; otherwise the helper's full Life is
			// shown.
			if(helperInfo != null)
			{
				characterController.transform.FindChild("PowerLabel").GetComponent<UILabel>().text = helperInfo.CurrentLife.ToString();
				this.friendTotalPower.text = helperInfo.CurrentLife.ToString();
				if(helperInfo.CurrentLife == 0)
				{
					characterController.transform.FindChild("CharaUnit/CharacterTexture").GetComponentInParent<UITexture>().color = new Color32(255, 100, 100, 255);
					characterController.transform.FindChild("CharaUnit/DefeatedIcon").gameObject.SetActive(true);
				}
				else
				{
					characterController.transform.FindChild("CharaUnit/CharacterTexture").GetComponentInParent<UITexture>().color = new Color32(255, 255, 255, 255);
					characterController.transform.FindChild("CharaUnit/DefeatedIcon").gameObject.SetActive(false);
				}
			}
			else
			{
				this.friendTotalPower.text = SelectedHelper.Life.ToString();
			}

			OriginalCharacterStatusController originalController = this.friendCharacterController.GetComponent<OriginalCharacterStatusController>();

			if(originalController != null)
			{
				originalController.Initialize(SelectedHelper);
			}

			this.friendNameLabel.text = SelectedHelper.OwnerName;
			if (this.friendCharacterNameLabel != null)
			{
				this.friendCharacterNameLabel.text = SelectedHelper.Name;
			}
		}

		/// <summary>
		/// For no session or a battle status of NONE, the helper list is fetched; otherwise
		/// UsedHelper and SelectedHelper are rebuilt from the session's HelperInfoMap. The callback
		/// runs after either path.
		/// </summary>
		private IEnumerator SelectedHelperInitializer(Action callback = null)
		{
			var mode = new UserNPCWarFieldSessionModelBuilder().Build();
			var sessionData = mode.SessionData;
			if(!mode.HasSession || mode.BattleStatus == UserNPCWarFieldSessionDataEntry.BattleStatusType.NONE)
			{
				yield return this.StartCoroutine(RetrieveHelpers());
			}
			else
			{
				this.UsedHelper = new SingleHelperDataBuilder().BuildByDict(sessionData.HelperInfoMap);
				this.SelectedHelper = new FriendCharacterModelBuilder().BuildBySingleHelperData(this.UsedHelper);
			}

			if(callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Starts retrieval, shows a loading dialog over friendFrame and polls each frame until
		/// finished. It then closes the dialog, waits one frame, takes the first helper, and throws
		/// if the list is empty or its first entry is null.
		/// </summary>
		private IEnumerator RetrieveHelpers()
		{
			this.HelperListViewCondition.HelperListRetriever.StartRetrieveHelperList();
			var dialog = LoadingIndicator.OpenCenterCommunicatingDialog(base.transform, false, this.friendFrame);
			while (!this.HelperListViewCondition.HelperListRetriever.HasFinishedRetrieving)
			{
				yield return null;
			}

			dialog.Close();
			yield return null;

			if (this.HelperListViewCondition.HelperListRetriever.HelperModels.Count == 0)
			{
				throw new Exception("Found no helpers in the HelperList.");
			}

			this.SelectedHelper = this.HelperListViewCondition.HelperListRetriever.HelperModels[0];
			if (this.SelectedHelper == null)
			{
				throw new Exception("friend character model is null");
			}
		}

		/// <summary>
		/// Forwards unchanged to UpdatePlayerCharacterThumbnailInternal, as
		/// UpdatePlayerCharacterThumbnail does.
		/// </summary>
		private void UpdatePlayerLeaderCharacterThumbnail(ListUserCharacterController characterController, IOrganizedUserCharacter userCharacterModel, ICharacter character = null)
		{
			UpdatePlayerCharacterThumbnailInternal(characterController, userCharacterModel, character);
		}

		private void UpdatePlayerCharacterThumbnail(ListUserCharacterController characterController, IOrganizedUserCharacter userCharacterModel, ICharacter character = null)
		{
			UpdatePlayerCharacterThumbnailInternal(characterController, userCharacterModel, character);
		}

		/// <summary>
		/// Old long-tap handlers are cleared first, so a reused thumbnail cannot open a character
		/// it no longer shows; a new handler is added only for a filled slot. The initializer runs
		/// even for a null model.
		/// </summary>
		private void UpdatePlayerCharacterThumbnailInternal(ListUserCharacterController characterController, IOrganizedUserCharacter userCharacterModel, ICharacter character = null)
		{
			characterController.ClearLongTap();
			if (userCharacterModel != null)
			{
				characterController.LongTapped += delegate(ListUserCharacterController tappedObj)
				{
					var audio = TeldaRel.Singleton<DeALAudio>.Instance;
					audio.Play("CommonUISE", "Okay", (Action<PlayCompletedAudioNotice>)null);

					var ximomi = userCharacterModel;
					var detailObject = NGUITools.AddChild(
						this.transform.root.FindChild("UI Root").gameObject,
						this.characterDetailPrefab);
					detailObject.GetComponent<UIPanel>().depth = 2000;
					var detailDialog = detailObject.GetComponent<CharacterDetailController>();
					// The organized character is cast to IUserCharacter for the detail dialog.
					detailDialog.Initialize((IUserCharacter)ximomi, 0);
					detailDialog.Closing += this.CharacterDetailDialogCloseEvent;
					this.CharacterDetailDialogOpenEvent();
				};
			}

			this.StartCoroutine(
				characterController.GetInitializer(
					TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache,
					userCharacterModel != null ? userCharacterModel : null,
					this.timeLine));
			var detailController = characterController.GetComponent<ListDetailedUserCharacterController>();
			if(detailController != null)
			{
				detailController.DetailLabelTarget = UserCharacterModel.Properties.Life;
				this.StartCoroutine(detailController.GetInitializer(timeLine, this.switchTimingLabel.GetTimingInfo));
				detailController.SyncDetailLabelTiming();
			}

			// With a live unit character, its life is shown and a life of 0 marks it defeated;
			// without one, the Power and Life labels are blanked where they exist.
			if (character != null)
			{
				var life = GetCharacterCurrentLife(character);
				
				var characterControllerTransform = characterController.transform;
				characterControllerTransform.FindChild("PowerLabel").GetComponent<UILabel>().text = life.ToString();

				// 撃破状態処理
				if (life == 0)
				{
					characterControllerTransform.FindChild("CharaUnit/CharacterTexture").GetComponentInParent<UITexture>().color = new Color32(255, 100, 100, 255);
					characterControllerTransform.FindChild("CharaUnit/DefeatedIcon").gameObject.SetActive(true);
				}
				else
				{
					characterControllerTransform.FindChild("CharaUnit/CharacterTexture").GetComponentInParent<UITexture>().color = new Color32(255, 255, 255, 255);
					characterControllerTransform.FindChild("CharaUnit/DefeatedIcon").gameObject.SetActive(false);
				}
			}
			else
			{
				var powerLabelTrans = characterController.transform.FindChild("PowerLabel");
				if (powerLabelTrans != null)
				{
					powerLabelTrans.GetComponent<UILabel>().text = string.Empty;
				}

				var lifeLabelTrans = characterController.transform.FindChild("LifeLabel");
				if (lifeLabelTrans != null)
				{
					lifeLabelTrans.GetComponent<UILabel>().text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Returns CurrentLife, except 0 for the character in the helper's slot. For example, with
		/// the helper in slot 3, a slot 3 character with 120 life returns 0, so that slot appears
		/// defeated while the helper is drawn separately.
		/// </summary>
		private uint GetCharacterCurrentLife(ICharacter character)
		{
			var life = character.CurrentLife;
			if(this.UsedHelper.SlotID.HasValue)
			{
				var slotID = this.UsedHelper.SlotID;
				if(slotID.Value == character.SlotID)
				{
					life = 0;
				}
			}

			return life;
		}

		/// <summary>
		/// Builds a UserCharacterDataEntry from the friend's ID, exp, limit break, luck and matured
		/// types, with IsNew false. It then wraps the entry in a UserCharacterModel, using the
		/// standard builders, so the thumbnail controller can render the helper like an owned
		/// character.
		/// </summary>
		private UserCharacterModel ConvertFriendCharacterModelToUserCharacterModel(FriendCharacterModel friendCharacter)
		{
			var dataEntry = new UserCharacterDataEntry();
			dataEntry.CharacterID = friendCharacter.CharacterID;
			dataEntry.CharacterExp = friendCharacter.CharacterExp;
			dataEntry.LimitBreakLevel = friendCharacter.CharacterLimitBreakLevel;
			dataEntry.Luck = friendCharacter.Luck;
			dataEntry.IsNew = false;
			
			foreach (var id in friendCharacter.MaturedCharacterTypeIDs)
			{
				dataEntry.AddMaturedCharacterType(id);
			}

			var inheritedTraitSlotStrategyBuilder = new InheritedTraitSlotStrategyBuilder();
			var inheritedTraitSlotStrategy = inheritedTraitSlotStrategyBuilder.Build();

			var characterTypeBuilder = new CharacterTypeBuilder();

			return new UserCharacterModel(dataEntry,
										  friendCharacter.CharacterModel,
										  inheritedTraitSlotStrategy,
										  TraitModelBuilder.BuildByTraitIDs,
										  characterTypeBuilder.BuildByID,
										  characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs,
										  LeveledResistanceBuilder.BuildByResistanceAndLeveledCharacter);
		}

		/// <summary>
		/// Needs WarField to be set. With an attacking unit, UpdateView is appended to the callback
		/// so the panel redraws after recovery; without one, the callback runs at once.
		/// </summary>
		public void RecoveryUnitLife(Action callback)
		{
			if(this.WarField.AttackingUnit != null)
			{
				callback += this.UpdateView;
				
				var nwfSession = new UserNPCWarFieldSessionModelBuilder().Build();
				var sessionData = nwfSession.SessionData;
				if(nwfSession.HasSession && this.UsedHelper != null)
				{
					// The helper's stored current life is reset to its MaxLife before the helper
					// data is rebuilt.
					sessionData.SetHelperInfo("CurrentLife", this.UsedHelper.MaxLife);
					if(sessionData.HelperInfoMap.ContainsKey("SlotID"))
					{
						// The slot entry is removed before rebuilding, so the rebuilt helper data
						// does not read that slot back from the map.
						sessionData.HelperInfoMap.Remove("SlotID");
					}
					this.UsedHelper = new Landetix.Model.Event.SingleHelperDataBuilder().BuildByDict(sessionData.HelperInfoMap);
					this.SelectedHelper = new FriendCharacterModelBuilder().BuildBySingleHelperData(this.UsedHelper);
				}

				// The user-side player recovers the attacking unit's empty life and then invokes
				// the combined callback.
				this.WarField.GetPlayerBySide(WarFieldSide.User).RecoverEmptyLifeWithoutSklGauge(this.WarField.AttackingUnit, callback);
			}
			else
			{
				callback();
			}
		}
	}
}
