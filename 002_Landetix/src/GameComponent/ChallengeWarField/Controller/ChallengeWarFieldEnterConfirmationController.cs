/*
 * Drives the confirmation panel shown before entering a challenge war field. Initialize stores the
 * models, sets up the deck view under the theme's cost limits, lays out the help item buttons
 * across the grid, and starts the material counter at the player's current material. Each help
 * item tap toggles that item, changes the remaining material and the selected set, refreshes every
 * item button and re-evaluates the enter button. Entering runs the gate keeper check; on success
 * the remaining material is written to the user model, war field chain settings are built from the
 * theme and the selected help items, and the scene switches. Back and show/hide use wait counters
 * over animation callbacks so that later steps run only after the transitions finish.
 */
using TeldaRel.Localize;
using TeldaRel.Scene;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Dao.MasterData;
using Landetix.Model.Deck;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.DeckOrganize;
using Landetix.Model.SceneParameter;
using Landetix.Model.Animation;

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
	/// <summary>
	/// Acts as the back-key target through Back, which takes the same path as tapping the back
	/// button.
	/// </summary>
	public class ChallengeWarFieldEnterConfirmationController : GameBehaviour, IBackKeyAcceptable
	{
		[SerializeField]
		private ChallengeWarFieldDeckController deckController;

		[SerializeField]
		private GameObject helpItemPrefab;

		[SerializeField]
		private GameObject helpItemGrid;

		[SerializeField]
		private GameObject enterButtonGO;

		[SerializeField]
		private ChallengeWarFieldGateKeeperFacade gateKeeperFacade;

		[SerializeField]
		private UILabel beforetotalResourceLabel;

		[SerializeField]
		private UILabel afterTotalResourceLabel;

		[SerializeField]
		private UILabel resourceArrow;

		[SerializeField]
		private UILabel helpItemDescriptionLabel;

		[SerializeField]
		private AnimatedAlpha animatedAlpha;

		[SerializeField]
		private ChallengeWarFieldEnterConfirmTransition transition;

		private UserChallengeWarFieldModel userChallengeWarFieldModel;

		private UserDeckModel userDeckModel;

		private UserModel userModel;

		private ChallengeWarFieldEnterConditionMasterEntry enterConditionMaster;

		private ChallengeWarFieldMasterEntry challengeWarFieldMaster;

		/// <summary>
		/// Material left after the costs of the selected help items; it can go below zero, which
		/// turns the after label red and keeps the enter button disabled.
		/// </summary>
		private int totalResourceNum;

		/// <summary>
		/// Help items currently selected; InitWarField reads this set to build the chain settings,
		/// so it must match the items' selected flags.
		/// </summary>
		private HashSet<ChallengeWarFieldHelpItemMasterEntry> helpItemSet;

		private ChallengeWarFieldThemeModel themeModel;

		private AutoDeckModel autoDeckModel;

		/// <summary>
		/// Guards ShowContent and HideContent so that a repeated call only runs its callback; Awake
		/// sets it to true, so the first ShowContent plays the transition.
		/// </summary>
		private bool isContentHidden;

		/// <summary>
		/// While true, the enter button stays disabled whatever the remaining material is.
		/// </summary>
		private bool isCounting;

		private IList<GameObject> helpItemList;

		/// <summary>
		/// Starts as an empty delegate so the back routine can invoke it without a null check.
		/// </summary>
		public Action BackButtonTap = delegate
		{
		};

		public void Awake()
		{
			// Starts fully transparent to match the hidden flag; ShowContentRoutine raises the
			// alpha before the transition plays.
			this.animatedAlpha.alpha = 0f;
			this.isContentHidden = true;
		}

		public void Initialize(UserChallengeWarFieldModel userChallengeWarFieldModel, UserDeckModel userDeckModel, ChallengeWarFieldMasterEntry challengeWarFieldMaster, ChallengeWarFieldThemeModel themeModel, AutoDeckModel autoDeckModel, List<ChallengeWarFieldHelpItemMasterEntry> challengeWarFieldHelpItemMasters, IResourceCache resourceCache, TimeLine timeLine, bool isCounting)
		{
			this.userChallengeWarFieldModel = userChallengeWarFieldModel;
			this.userDeckModel = userDeckModel;
			this.enterConditionMaster = themeModel.EnterConditionMaster;
			this.themeModel = themeModel;
			this.autoDeckModel = autoDeckModel;
			this.challengeWarFieldMaster = challengeWarFieldMaster;
			this.userModel = ModelFacade.Get<UserModel>();
			// A cost limit set by the theme takes precedence; without one the player's own
			// DeckCostMax applies.
			uint deckCost = (uint)(themeModel.GetDeckCostLimit().HasValue ? (int)themeModel.GetDeckCostLimit().Value : this.userModel.DeckCostMax);
			this.deckController.Initialize(resourceCache, this.userDeckModel, deckCost, timeLine, themeModel.GetDeckRarityCostLimit());
			int index = 0;
			int textureX = 100;
			int widgetX = this.helpItemGrid.GetComponent<UIWidget>().width;
			// Even gap between items and edges, in integer math: a 600-wide grid with 3 items of
			// width 100 gives (600 - 300) / 4 = 75.
			int gridDist = (widgetX - textureX * challengeWarFieldHelpItemMasters.Count) / (challengeWarFieldHelpItemMasters.Count + 1);
			this.helpItemList = new List<GameObject>();
			// Sorts the caller's list in place by Resource ascending, so the cheapest item is
			// placed leftmost.
			challengeWarFieldHelpItemMasters.Sort((ChallengeWarFieldHelpItemMasterEntry a, ChallengeWarFieldHelpItemMasterEntry b) => a.Resource.CompareTo(b.Resource));
			challengeWarFieldHelpItemMasters.ForEach(delegate(ChallengeWarFieldHelpItemMasterEntry challengeWarFieldHelpItemMaster)
			{
				GameObject helpItemOriginalGO = this.helpItemPrefab;
				GameObject helpItemGO = NGUITools.AddChild(this.helpItemGrid, helpItemOriginalGO);
				// Centre x relative to the grid centre; with width 600 and gap 75, the positions
				// are -175, 0 and 175 for indexes 0, 1 and 2.
				int helpItemPosX = gridDist + textureX / 2 - widgetX / 2 + (textureX + gridDist) * index;
				helpItemGO.transform.localPosition = new Vector3(helpItemPosX, -30f, 0f);
				ChallengeWarFieldHelpItemController challengeWarFieldHelpItemController = helpItemGO.GetComponent<ChallengeWarFieldHelpItemController>();
				// The first view is based on the full material, so items the player cannot afford
				// start disabled.
				challengeWarFieldHelpItemController.Initialize(challengeWarFieldHelpItemMaster, (uint)this.userModel.Material);
				challengeWarFieldHelpItemController.Tapped += this.OnHelpItemTapped;
				this.helpItemList.Add(helpItemGO);
				index++;
			});
			this.beforetotalResourceLabel.text = this.userModel.Material.ToString();
			this.totalResourceNum = this.userModel.Material;
			// Called with the unchanged material, so the arrow and the after label start hidden.
			this.UpdateTotalResource(this.userModel.Material);
			this.helpItemDescriptionLabel.text = Text.Get("challenge_war_field.help_item.base_description", new object[0]);
			this.helpItemSet = new HashSet<ChallengeWarFieldHelpItemMasterEntry>();
			this.isCounting = isCounting;
			this.SetEnterButton(!isCounting);
			// Boost parameters come from the deck controller after its Initialize call above.
			this.autoDeckModel.UpdateBoostParams<IUserCharacter>(this.deckController.GetCharacterBoostModel());
			UpdateDeckView();
		}

		public void UpdateDeckView()
		{
			this.deckController.UpdateDeckCharacter();
		}

		public void SetEnterButton(bool isEnabled)
		{
			// Acts only when the state actually changes, checked through UIButton.enabled, so the
			// grayscale is never applied twice or reverted without having been applied.
			IGrayScaleComponent grayScale = (this.enterButtonGO.GetComponent(typeof(IGrayScaleComponent)) as IGrayScaleComponent);
			if (!isEnabled && this.enterButtonGO.GetComponent<UIButton>().enabled)
			{
				if (grayScale != null)
				{
					grayScale.Apply(1.5f, 0f);
				}
				this.enterButtonGO.GetComponent<UIPlayAnimation>().enabled = false;
				this.enterButtonGO.GetComponent<UIButton>().enabled = false;
			}
			else if (isEnabled && !this.enterButtonGO.GetComponent<UIButton>().enabled)
			{
				if (grayScale != null)
				{
					grayScale.Revert();
				}
				this.enterButtonGO.GetComponent<UIPlayAnimation>().enabled = true;
				this.enterButtonGO.GetComponent<UIButton>().enabled = true;
			}
		}

		public void OnHelpItemTapped(ChallengeWarFieldHelpItemController challengeWarFieldHelpItemController)
		{
			ChallengeWarFieldHelpItemMasterEntry challengeWarFieldHelpItemMaster = challengeWarFieldHelpItemController.ChallengeWarFieldHelpItemMaster;
			// IsSelected still holds the state from before this tap; it is flipped only at
			// UpdateSelectedStatus below. A selected item is therefore being deselected and its
			// cost refunded: with 500 material and an item costing 200, selecting it gives 300 and
			// deselecting it gives 500 again.
			if (challengeWarFieldHelpItemController.IsSelected)
			{
				this.UpdateTotalResource(this.totalResourceNum + (int)challengeWarFieldHelpItemController.ChallengeWarFieldHelpItemMaster.Resource);
				this.helpItemDescriptionLabel.text = Text.Get("challenge_war_field.help_item.base_description", new object[0]);
				if (this.helpItemSet.Contains(challengeWarFieldHelpItemMaster))
				{
					this.helpItemSet.Remove(challengeWarFieldHelpItemMaster);
				}
			}
			else
			{
				this.UpdateTotalResource(this.totalResourceNum - (int)challengeWarFieldHelpItemController.ChallengeWarFieldHelpItemMaster.Resource);
				uint helpItemType = challengeWarFieldHelpItemController.ChallengeWarFieldHelpItemMaster.Type;
				uint effectValue = challengeWarFieldHelpItemController.ChallengeWarFieldHelpItemMaster.EffectValue;
				// The localization key is built from the item's type number, and the effect value
				// is passed as the format argument.
				this.helpItemDescriptionLabel.text = Text.Get("challenge_war_field.help_item.type" + helpItemType + "_item_description", new object[]
				{
					effectValue
				});
				if (!this.helpItemSet.Contains(challengeWarFieldHelpItemMaster))
				{
					this.helpItemSet.Add(challengeWarFieldHelpItemMaster);
				}
			}
			challengeWarFieldHelpItemController.UpdateSelectedStatus();
			// Every item is refreshed against the new remaining total, so items that are now
			// unaffordable are disabled and items that are affordable again are re-enabled.
			using (IEnumerator<GameObject> enumerator = this.helpItemList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject helpItemGO = enumerator.Current;
					ChallengeWarFieldHelpItemController helpItemController = helpItemGO.GetComponent<ChallengeWarFieldHelpItemController>();
					helpItemController.UpdateView((uint)this.totalResourceNum);
				}
			}
			// Entry is allowed only while counting is not in progress and the selection does not
			// cost more material than the player has.
			this.SetEnterButton(!this.isCounting && this.totalResourceNum >= 0);
		}

		/// <summary>
		/// The count-up label first snaps to the old total and then animates to the new one, so
		/// totalResourceNum must be read before it is overwritten. The arrow and the after label
		/// are hidden whenever the value equals the player's material.
		/// </summary>
		private void UpdateTotalResource(int resourceNum)
		{
			if (resourceNum < 0)
			{
				this.afterTotalResourceLabel.color = Color.red;
			}
			else
			{
				this.afterTotalResourceLabel.color = Color.white;
			}
			CountupUILabel countupLabel = this.afterTotalResourceLabel.GetComponent<CountupUILabel>();
			countupLabel.SetValueWithoutAnimation((double)this.totalResourceNum);
			countupLabel.SetValue((double)resourceNum, true);
			this.totalResourceNum = resourceNum;
			this.afterTotalResourceLabel.text = this.totalResourceNum.ToString();
			this.resourceArrow.alpha = ((this.userModel.Material == resourceNum) ? 0 : 1);
			this.afterTotalResourceLabel.alpha = ((this.userModel.Material == resourceNum) ? 0 : 1);
		}

		public void OnBackButtonTapped()
		{
			base.StartCoroutine(this.OnBackButtonTappedRoutine());
		}

		public void OnEnterButtonTapped()
		{
			base.StartCoroutine(this.OnEnterButtonTappedRoutine());
		}

		public void OnDeckOrganizeButtonTapped()
		{
			// Leaves for the deck organize scene with the restrictions of this theme; the callback
			// returns to the ChallengeWarField scene with a parameter of true.
			HudManager.HideFooter(null, false);
			HudManager.HideHeader(null, false);
			ChallengeWarFieldSceneParameter callbackSceneParamater = new ChallengeWarFieldSceneParameter(new bool?(true));
			Action callback = delegate
			{
				SceneSwitcher.SwitchScene(Scenes.ChallengeWarField, callbackSceneParamater, string.Empty);
			};
			SimpleDeckOrganizeRestriction restriction = this.GetSimpleDeckOrganizeRestriction();
			DeckOrganizeSceneParameter deckOrganizeSceneParamater = new DeckOrganizeSceneParameter(DeckOrganizeSceneParameter.InnerSceneType.Select, new byte?(DeckConst.ChallengeWarFieldDeckId), default(byte?), default(byte?), default(Vector3?), null, true, callback, restriction);
			SceneSwitcher.SwitchScene(Scenes.DeckOrganize, deckOrganizeSceneParamater, string.Empty);
		}

		private SimpleDeckOrganizeRestriction GetSimpleDeckOrganizeRestriction()
		{
			// Characters can be chosen only if they clear the theme's enter condition.
			Predicate<IUserCharacter> enterableCharacterPredicate = (IUserCharacter character) => this.themeModel.IsClearedEnterCondition(character);
			UnitRestrictions unitRestrictions = new UnitRestrictions();
			// Every unit id from 1 to 2 other than ChallengeWarFieldUnitId is blocked in the
			// challenge deck and gets a localized message.
			for (byte unitId = 1; unitId <= 2; unitId++)
			{
				if (unitId != DeckConst.ChallengeWarFieldUnitId)
				{
					unitRestrictions.AddRestriction(DeckConst.ChallengeWarFieldDeckId, unitId, Text.Get("challenge_war_field.deck.unit.disabled", new object[0]));
				}
			}
			ExtraFeautureParam extraFeautureParam = null;
			// Extra-feature limits are passed only when the theme has that enter condition type;
			// otherwise the argument stays null.
			if (this.themeModel.HasEnterConditionType(EnterConditionType.ExtraFeatureToLimit))
			{
				extraFeautureParam = new ExtraFeautureParam(this.themeModel.EnterConditionMaster.MatchTypeID, this.themeModel.EnterConditionMaster.ExtraFeatureList);
			}
			return new SimpleDeckOrganizeRestriction(enterableCharacterPredicate, this.themeModel.GetDeckCostLimit(), unitRestrictions, this.themeModel.GetDeckRarityCostLimit(), default(bool?), extraFeautureParam);
		}

		public void OnAutoOrganizeButtonTapped()
		{
			base.StartCoroutine(this.autoDeckModel.autoOrganize());
			// StartCoroutine returns at the coroutine's first yield, so this refresh shows the
			// deck as it is at that point.
			UpdateDeckView();
		}

		private IEnumerator OnBackButtonTappedRoutine()
		{
			this.BackButtonTap();
			// Counts the animations still running; each completion callback decrements it, and the
			// loop yields frames until both the footer and the content are hidden. The footer is
			// counted only if it is active.
			int waitCount = 0;
			if (HudManager.Footer.gameObject.activeInHierarchy)
			{
				waitCount++;
				HudManager.HideFooter(delegate
				{
					waitCount--;
				}, false);
			}
			waitCount++;
			this.HideContent(delegate
			{
				waitCount--;
			});
			while (waitCount > 0)
			{
				yield return null;
			}
			HudManager.ShowFooter(HudMode.ChallengeWarFieldTop, false);
			HistoryManager.PopBackableElem();
			HudManager.Footer.ResetSceneParameter(Scenes.ChallengeWarField);
			yield break;
		}

		private IEnumerator OnEnterButtonTappedRoutine()
		{
			// The gate keeper model is rebuilt from the current state on every enter tap, before
			// the check.
			yield return StartCoroutine(this.InitializeGateKeeperFacade());
			// The int argument is not used; the material committed is this controller's
			// totalResourceNum.
			Action<int> onSuccessAction = delegate(int damyTotalResourceNum)
			{
				ModelFacade.Get<UserModel>().Material = this.totalResourceNum;
				WarFieldChainInitializer warFieldChainInitializer = this.InitWarField();
				ChallengeWarFieldSceneParameter arg = new ChallengeWarFieldSceneParameter(new bool?(false));
				Action action = delegate
				{
					SceneSwitcher.SwitchScene(Scenes.ChallengeWarField, arg, string.Empty);
				};
				warFieldChainInitializer.CreateWarFieldChain(action);
			};
			// The button is disabled directly during the check rather than through SetEnterButton,
			// so no grayscale is applied; the failure callback turns it back on.
			this.enterButtonGO.GetComponent<UIButton>().enabled = false;
			this.enterButtonGO.GetComponent<UIPlayAnimation>().enabled = false;
			this.gateKeeperFacade.CheckIfEnterable(onSuccessAction, delegate
			{
				this.enterButtonGO.GetComponent<UIButton>().enabled = true;
				this.enterButtonGO.GetComponent<UIPlayAnimation>().enabled = true;
			});
			yield break;
		}

		private IEnumerator InitializeGateKeeperFacade()
		{
			ChallengeWarFieldGateKeeperModel gateKeeper = new ChallengeWarFieldGateKeeperModel(ModelFacade.Get<UserModel>(), this.userChallengeWarFieldModel, this.userDeckModel, this.enterConditionMaster, this.challengeWarFieldMaster, this.themeModel);
			this.gateKeeperFacade.Initialize(gateKeeper, this.gateKeeperFacade.gameObject, new Action(this.OnDeckOrganizeButtonTapped));
			yield break;
		}

		private WarFieldChainInitializer InitWarField()
		{
			// Adds a new initializer component to this game object on every call.
			WarFieldChainInitializer warFieldChainInitializer = base.gameObject.AddComponent<WarFieldChainInitializer>();
			ChallengeWarFieldMasterEntry challengeWarFieldMaster = this.challengeWarFieldMaster;
			UserWarFieldChainSettingDataEntry userWarFieldChainSettingDataEntry = new UserWarFieldChainSettingDataEntry();
			userWarFieldChainSettingDataEntry.DeckID = DeckConst.ChallengeWarFieldDeckId;
			userWarFieldChainSettingDataEntry.ClanIDs = this.themeModel.GetTrendClanIDList();
			userWarFieldChainSettingDataEntry.AttributeIDs = this.themeModel.GetTrendAttributeIDList();
			userWarFieldChainSettingDataEntry.AbnormalStateIDs = this.themeModel.GetTrendAbnormalStateIDList();
			// Stays zero unless a DropBoost item is selected; that item sets the value rather than
			// adding to it.
			userWarFieldChainSettingDataEntry.BonusLootCount = 0;
			WarFieldChainConfigMasterEntry entry = DaoExtension.GetEntry<WarFieldChainConfigMasterEntry>(TeldaRel.Transaction.Dao.GetInstance<WarFieldChainConfigMaster>(), challengeWarFieldMaster.ChainConfigID);
			userWarFieldChainSettingDataEntry.InitialMaxRound = entry.InitialMaxRound;
			userWarFieldChainSettingDataEntry.LifeRecoverRate = entry.LifeRecoverRate;
			userWarFieldChainSettingDataEntry.ExtendRoundCount = entry.ExtendRoundCount;
			userWarFieldChainSettingDataEntry.ChainConfigID = entry.ID;
			uint? specialEffectID = this.themeModel.GetSpecialEffectID();
			userWarFieldChainSettingDataEntry.SpecialEffectIDs = ((!specialEffectID.HasValue) ? new List<uint>() : new List<uint>
			{
				specialEffectID.Value
			});
			List<UserWarFieldParameterBoostSettingData> parameterBoostSettingDatas = this.themeModel.CreateParameterBoostSettings().Cast<UserWarFieldParameterBoostSettingData>().ToList<UserWarFieldParameterBoostSettingData>();
			List<uint> helpItemIDs = new List<uint>();
			foreach (ChallengeWarFieldHelpItemMasterEntry helpItemMaster in this.helpItemSet)
			{
				// TurnBoost adds its effect to the configured round count. LifeBoost appends a
				// side-1 boost with a life multiplier of 1 + value/100, so an effect value of 20
				// gives 1.2.
				if (helpItemMaster.Type == (uint)HelpItemType.TurnBoost)
				{
					userWarFieldChainSettingDataEntry.InitialMaxRound += helpItemMaster.EffectValue;
				}
				else if (helpItemMaster.Type == (uint)HelpItemType.DropBoost)
				{
					userWarFieldChainSettingDataEntry.BonusLootCount = (int)helpItemMaster.EffectValue;
				}
				else if (helpItemMaster.Type == (uint)HelpItemType.LifeBoost)
				{
					UserWarFieldParameterBoostSettingData userWarFieldParameterBoostSettingData = new UserWarFieldParameterBoostSettingData();
					userWarFieldParameterBoostSettingData.Side = new uint?(1u);
					userWarFieldParameterBoostSettingData.Life = new float?(1f + (float)helpItemMaster.EffectValue * 0.01f);
					parameterBoostSettingDatas.Add(userWarFieldParameterBoostSettingData);
				}
				// Every selected item's ID is recorded, whatever its type; the sort gives a fixed
				// order because HashSet enumeration order is unspecified.
				helpItemIDs.Add(helpItemMaster.ID);
			}
			helpItemIDs.Sort((uint a, uint b) => a.CompareTo(b));
			userWarFieldChainSettingDataEntry.ParameterBoostSettings = parameterBoostSettingDatas;
			userWarFieldChainSettingDataEntry.HelpItemIDs = helpItemIDs;
			userWarFieldChainSettingDataEntry.ResultScene = Scenes.ChallengeWarField.ToString();
			userWarFieldChainSettingDataEntry.ExpiresAt = challengeWarFieldMaster.CountedAt * 1000L;
			warFieldChainInitializer.Execute(challengeWarFieldMaster.ID, userWarFieldChainSettingDataEntry);
			return warFieldChainInitializer;
		}

		public void ShowContent(Action callback = null)
		{
			base.StartCoroutine(this.ShowContentRoutine(callback));
		}

		/// <summary>
		/// When the content is already shown, the callback runs at once. Otherwise the alpha is
		/// raised before the transition plays, so the content is visible during it.
		/// </summary>
		private IEnumerator ShowContentRoutine(Action callback)
		{
			if (!this.isContentHidden)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			this.isContentHidden = false;
			this.animatedAlpha.alpha = 1f;
			int waitCount = 0;
			waitCount++;
			this.transition.ShowContent(delegate
			{
				waitCount--;
			});
			while (waitCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		private void HideContent(Action callback)
		{
			base.StartCoroutine(this.HideContentRoutine(callback));
		}

		/// <summary>
		/// Mirrors ShowContentRoutine, but the alpha drops to zero only after the hide transition
		/// has finished.
		/// </summary>
		private IEnumerator HideContentRoutine(Action callback)
		{
			if (this.isContentHidden)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			this.isContentHidden = true;
			int waitCount = 0;
			waitCount++;
			this.transition.HideContent(delegate
			{
				waitCount--;
			});
			while (waitCount > 0)
			{
				yield return null;
			}
			this.animatedAlpha.alpha = 0f;
			if (callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Back-key entry point that takes the same path as tapping the back button.
		/// </summary>
		public void Back()
		{
			this.OnBackButtonTapped();
		}
	}
}
