/*
 * Builds the deck view for a limited war field: one deck base is created under a grid, initialized
 * with the field's cost and rarity limits, and laid out once its initializer coroutine finishes.
 * Each frame it watches the scroll view's drag flag and raises SwipeStarted or SwipeEnded when it
 * changes. Callers can lay a fade overlay or a description overlay on a deck unit; each is created
 * on first use, stored under a "deck:unit" key and reused, and an empty description removes its
 * overlay. The view starts nearly transparent, and Display and Hide tween its alpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Deck;
using Landetix.Model.WorldMap;
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
	public class LimitedDeckSelectController : GameBehaviour
	{
		[SerializeField]
		private UIPanel uiScrollPanel;
		[SerializeField]
		private UIScrollViewSnapper deckScrollViewSnapper;
		[SerializeField]
		private GameObject deckBaseGrid;
		[SerializeField]
		private GameObject deckBasePrefab;
		[SerializeField]
		private GameObject deckUnitFadePrefab;
		[SerializeField]
		private GameObject deckUnitDescriptionPrefab;
		[SerializeField]
		private UISwitchingLabel switchTimingLabel;
		[SerializeField]
		private UISwitchingSprite switchTimingSprite;
		[SerializeField]
		private CharacterController switchTimingCharacterController;
		[SerializeField]
		private UIScrollView deckScrollView;
		
		private DeckSelectionViewModel deckSelectionViewModel;
		private IDictionary<byte, UserDeckModel> deckMap;
		/// <summary>
		/// Keyed by the unit id from DeckConst.LimitedWarFieldUnitIds[0], while the overlay methods
		/// look it up by deckID, so callers must pass that id as deckID.
		/// </summary>
		private IDictionary<byte, BaseController> baseControllerMap;

		/// <summary>
		/// One timeline instance handed to the base controller at initialization.
		/// </summary>
		private Model.Animation.TimeLine timeLine = new Model.Animation.TimeLine();

		/// <summary>
		/// Keys come from GetUnitIdentifier, e.g. deck 1 unit 3 gives "1:3", so each unit has at
		/// most one fade and one description overlay.
		/// </summary>
		private IDictionary<string, DeckUnitFadeController> deckUnitFadeControllerMap = new Dictionary<string, DeckUnitFadeController>();

		private IDictionary<string, DeckUnitDescriptionController> deckUnitDescriptionControllerMap =
			new Dictionary<string, DeckUnitDescriptionController>();

		/// <summary>
		/// Every event starts with an empty delegate, so raising it needs no null check even with
		/// no subscribers.
		/// </summary>
		public event Action<byte> SnappedToDeck = delegate { };

		public event Action DeckOrganizeButtonTapped = delegate { };

		public event Action<IOrganizedUserCharacter> CharacterDetailRequested = delegate { };

		public event Action SwipeStarted = delegate { };
		public event Action SwipeEnded = delegate { };

		public event Action FlickSnapStarted = delegate { };
		public event Action SnapToStarted = delegate { };

		public event Action<BaseController, UnitController, UserDeckCharacterController> CharacterTapped = delegate { };

		/// <summary>
		/// Drag state seen on the previous frame; comparing it with the current flag turns a
		/// continuous state into one start and one end event.
		/// </summary>
		private bool isSwiping;

		// Use this for initialization
		private void Awake ()
		{
			// Starts almost invisible; Display tweens to 1 and Hide back to this same 0.01.
			GetComponent<UIWidget>().alpha = 0.01f;
		}

		public bool IsSnapping
		{
			get { return deckScrollViewSnapper.IsSnapping; }
		}

		public LimitedWarFieldThemeModel LimitedWarFieldThemeModel
		{
			get { return deckSelectionViewModel.LimitedWarFieldThemeModel; }
		}

		// Update is called once per frame
		private void Update ()
		{
			if (!isSwiping && IsSwiping())
			{
				isSwiping = true;
				SwipeStarted();
			}

			if (isSwiping && !IsSwiping())
			{
				isSwiping = false;
				SwipeEnded();
			}
		}

		/// <summary>
		/// The cost cap is picked in order: the theme's limit if it has one, else the deckCostMax
		/// argument, else the user's DeckCostMax. For example, argument null, user cap 80 and theme
		/// limit 50 give 50; argument 60 with no theme limit gives 60.
		/// </summary>
		public IEnumerator GetInitializer (
				IResourceCache resourceCache,
				DeckSelectionViewModel deckSelectionViewModel,
				UserDeckModel userdeckModel,
				Model.UserModel userModel,
				uint? deckCostMax)
		{
			this.deckSelectionViewModel = deckSelectionViewModel;
			deckMap = deckSelectionViewModel.DeckMap;

			baseControllerMap = new Dictionary<byte, BaseController>();

		    // デッキコスト上限の初期設定
		    if (deckCostMax == null)
		    {
		        deckCostMax = (uint) userModel.DeckCostMax;
		    }

			// 限定戦場の編成可能上限
			if (LimitedWarFieldThemeModel.GetDeckCostLimit() != null) {
				// Assigned only when not null, so deckCostMax is never null from here on and the
				// cast to uint below always has a value.
				deckCostMax =  LimitedWarFieldThemeModel.GetDeckCostLimit();
			}
		
			var coroutineList = new List<IEnumerator> ();

		    // Only the first configured id is used, so exactly one base is built and the parallel
		    // run below holds a single coroutine.
		    var unitId = DeckConst.LimitedWarFieldUnitIds[0];

    		var base0 = NGUITools.AddChild (deckBaseGrid, deckBasePrefab);
    		var baseController0 = base0.GetComponent<BaseController> ();
    		baseControllerMap [unitId] = baseController0;

    		// Subscribed before initialization so long taps on characters reach
    		// ChildCharacterLongTapped.
    		baseController0.CharacterLongTapped += ChildCharacterLongTapped;

    		// エリアライン（星）のアイコンの上限値はコストの上限値に合わせる
            coroutineList.Add(baseController0.LimitedGetInitializer(
    				resourceCache,
    				userdeckModel,
    				(uint)deckCostMax,
    				timeLine, 
    				switchTimingLabel != null ? switchTimingLabel.GetTimingInfo : (Func<SwitchingTimingInfo>) null,
					deckSelectionViewModel.LimitedWarFieldThemeModel.GetDeckRarityCostLimit()));

			// Long tap enabling and grid layout wait until the base's initializer has finished.
			yield return StartCoroutine (Landetix.Library.Enumerator.GetParallelized (coroutineList));

			UpdateLongTapEnable();

			deckBaseGrid.GetComponent<UIGrid> ().Reposition ();
		}

		public void UpdateDeckView ()
		{
			foreach (var baseController in baseControllerMap.Values)
			{
				baseController.UpdateUserCharacter ();
				baseController.UpdateCostLabel ();
				// Labelの更新でアニメーションは再スタートしてしまうので、ここでは呼べない
			}
		}

		public void UpdateCostLabel ()
		{
			foreach (var baseController in baseControllerMap.Values)
			{
				baseController.UpdateCostLabel ();
			}
		}

		/// <summary>
		/// Returns a new list on each call with the user characters of every filled slot across all
		/// bases; null slots are skipped.
		/// </summary>
		public List<IUserCharacter> GetCharacterBoostModel ()
		{
			List<IUserCharacter> characterBoostModels = new List<IUserCharacter>();
			
			foreach (var baseController in baseControllerMap.Values)
			{
				foreach (var organizedUserCharacter in baseController.DeckModel.AllCharacters)
				{
					if (organizedUserCharacter == null)
					{
						continue;
					}
					
					characterBoostModels.Add(organizedUserCharacter.UserCharacter);
				}
			}

			return characterBoostModels;
		}
		
		private void UpdateLongTapEnable()
		{
			foreach (BaseController baseController in baseControllerMap.Values)
			{
				baseController.IsLongTapIconEnabled = true;
			}
		}

		public void MyDeckOrganizeButtonTapped ()
		{
			DeckOrganizeButtonTapped ();
		}

		public void SetScrollViewPanelDepth (int depth)
		{
			uiScrollPanel.depth = depth;
		}

		public void Display ()
		{
			StartCoroutine (DisplayEnumerator ());
		}

		private IEnumerator DisplayEnumerator ()
		{
			// TweenAlpha.Begin starts a 0.3-second fade to full opacity; the coroutine ends at
			// once and does not wait for the fade.
			TweenAlpha.Begin (gameObject, 0.3f, 1f);
			yield break;
		}

		public void Hide ()
		{
			StartCoroutine (HideEnumerator ());
		}

		public bool IsSwiping ()
		{
			return deckScrollView.isDragging;
		}

		/// <summary>
		/// Throws KeyNotFoundException if deckID is not a key of baseControllerMap.
		/// </summary>
		public void SetDeckUnitDisabled(byte deckID, byte unitID, bool isDisabled)
		{
			// Creates and registers the fade overlay on the first call for this unit, then reuses
			// it.
			GetDeckUnitFadeControllerOf(deckID, unitID).IsDisabled = isDisabled;
		}

		public void SetDeckUnitDescription(byte deckID, byte unitID, string description)
		{
			// A null or empty description removes and destroys the unit's description overlay, if
			// any; any other text creates the overlay when needed and sets it.
			if (description == null || description.Equals(string.Empty))
			{
				SetDeckUnitDescriptionControllerOf(deckID, unitID, null);
			}
			else
			{
				DeckUnitDescriptionController descriptionController = GetOrInitDeckUnitDescriptionController(deckID, unitID);
				descriptionController.SetDescription(description);
			}
		}

		private string GetUnitIdentifier(byte deckID, byte unitID)
		{
			return string.Format("{0}:{1}", deckID, unitID);
		}

		private void SetDeckUnitFadeControllerOf (byte deckID, byte unitID, DeckUnitFadeController controller)
		{
			deckUnitFadeControllerMap[GetUnitIdentifier(deckID, unitID)] = controller;
		}

		private DeckUnitFadeController GetDeckUnitFadeControllerOf (byte deckID, byte unitID)
		{
			DeckUnitFadeController controller;
			if (deckUnitFadeControllerMap.TryGetValue(GetUnitIdentifier(deckID, unitID), out controller))
			{
				return controller;
			}

			controller = AddOverlayOnUnit(deckID, unitID, deckUnitFadePrefab).GetComponent<DeckUnitFadeController>();
			SetDeckUnitFadeControllerOf(deckID, unitID, controller);
			return controller;
		}

		private DeckUnitDescriptionController GetDeckUnitDescriptionControllerOf(byte deckID, byte unitID)
		{
			var identifier = GetUnitIdentifier(deckID, unitID);
			// Null when nothing is registered for this unit.
			return deckUnitDescriptionControllerMap.ContainsKey(identifier) ? deckUnitDescriptionControllerMap[identifier] : null;
		}

		private DeckUnitDescriptionController GetOrInitDeckUnitDescriptionController(byte deckID, byte unitID)
		{
			DeckUnitDescriptionController deckUnitDescriptionController = GetDeckUnitDescriptionControllerOf(deckID, unitID);

			if (deckUnitDescriptionController != null)
			{
				return deckUnitDescriptionController;
			}

			var deckUnitDescriptionControllerObject = AddOverlayOnUnit(deckID, unitID, deckUnitDescriptionPrefab);

			deckUnitDescriptionController = deckUnitDescriptionControllerObject.GetComponent<DeckUnitDescriptionController>();

			if (deckUnitDescriptionController == null)
			{
				// The description prefab must carry a DeckUnitDescriptionController.
				throw new Exception("no DeckUnitDescriptionController found");
			}

			SetDeckUnitDescriptionControllerOf(deckID, unitID, deckUnitDescriptionController);
			return deckUnitDescriptionController;
		}

		/// <summary>
		/// Adds a copy of prefab under the unit, centred on the unit in world space so it covers the
		/// unit. Throws KeyNotFoundException if deckID is not a key of baseControllerMap.
		/// </summary>
		private GameObject AddOverlayOnUnit(byte deckID, byte unitID, GameObject prefab)
		{
			var unitController = baseControllerMap[deckID].GetUnitController(unitID);
			// デッキユニットの上から被せる
			var overlayObject = NGUITools.AddChild(unitController.gameObject, prefab);
			// Setting the world position after AddChild moves the overlay from its parent-relative
			// placement onto the unit's centre.
			overlayObject.transform.position = unitController.WorldCenter;
			return overlayObject;
		}

		private void SetDeckUnitDescriptionControllerOf(byte deckID, byte unitID, DeckUnitDescriptionController deckUnitDescriptionController)
		{
			var identifier = GetUnitIdentifier(deckID, unitID);
			// Null means unregister: the entry is removed and its game object destroyed, and
			// nothing happens when none exists.
			if (deckUnitDescriptionController == null)
			{
				if (deckUnitDescriptionControllerMap.ContainsKey(identifier))
				{
					var registeredController = deckUnitDescriptionControllerMap[identifier];
					deckUnitDescriptionControllerMap.Remove(identifier);
					Destroy(registeredController.gameObject);
				}
			}
			else if (deckUnitDescriptionControllerMap.ContainsKey(identifier))
			{
				// A second controller for the same unit is rejected;
				// GetOrInitDeckUnitDescriptionController looks for an existing one first.
				throw new Exception("Controller already registered!");
			}
			else
			{
				deckUnitDescriptionControllerMap[identifier] = deckUnitDescriptionController;
			}
		}

		private IEnumerator HideEnumerator ()
		{
			TweenAlpha.Begin (gameObject, 0.3f, 0.01f);
			yield break;
		}

		private IUserCharacter GetDummyUserCharacter (IDictionary<byte, UserDeckModel> deckMap)
		{
			// Returns the first non-null character in the dictionary's enumeration order, or null
			// when every slot in every deck is empty.
			foreach (var deck in deckMap.Values)
			{
				foreach (var userCharacter in deck.AllCharacters)
				{
					if (userCharacter != null)
					{
						return userCharacter.UserCharacter;
					}
				}
			}

			return null;
		}

		private void ChildCharacterPress (BaseController baseController, UnitController unitController, UserDeckCharacterController characterController, bool isDown)
		{
			// Pressing bounces the character and grays it out; releasing only clears the gray-out.
			if (isDown)
			{
				characterController.Bounce ();
				characterController.IsGrayOut = true;
			}
			else
			{
				characterController.IsGrayOut = false;
			}
		}

		private void ChildCharacterLongTapped (BaseController baseController, UnitController unitController, UserDeckCharacterController characterController)
		{
			// Empty slots have no character model, so a long tap there requests no detail.
			if (characterController.ViewModel.UserCharacterModel != null)
			{
				CharacterDetailRequested (characterController.ViewModel.UserCharacterModel);
			}
		}

		private void ChildCharacterTapped (BaseController baseController, UnitController unitController, UserDeckCharacterController characterController)
		{
			CharacterTapped (baseController, unitController, characterController);
		}
	}
}
