/*
 * Runs the character enhancement screen. It lists the player's other characters as material
 * candidates, lets the player pick materials, shows the money before and after, and previews the
 * base character's enhanced status. It runs the enhancement through an EnhancementFacade.
 * GetInitializer must run before SetSceneParams, because SetSceneParams calls the facade that
 * GetInitializer stores. EnteringScene then rebuilds the candidate list for the current base
 * character. Picks and removals come back as events from the materials controller; each one
 * updates the facade, the listed items, the money display, the buttons and the auto-selection
 * candidates. The opener and closer play transition takes and use flags to coordinate with the
 * base-select scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using MateAnimatorExt;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterEnhancement.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Enhancement;
using Landetix.Model.Animation;
using Landetix.Model.Deck;

namespace Landetix.GameComponent.CharacterEnhancement.InnerScene
{
	public class CharacterEnhanceScene : CharacterReinforce.InnerScene.InnerSceneBase, IBackKeyAcceptable
	{		
		/// <summary>
		/// Every event starts with an empty delegate, so it can be raised without a null check even
		/// when nothing has subscribed.
		/// </summary>
		public event Action BackButtonTapped = delegate {};
		public event Action<EnhancementResult> CharacterEnhanced = delegate {};
		public event Action ShowingDialog = delegate {};
		public event Action HidingDialog = delegate {};
		public event Action<IUserCharacter, bool> ShowingCharacterDetail = delegate {};
		public event Action<IUserCharacter> ShowingCharacterTypeConfirmDialog = delegate {};
		public event Action<UserCharacterModel> ShowingCharacterTypeChangeDialog = delegate {};	
#pragma warning disable 414, 649
		/// <summary>
		/// Delay added per attached grid item when the list animates in. With the default 0.02, the
		/// first three attached items start at 0, 0.02 and 0.04 seconds.
		/// </summary>
		[SerializeField]
		private float charactersBeingDisplayedAnimationDelay = 0.02f;
		[SerializeField]
		private AnimatorData transitionAnimation;
		[SerializeField]
		private UIScrollableGrid charactersGrid;
		[SerializeField]
		private UIPanel charactersGridPanel;
		[SerializeField]
		private UIScrollView charactersScrollView;
		[SerializeField]
		private CharacterStatusController characterStatusController;
		[SerializeField]
		private EnhancementMaterialsController materialsCharacterController;
		[SerializeField]
		private UILabel beforeMoneyLabel;
		[SerializeField]
		private UILabel afterMoneyLabel;
		[SerializeField]
		private UIPanel dialogPanel;
		[SerializeField]
		private GameObject removeCharaPrefab;
		[SerializeField]
		private GameObject importantCharacterConfirmationDialogPrefab;
		[SerializeField]
		private GameObject lineageConfirmationDialogPrefab;
		[SerializeField]
		private UIButton enhanceButton;
		[SerializeField]
		private GameObject sortTypeDialogPrefab;
		[SerializeField]
		private ListDetailedUserCharacterController switchTimingCharacterController;		
		[SerializeField]
		private UISwitchingLabel switchTimingLabel;
		[SerializeField]
		private UISwitchingSprite switchTimingSprite;
		[SerializeField]
		private AnimatorData moneyAnimatorData;
		[SerializeField]
		private UIButton autoMaterialSelectionButton;
		[SerializeField]
		private CharacterReinforce.Controller.RequiredMoneyController requiredMoneyController;
		[SerializeField]
		private UILabel characterNumLabel;	
#pragma warning restore 414, 649	

		/// <summary>
		/// Sort order applied each time the scene is entered, before the player picks one in the
		/// sort dialog.
		/// </summary>
		private const Order DEFAULT_ORDER = Order.Asc;
		/// <summary>
		/// ShowingImportantAlert is set while a material warning dialog is open.
		/// CharacterLongTapped ignores long taps until a dialog button resets the state to Default.
		/// </summary>
		private enum InnerState
		{
			Default,
			ShowingImportantAlert,
		}

		/// <summary>
		/// Each member's ToString() is passed as a take name to PlayAtTime, so renaming a member
		/// changes which animation take is looked up.
		/// </summary>
		private enum TransitionAnimationTake
		{
			Opening,
			OpeningForEnhancementEffect,
			ClosingForEnhancementBaseSelect,
			ClosingForEnhancementEffect,
		}

		private enum MoneyAnimationTake
		{
			Missing,
			HasRequiredMoney,
		}
		
		/// <summary>
		/// Character being enhanced. GetLuckIfUsed, IsLuckMax and the candidate filters all read
		/// it, so it must be set through SetSceneParams before EnteringScene runs.
		/// </summary>
		private IUserCharacter baseCharacter;
		private IResourceCache resourceCache;
		private IList<UserCharacterModel> userCharacters;
		private TimeLine timeLine;
		/// <summary>
		/// Listed candidates keyed by user character InstanceID. It holds the same objects as
		/// listedUserCharacters, which keeps the grid's display order.
		/// </summary>
		private IDictionary<uint, ListedMaterialCandidateUserCharacter> listedUserCharacterMap;
		private DecksModel decks;
		private EnhancementFacade enhancementFacade;
		private List<IScrollableGridContent> listedUserCharacters;
		private ReinforcedCharacterStatusViewModel characterStatusViewModel;
		private ListedRemoveCharacter removeChara;
		private SortType currentSortType;
		private Order currentOrder;
		private CharacterComparer<ListedMaterialCandidateUserCharacter> characterComparer;
		private UserModel userModel;
		private IEnhancementAutoMaterialSelectionStrategy autoSelectionStrategy;
		private IList<UserCharacterModel> automaticallySelectedMaterials;
		/// <summary>
		/// Materials currently added to the facade, keyed by user character instance ID. The
		/// removal handler looks entries up here to hand the exact model back to the facade.
		/// </summary>
		private IDictionary<uint, EnhancementMaterialCharacterModel> enhancementMaterialCharacters;
		/// <summary>
		/// Set by the transition take-complete callback. GetCloser clears it before each take and
		/// waits for it to become true.
		/// </summary>
		private bool transitionAnimationFinished;
		/// <summary>
		/// False while the closing take toward the base-select scene plays, and true once it ends.
		/// Read through IsAbleToTransitToCharacterBaseSelectScene.
		/// </summary>
		bool isAbleToTransitToCharacterBaseSelectScene;
		private InnerState state;
		/// <summary>
		/// Supplied by the owner and polled every frame in GetOpener, so it must be assigned before
		/// the scene is opened from the base-select scene.
		/// </summary>
		public Func<bool> isAbleToTransitToCharacterEnhanceScene;
		
		/// <summary>
		/// A new status view model is built on every call. The base character is captured in the
		/// tap handler, so tapping the character type raises ShowingCharacterTypeConfirmDialog for
		/// this call's character.
		/// </summary>
		public void SetSceneParams(IUserCharacter baseCharacter, DecksModel decks)
		{
			this.baseCharacter = baseCharacter;
			this.decks = decks;
			enhancementFacade.SetBaseCharacter(baseCharacter.InstanceID);
			characterStatusViewModel = new ReinforcedCharacterStatusViewBuilder().BuildByUserCharacter(baseCharacter, BaseCharacterCharacterTypeViewType.Button);
			characterStatusViewModel.CharacterTypeTapped += characterTypeViewModel => { ShowingCharacterTypeConfirmDialog(baseCharacter); };
			characterStatusController.CharacterStatusViewModel = characterStatusViewModel;
		}

		/// <summary>
		/// Stores the shared services and allocates the maps that EnteringScene fills. The two
		/// sub-initializers are drained with MoveNext loops, so they complete before this method's
		/// single MoveNext returns. The method never yields a frame.
		/// </summary>
		public IEnumerator GetInitializer(
			IResourceCache resourceCache, 
			EnhancementFacade enhancementFacade, 
			IList<UserCharacterModel> userCharacters, 
			DecksModel decks, 
			TimeLine timeLine, 
			IEnhancementAutoMaterialSelectionStrategy autoSelectionStrategy)
		{
			this.resourceCache = resourceCache;
			this.userCharacters = userCharacters;
			this.decks = decks;
			this.timeLine = timeLine;
			this.autoSelectionStrategy = autoSelectionStrategy;
			this.enhancementFacade = enhancementFacade;
			enhancementMaterialCharacters = new Dictionary<uint, EnhancementMaterialCharacterModel>();
			userModel = ModelFacade.Get<UserModel>();
			transitionAnimation.takeCompleteCallback += OnTransitionAnimationFinished;
			
			listedUserCharacterMap = new Dictionary<uint, ListedMaterialCandidateUserCharacter>();
			listedUserCharacters = new List<IScrollableGridContent>();
			
			// Anchors on the panel and the grid widget are recomputed once and then removed, so
			// later layout passes do not re-anchor them.
			charactersGridPanel.ResetAnchors();
			charactersGridPanel.UpdateAnchors();
			charactersGridPanel.SetAnchor((Transform)null);
			charactersGrid.gameObject.GetComponent<UIWidget>().ResetAnchors();
			charactersGrid.gameObject.GetComponent<UIWidget>().UpdateAnchors();
			charactersGrid.gameObject.GetComponent<UIWidget>().SetAnchor((Transform)null);			
			charactersGrid.onDragFinished += OnDragFinished;

			// The materials controller receives the facade's luck lookup and IsLuckMax, so it can
			// judge luck against the current base character.
			IEnumerator materialsInitializer = materialsCharacterController.GetInitializer(resourceCache, this.timeLine, enhancementFacade.GetLuckAsMaterialCharacter, IsLuckMax);
			while (materialsInitializer.MoveNext()) {}
			materialsCharacterController.CharacterAdded += UserCharacterAddedForMaterial;
			materialsCharacterController.CharacterRemoved += UserCharacterRemovedFromMaterial;
			materialsCharacterController.CharacterIndexUpdated += UserCharacterMaterialIndexUpdated;

			IEnumerator statusInitializer = characterStatusController.GetInitializer(CharacterStatusViewType.Red, TraitDisplayState.InnateTrait, null);
			while (statusInitializer.MoveNext()) {}
			characterStatusController.ExpGaugeAnimated = true;
			characterStatusController.IsLongTapIconEnabled = true;
			characterStatusController.BaseCharacterLongTapped += BaseCharacterLongTapped;		
			yield break;
		}
		
		/// <summary>
		/// Returns true when the added luck would reach or pass the cap. For example, with LuckMax
		/// 10 and Luck 7, a luck of 3 gives 10 &lt;= 10, which is true.
		/// </summary>
		private bool IsLuckMax(uint luck)
		{
			return baseCharacter.LuckMax <= baseCharacter.Luck + luck;
		}

		/// <summary>
		/// Returns 0 once the base luck plus the luck of all selected materials already reaches
		/// LuckMax. A zero result becomes a null MaterialLuck, which hides the luck value on
		/// candidates that could no longer add any.
		/// </summary>
		private uint GetLuckIfUsed(UserCharacterModel userCharacter)
		{
			if (baseCharacter.LuckMax <= baseCharacter.Luck + enhancementFacade.MaterialLuckSum) { return 0; }
			return enhancementFacade.GetLuckAsMaterialCharacter(userCharacter);
		}
		
		public override IEnumerator GetOpener(CharacterReinforce.InnerScene.IInnerScene formerScene)
		{
			HudManager.ShowFooter(HudMode.CharacterEnhancement, false);
			// Coming from the base-select scene, the opening waits until the owner's delegate
			// allows it. It then replays the list's appear animation with staggered delays. Only
			// attached items advance the delay.
			if (formerScene is CharacterEnhanceBaseSelectScene)
			{
				while (!isAbleToTransitToCharacterEnhanceScene())
				{
					yield return null;
				}
				transitionAnimation.Stop();
				transitionAnimation.PlayAtTime(TransitionAnimationTake.Opening.ToString(), 0f);

				float delay = 0f;
				foreach (IScrollableGridContent content in listedUserCharacters)
				{
					ListedMaterialCandidateUserCharacter listedBaseCharacter = content as ListedMaterialCandidateUserCharacter;
					if (listedBaseCharacter != null && listedBaseCharacter.IsAttached)
					{
						listedBaseCharacter.beingDisplayedAnimationDelay = delay;
						listedBaseCharacter.OnBeingDisplayed();
						delay += charactersBeingDisplayedAnimationDelay;
					}
				}
			}
			else if (formerScene is CharacterEnhanceEffectScene)
			{
				transitionAnimation.Stop();
				transitionAnimation.PlayAtTime(TransitionAnimationTake.OpeningForEnhancementEffect.ToString(), 0f);
			}
		}


		/// <summary>
		/// The flag is reset before each take starts, so a completion from an earlier take cannot
		/// end the wait early.
		/// </summary>
		public override IEnumerator GetCloser(CharacterReinforce.InnerScene.IInnerScene nextScene)
		{
			if (nextScene is CharacterEnhanceBaseSelectScene)
			{
				isAbleToTransitToCharacterBaseSelectScene = false;
				transitionAnimationFinished = false;
				transitionAnimation.Stop();
				transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForEnhancementBaseSelect.ToString(), 0f);
				while (!transitionAnimationFinished)
				{
					yield return null;
				}				
				isAbleToTransitToCharacterBaseSelectScene = true;
			}
			else if (nextScene is CharacterEnhanceEffectScene)
			{
				transitionAnimationFinished = false;
				transitionAnimation.Stop();
				transitionAnimation.PlayAtTime(TransitionAnimationTake.ClosingForEnhancementEffect.ToString(), 0f);
				while (!transitionAnimationFinished)
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// The three collections are cleared first, so a repeated entry rebuilds the list from
		/// userCharacters instead of adding duplicates.
		/// </summary>
		public override void EnteringScene()
		{
			ShowInnerSceneRoot();
			SetPanelsEnabled(true);
			SetAlpha(0.01f);
			charactersGrid.enabled = true;
			
			HistoryManager.PushBackableElem(this);

			listedUserCharacterMap.Clear();
			listedUserCharacters.Clear();
			enhancementMaterialCharacters.Clear();
						
			FavoriteCharacterDetectionModel favoriteDetector = new FavoriteCharacterDetectionModel();
			IList<uint> pickupCharacterIDs = new List<uint>();
			
			foreach (UserCharacterModel userCharacter in userCharacters)
			{
				// The base character itself is never a candidate. While it is in its mature phase,
				// characters with the Money or Material attribute are left out as well.
				if (userCharacter.InstanceID == baseCharacter.InstanceID) { continue; }
				if (baseCharacter.IsCharacterOnMaturePhase 
					&& (userCharacter.IsAttribute(CharacterAttributeModel.Types.Money) 
						|| userCharacter.IsAttribute(CharacterAttributeModel.Types.Material))) { continue; }
				
				uint luck = GetLuckIfUsed(userCharacter);
				ListedMaterialCandidateUserCharacter listedUserCharacter = new ListedMaterialCandidateUserCharacter(resourceCache, userCharacter, timeLine, switchTimingLabel.GetTimingInfo, switchTimingSprite.GetTimingInfo);
				listedUserCharacter.IsOrganizedInDeck = decks.IsOrganized(userCharacter);
				listedUserCharacter.Tapped += CharacterTapped;
				listedUserCharacter.LongTapped += CharacterLongTapped;
				listedUserCharacter.Press += CharacterPress;
				listedUserCharacter.BeginSwipe += ChildCharacterBeginSwipe;
				listedUserCharacter.IsOrganizedInDeck = decks.IsOrganized(userCharacter);
				listedUserCharacter.IsFavorite = favoriteDetector.IsFavoriteCharacter(userCharacter);
				// Luck values of 0 are stored as null. For example, a candidate whose luck lookup
				// returns 2 shows 2, while one returning 0 shows nothing.
				listedUserCharacter.MaterialLuck = 1 <= luck ? luck : (uint?) null;
				
				listedUserCharacters.Add(listedUserCharacter);
				listedUserCharacterMap[userCharacter.InstanceID] = listedUserCharacter;
				// Collects the distinct CharacterIDs (not instance IDs) of candidates that would
				// add luck. These are passed to the comparer built below.
				if (listedUserCharacter.MaterialLuck != null && (uint)listedUserCharacter.MaterialLuck != 0 
				    && !pickupCharacterIDs.Contains(listedUserCharacter.CharacterID))
				{
					pickupCharacterIDs.Add(listedUserCharacter.CharacterID);				
				}
			}	

			charactersGrid.Contents = listedUserCharacters;
			charactersGrid.UpdateContentsImmediately();
			characterComparer = new CharacterComparer<ListedMaterialCandidateUserCharacter>(CharacterComparer<ListedMaterialCandidateUserCharacter>.CharacterAttributeWeightType.CharacterEnhancementMaterialSelect, pickupCharacterIDs);
			// Forced, because the grid's contents were just replaced and must be sorted even when
			// the type and order are unchanged.
			SetSortType(GetRecommendedSortType(baseCharacter), DEFAULT_ORDER, true);
			UpdateMoneyStatus();
			UpdateEnhanceButton();
			UpdateAutoSelectedMaterial();
			// Gauge animation is switched off for this first refresh, so the gauge jumps to its
			// value, and then the previous setting is restored.
			bool expGaugeAnimated = characterStatusController.ExpGaugeAnimated;
			characterStatusController.ExpGaugeAnimated = false;
			UpdateBaseCharacterStatus();
			characterStatusController.ExpGaugeAnimated = expGaugeAnimated;
		}

		public override void EnteredScene()
		{			
			// A missing heap entry counts as "false". The entry is removed after reading, so the
			// type change dialog appears at most once per stored flag. A value that is not a
			// boolean string makes bool.Parse throw.
			var showChangeDialogValue = HeapManager.Get("CharacterEnhancementRoot.ShouldShowCharacterTypeChangeDialog") ?? "false";
			bool shouldShowChangeDialog = bool.Parse(showChangeDialogValue.ToString());
			HeapManager.Remove("CharacterEnhancementRoot.ShouldShowCharacterTypeChangeDialog");
			if (shouldShowChangeDialog)
			{
				ShowingCharacterTypeChangeDialog(enhancementFacade.BaseCharacter);
			}
		}

		public override void ExittedScene()
		{
			// Pops only when this scene is on top of the back stack, so another element pushed
			// later is not removed.
			if (1 <= HistoryManager.BackableElemStack.Count && HistoryManager.PeekBackableElem() == this)
			{
				HistoryManager.PopBackableElem();
			}
			
			try
			{
				HideInnerSceneRoot();
				SetPanelsEnabled(false);
				charactersScrollView.ResetPosition();
				materialsCharacterController.ResetCharacters();
			} 
			catch (NullReferenceException)
			{
			}
		}

		public void OnBackButtonTapped()
		{
			BackButtonTapped();
		}

		/// <summary>
		/// When the base character is fully enhanced, an OK dialog is shown instead, and both OK
		/// and dismiss raise HidingDialog. Otherwise ExecEnhancement runs, which throws if the
		/// facade cannot enhance. UpdateEnhanceButton keeps the button disabled in that case.
		/// </summary>
		public void OnEnhanceButtonTapped()
		{
			if (baseCharacter.IsEnhancedFully)
			{
				ShowingDialog();
				Action ok = () =>
				{
					HidingDialog();
				};

				AlertDialog.OpenOk(dialogPanel.gameObject.transform, Text.Get("character_reinforce.ui.character_enhanced_fully.title"), Text.Get("character_reinforce.ui.character_enhanced_fully.body"), ok, true, HidingDialog);
			}
			else
			{
				ExecEnhancement();
			}
		}

		/// <summary>
		/// When the current materials already reach max level, the player must confirm. Yes fills
		/// while ignoring the max-level stop; No only hides the dialog.
		/// </summary>
		public void OnAutoMaterialSelectionButtonTapped()
		{
			if (enhancementFacade.WillReachMaxLevel)
			{
				ShowingDialog();
				Action yes = () =>
				{
					HidingDialog();
					FillWithAutoSelectedMaterials(true);
				};
				AlertDialog.OpenYesNo(dialogPanel.gameObject.transform, string.Empty, Text.Get("character_reinforce.ui.auto_select_at_max_level"), yes, HidingDialog, true, HidingDialog);
			}
			else
			{
				FillWithAutoSelectedMaterials(false);
			}
		}
		
		/// <summary>
		/// Entry point for the back stack, since EnteringScene pushes this scene onto it. Behaves
		/// the same as the on-screen back button.
		/// </summary>
		public void Back()
		{
			OnBackButtonTapped();
		}
		
		/// <summary>
		/// A null sort type from the dialog means nothing was chosen, and the sort is left
		/// unchanged. When a type is given, the order is cast as non-null.
		/// </summary>
		public void OnSortOrderButtonClicked()
		{
			GameObject dialog = NGUITools.AddChild(GetComponentInParent<UIRoot>().gameObject, sortTypeDialogPrefab);
			UserCharacterSortTypeDialogController controller = dialog.GetComponent<UserCharacterSortTypeDialogController>();
			controller.SortTypeSelected += (SortType? sortType, Order? order) => {
				if (sortType != null) { SetSortType((SortType) sortType, (Order) order); }};
			controller.Open(currentSortType, currentOrder, GetRecommendedSortType(baseCharacter));
		}

		/// <summary>
		/// Drops protected characters from the materials first, then recomputes the auto candidates
		/// and the luck values on the listed items against the remaining selection.
		/// </summary>
		public void UpdateListCharacterView()
		{
			materialsCharacterController.RemoveMatched((UserCharacterModel userCharacter) => userCharacter.IsProtected);
			UpdateAutoSelectedMaterial();
			UpdateListedMaterialCharacterView();
			materialsCharacterController.UpdateListCharacterView();
		}

		public bool IsAbleToTransitToCharacterBaseSelectScene()
		{
			return isAbleToTransitToCharacterBaseSelectScene;
		}
		
		/// <summary>
		/// Refreshes the base model's derived type, trait and resistance data. The preview is then
		/// set to the facade's dummy enhanced model, so the status shows the result of the current
		/// material selection.
		/// </summary>
		public void UpdateBaseCharacterStatus()
		{
			if (baseCharacter != null)
			{
				baseCharacter.UpdateCurrentCharacterType();
				baseCharacter.UpdateMaturedCharacterTypeEffects();
				baseCharacter.UpdateResistanceModel();
				baseCharacter.UpdateTraitModel();
			}

			if (characterStatusViewModel != null)
			{
				characterStatusViewModel.EnhancedCharacter = enhancementFacade.GetDummyEnhancedCharacterModel();
				characterStatusController.UpdateCharacterStatus();
			}
		}

		public void RemoveAllUserCharactersFromList()
		{
			listedUserCharacterMap.Clear();
			listedUserCharacters.Clear();
			enhancementMaterialCharacters.Clear();
		}

		/// <summary>
		/// The count turns red when it exceeds capacity. For example, capacity 100 and count 102
		/// gives "[FF0000]102[-]/100", while 100 of 100 stays uncolored.
		/// </summary>
		public void UpdateCharacterNumLabel(uint capacity, uint count)
		{
			if (capacity < count)
			{
				characterNumLabel.text = string.Format("[FF0000]{0}[-]/{1}", count, capacity);
			}
			else
			{
				characterNumLabel.text = string.Format("{0}/{1}", count, capacity);
			}
		}		
		
		private void OnDragFinished()
		{
			UnloadUnusedResources();
		}
		
		/// <summary>
		/// Keeps the thumbnail and mask for every character shown in the grid or selected as a
		/// material. Any other cached entry under the character thumbnail path is disposed. Runs
		/// after each drag finishes.
		/// </summary>
		private void UnloadUnusedResources()
		{	
			IList<uint> usedCharacters = new List<uint>();
			foreach (ListedMaterialCandidateUserCharacter listedUserCharacter in charactersGrid.ShownContents)
			{
				usedCharacters.Add(listedUserCharacter.Character.CharacterID);
			}
			foreach (EnhancementMaterialCharacterModel materialCharacter in enhancementMaterialCharacters.Values)
			{
				usedCharacters.Add(materialCharacter.CharacterID);
			}
			
			IList<string> usedResourceNames = new List<string>();
			
			foreach (uint characterID in usedCharacters)
			{
				usedResourceNames.Add(Path.Character.Thumbnail(characterID));
				usedResourceNames.Add(Path.Character.ThumbnailMask(characterID));
			}
			
			IList<string> unusedResourceNames = new List<string>();
			
			foreach (string cachedResource in resourceCache.CachedResourceList)
			{
				if (usedResourceNames.IndexOf(cachedResource) < 0 && cachedResource.StartsWith("Textures/Character/Thumbnails"))
				{
					unusedResourceNames.Add(cachedResource);
				}
			}
			foreach (string unusedResourceName in unusedResourceNames)
			{
				global::Debug.Log(string.Format("unloading unused asset: {0}", unusedResourceName));
				CachedResourceManager.Instance.DisposeResource(unusedResourceName);
			}
		}
		
		/// <summary>
		/// Recomputes each listed candidate's luck value against the current selection. After a
		/// pick brings luck to the cap, every candidate's value clears.
		/// </summary>
		private void UpdateListedMaterialCharacterView()
		{
			foreach (ListedMaterialCandidateUserCharacter listedUserCharacter in listedUserCharacterMap.Values)
			{
				uint luck = GetLuckIfUsed(listedUserCharacter.Character);
				listedUserCharacter.MaterialLuck = 1 <= luck ? luck : (uint?) null;
				listedUserCharacter.OnUpdateView();
			}
		}
		
		private void OnTransitionAnimationFinished(AnimatorData anim, AMTakeData take)
		{
			transitionAnimationFinished = true;
		}

		/// <summary>
		/// Must only be called while the facade can enhance; otherwise it throws. Warnings are
		/// checked in a fixed order: rarity and enhanced first, then lineage. Each confirmation
		/// calls this method again with that warning's ignore flag set, and carries over the other
		/// flag. So answering Yes to the first dialog can lead straight to the lineage dialog.
		/// </summary>
		private void ExecEnhancement(bool ignoreImportantCharacterWarning = false, bool ignoreNotOnSameLineageWarning = false)
		{
			if (!enhancementFacade.IsAbleToEnhance) { throw new Exception("Impossible!"); }

			IList<IEnhancementMaterialWarning> materialWarnings = enhancementFacade.MaterialWarnings;
			bool hasRarityWarning = false;
			bool hasEnhancedWarning = false;
			bool hasNotOnSameLineageWarning = false;
			foreach (IEnhancementMaterialWarning materialWarning in materialWarnings)
			{
				if (materialWarning is RarityWarning) { hasRarityWarning = true; }
				else if (materialWarning is EnhancedWarning) { hasEnhancedWarning = true; }
				else if (materialWarning is NotOnSameLineageWarning) { hasNotOnSameLineageWarning = true; }
				else { throw new Exception("Impossible! Unknown enhancement warning!"); }
			}

			if (hasRarityWarning || hasEnhancedWarning)
			{
				if (!ignoreImportantCharacterWarning)
				{
					IList<UserCharacterModel> rarityWarningCharacters = new List<UserCharacterModel>();
					IList<UserCharacterModel> enhancedWarningCharacters = new List<UserCharacterModel>();
					foreach (IEnhancementMaterial material in enhancementFacade.Materials)
					{
						EnhancementMaterialCharacterModel materialCharacter = material as EnhancementMaterialCharacterModel;
						if (materialCharacter != null)
						{
							// A material with both warnings appears only in the rarity list,
							// because of the else-if.
							if (materialCharacter.HasRarityWarning(baseCharacter)) { rarityWarningCharacters.Add(materialCharacter.UserCharacter); }
							else if (materialCharacter.HasEnhancedWarning(baseCharacter)) { enhancedWarningCharacters.Add(materialCharacter.UserCharacter); }
						}
					}
					
					// The dialog buttons only reset the state and hide the dialog. Enhancement
					// proceeds only through the re-call in YesSelected.
					ShowingDialog();
					GameObject dialog = NGUITools.AddChild(dialogPanel.gameObject, importantCharacterConfirmationDialogPrefab);
					ImportantCharacterConfirmationDialogController controller = dialog.GetComponent<ImportantCharacterConfirmationDialogController>();			
					controller.Open(resourceCache, rarityWarningCharacters, enhancedWarningCharacters);
					controller.NoSelected += () =>
					{
						state = InnerState.Default;
						HidingDialog();
					};
					controller.YesSelected += () =>
					{
						state = InnerState.Default;
						HidingDialog();
						ExecEnhancement(true, ignoreNotOnSameLineageWarning);
					};
					controller.Cancelled += () =>
					{
						state = InnerState.Default;
						HidingDialog();
					};
					state = InnerState.ShowingImportantAlert;
					return;
				}
			}
			
			if (hasNotOnSameLineageWarning && !ignoreNotOnSameLineageWarning)
			{
				IList<UserCharacterModel> notOnSameLineageWarningCharacters = new List<UserCharacterModel>();
				foreach (IEnhancementMaterial material in enhancementFacade.Materials)
				{
					EnhancementMaterialCharacterModel materialCharacter = material as EnhancementMaterialCharacterModel;
					if (materialCharacter != null && materialCharacter.HasNotOnSameLineageWarning(baseCharacter))
					{
						notOnSameLineageWarningCharacters.Add(materialCharacter.UserCharacter);
					}
				}
				ShowingDialog();
				GameObject dialog = NGUITools.AddChild(dialogPanel.gameObject, lineageConfirmationDialogPrefab);
				LineageConfirmationDialogController controller = dialog.GetComponent<LineageConfirmationDialogController>();			
				controller.Open(resourceCache, notOnSameLineageWarningCharacters);
				controller.NoSelected += () =>
				{
					state = InnerState.Default;
					HidingDialog();
				};
				controller.YesSelected += () =>
				{
					state = InnerState.Default;
					HidingDialog();
					ExecEnhancement(ignoreImportantCharacterWarning, true);
				};
				controller.Cancelled += () =>
				{
					state = InnerState.Default;
					HidingDialog();
				};
				state = InnerState.ShowingImportantAlert;
				return;				
			}
						
			// The grid is disabled before the enhancement runs. The status is refreshed from the
			// facade before CharacterEnhanced passes the result on.
			charactersGrid.enabled = false;
			enhancementFacade.Initialize();
			EnhancementResult result = enhancementFacade.Exec();
			global::Debug.Log(string.Format("enhancement result: {0}", result.ToString()));
			UpdateBaseCharacterStatus();
			CharacterEnhanced(result);
		}
		
		/// <summary>
		/// Adds the strategy's picks in their given order. It stops at the first pick that would
		/// hit max level (unless told to ignore it), fill the material slots or exceed the money.
		/// Later, cheaper picks are not tried.
		/// </summary>
		private void FillWithAutoSelectedMaterials(bool ignoreMaxLevel)
		{
			foreach (UserCharacterModel userCharacter in automaticallySelectedMaterials)
			{
				if (enhancementFacade.WillReachMaxLevel && !ignoreMaxLevel) { break; }
				if (materialsCharacterController.IsCharacterFullySelected) { break; }
				if (enhancementFacade.ExceedsMoneyIfAdded(userCharacter.InstanceID)) { break; }
				materialsCharacterController.AddUserCharacter(userCharacter);
			}
		}
		
		private void UpdateEnhanceButton()
		{
			enhanceButton.isEnabled = enhancementFacade.IsAbleToEnhance;
		}
		
		private void UpdateAutoSelectedMaterial()
		{
			FavoriteCharacterDetectionModel favoriteDetector = new FavoriteCharacterDetectionModel();
			List<UserCharacterModel> materialCandidates = new List<UserCharacterModel>();
			UserCharacterModel userCharacter = null;
			foreach (ListedMaterialCandidateUserCharacter listedUserCharacter in listedUserCharacterMap.Values)
			{
				userCharacter = listedUserCharacter.Character;
				if (userCharacter == null) { continue; }

				if (baseCharacter != null && userCharacter.InstanceID == baseCharacter.InstanceID) { continue; }
				if (decks.IsOrganized(userCharacter)) { continue; }			
				if (userCharacter.IsProtected) { continue; }
				if (favoriteDetector.IsFavoriteCharacter(userCharacter)) { continue; }
				if (enhancementMaterialCharacters.ContainsKey(userCharacter.InstanceID)) { continue; }

				materialCandidates.Add(userCharacter);
			}
			
			automaticallySelectedMaterials = autoSelectionStrategy.GetRecommendedMaterials(materialCandidates);
			UpdateAutoMaterialSelectButton();
		}

		/// <summary>
		/// Only the first candidate is checked against the money limit. The button is enabled when
		/// at least one candidate exists, that first one is affordable, and slots remain.
		/// </summary>
		private void UpdateAutoMaterialSelectButton()
		{
			bool hasMaterialCandidates = 1 <= automaticallySelectedMaterials.Count;
			bool isExceedMoneyLimit = hasMaterialCandidates && enhancementFacade.ExceedsMoneyIfAdded(automaticallySelectedMaterials[0].InstanceID);
			bool isCharacterFullySelected = materialsCharacterController.IsCharacterFullySelected;
			autoMaterialSelectionButton.isEnabled = hasMaterialCandidates && !isExceedMoneyLimit && !isCharacterFullySelected;
		}		

		/// <summary>
		/// Tapping adds a character that is not in a deck, not yet selected, not protected and not
		/// a favourite. Tapping an already selected character that is not in a deck removes it. A
		/// selected character that is in a deck cannot be removed by tapping.
		/// </summary>
		private void CharacterTapped(ListedMaterialCandidateUserCharacter listedMaterialCandidateUserCharacter, ListUserCharacterController listCharacterController)
		{
			bool isOrganized = decks.IsOrganized(listCharacterController.UserCharacter);
			byte? getMaterialIndex = listedUserCharacterMap[listCharacterController.UserCharacter.InstanceID].MaterialIndex;
			bool isSelected = getMaterialIndex != null;
			
			if (!isOrganized && !isSelected && !listCharacterController.UserCharacter.IsProtected && !listedMaterialCandidateUserCharacter.IsFavorite)
			{
				materialsCharacterController.AddUserCharacter(listCharacterController.UserCharacter);
			}
			else if (!isOrganized && getMaterialIndex != null)
			{
				materialsCharacterController.RemoveUserCharacter(listCharacterController.UserCharacter);
			}

			UpdateMoneyStatus();
		}

		private void CharacterLongTapped(ListedMaterialCandidateUserCharacter listedMaterialCandidateUserCharacter, ListUserCharacterController listCharacterController)
		{
			if (state != InnerState.Default) { return; }
			ShowingCharacterDetail(listCharacterController.UserCharacter, true);
		}

		/// <summary>
		/// Characters that cannot be picked only bounce when pressed and are never grayed out.
		/// Pickable ones gray out while held.
		/// </summary>
		private void CharacterPress(ListedMaterialCandidateUserCharacter listedMaterialCandidateUserCharacter, ListUserCharacterController listCharacterController, bool isPressed)
		{
			if (listedMaterialCandidateUserCharacter.IsOrganizedInDeck || listCharacterController.UserCharacter.IsProtected || listedMaterialCandidateUserCharacter.IsFavorite)
			{
				if (isPressed) { listCharacterController.Bounce(); }
				return;
			}
			if (isPressed)
			{
				listCharacterController.SetGrayOut(true);
				listCharacterController.Bounce();
			}
			else
			{
				listCharacterController.SetGrayOut(false);
			}		
		}

		private void ChildCharacterBeginSwipe(ListedMaterialCandidateUserCharacter listedMaterialCandidateUserCharacter, ListUserCharacterController listCharacterController)
		{
		}

		private void RemoveCharaTapped(RemoveCharacterController removeCharacterController)
		{
			materialsCharacterController.RemoveLastCharacter();
		}

		private void RemoveCharaPress(RemoveCharacterController removeCharacterController, bool isPressed)
		{
			if (isPressed)
			{
				removeCharacterController.SetGrayOut(true);
				removeCharacterController.Bounce();
			}
			else
			{
				removeCharacterController.SetGrayOut(false);
			}
		}
		
		/// <summary>
		/// Raised by the materials controller. It registers the material with the facade, records
		/// its slot index on the listed item, and then refreshes every dependent view. The money
		/// display and buttons therefore always match the facade's selection.
		/// </summary>
		private void UserCharacterAddedForMaterial(IUserCharacter userCharacter, byte index)
		{
			EnhancementMaterialCharacterModel materialCharacter = enhancementFacade.AddEnhancementMaterialCharacter(userCharacter.InstanceID);
			enhancementMaterialCharacters[materialCharacter.UserCharacterID] = materialCharacter;
			listedUserCharacterMap[userCharacter.InstanceID].MaterialIndex = index;
			UpdateListedMaterialCharacterView();
			UpdateBaseCharacterStatus();
			UpdateMoneyStatus();
			UpdateEnhanceButton();
			UpdateAutoSelectedMaterial();
			global::Debug.Log(string.Format("added user character {0} as enhancement material", userCharacter.InstanceID));
		}
		
		/// <summary>
		/// A disposed character is ignored and stays in the maps. For any other character, the
		/// dictionary lookup requires that it was added through UserCharacterAddedForMaterial.
		/// </summary>
		private void UserCharacterRemovedFromMaterial(IUserCharacter userCharacter)
		{
			if (userCharacter.IsDisposed) { return; }
			EnhancementMaterialCharacterModel materialCharacter = enhancementMaterialCharacters[userCharacter.InstanceID];
			enhancementFacade.RemoveEnhancementMaterialCharacter(materialCharacter);
			enhancementMaterialCharacters.Remove(userCharacter.InstanceID);
			listedUserCharacterMap[userCharacter.InstanceID].MaterialIndex = null;
			UpdateListedMaterialCharacterView();
			UpdateBaseCharacterStatus();
			UpdateMoneyStatus();
			UpdateEnhanceButton();
			UpdateAutoSelectedMaterial();
			global::Debug.Log(string.Format("removed user character {0} from enhancement material", userCharacter.InstanceID));
		}

		private void UserCharacterMaterialIndexUpdated(IUserCharacter userCharacter, byte? index)
		{
			listedUserCharacterMap[userCharacter.InstanceID].MaterialIndex = index;
		}
		
		/// <summary>
		/// After is Money minus RequiredMoney. For example, 5000 and 1200 give 3800. It is null
		/// while the facade lacks the required materials, and it may be negative when money is
		/// short.
		/// </summary>
		private void UpdateMoneyStatus()
		{
			int beforeMoney = enhancementFacade.User.Money;
			int afterMoney = enhancementFacade.User.Money - (int)enhancementFacade.EnhancementModel.RequiredMoney;
			requiredMoneyController.BeforeMoney = beforeMoney;
			if (!enhancementFacade.HasRequiredMaterials) { requiredMoneyController.AfterMoney = null; } 
			else { requiredMoneyController.AfterMoney = afterMoney; }
		}
		
		private void BaseCharacterLongTapped(BaseCharacterController baseCharacterController)
		{
			ShowingCharacterDetail(baseCharacter, true);
		}
		
		/// <summary>
		/// The choice is written to the user model and flushed on every call, even when unchanged.
		/// The grid is re-sorted only when the type or order changed, or when forced. The detail
		/// label target is then applied to every listed item, and this step is skipped when the
		/// list is empty.
		/// </summary>
		private void SetSortType(SortType sortType, Order order, bool forceSort = false)
		{
			userModel.SortTypeCharacterEnhancementMaterial = (byte)sortType;
			userModel.SortOrderCharacterEnhancementMaterial = (byte)order;
			HeapManager.UpdateDirtyDao(false, null, true);
			if (currentSortType != sortType || currentOrder != order || forceSort)
			{
				currentSortType = sortType;
				currentOrder = order;
			
				charactersGrid.Comparer = characterComparer.GetComparer(currentSortType, currentOrder);
				charactersGrid.Sort();				
				characterComparer.LastComparer = (IComparer<IScrollableGridContent>)charactersGrid.Comparer;
				
			}					
			if (listedUserCharacterMap == null || listedUserCharacterMap.Count == 0) { return; }
				
			UserCharacterModel.Properties targetProperty = ListedCharacterViewModelBase.GetPropertyForSortType(sortType);
			switchTimingCharacterController.DetailLabelTarget = targetProperty;
			if (listedUserCharacterMap != null)
			{
				foreach (ListedMaterialCandidateUserCharacter listedUserCharacter in listedUserCharacterMap.Values)
				{
					listedUserCharacter.SetDetailLabelTarget(targetProperty);
				}
			}
		}
		
		/// <summary>
		/// Mature-phase base characters get the maturity-specific recommended sort; all others get
		/// the standard one.
		/// </summary>
		private SortType GetRecommendedSortType(IUserCharacter userCharacter)
		{
			if (userCharacter.IsCharacterOnMaturePhase) { return SortType.RecommendedMaturityEnhancement; }
			return SortType.RecommendedEnhancement;
		}
	}
}
