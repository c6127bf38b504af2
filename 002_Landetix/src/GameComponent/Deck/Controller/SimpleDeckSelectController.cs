/*
 * Drives a horizontally snapping list of deck panels, one per entry of the given deck map. The
 * GetInitializer coroutine must run first: it builds a BaseController per deck, steps their
 * initializers together frame by frame, attaches fade overlays per unit and then snaps to a
 * starting deck. Scroll and snap callbacks from the snapper, plus tap, press and long-tap
 * callbacks from each base, are forwarded as this component's events. Per-unit fade and
 * description overlays are kept in maps keyed by a "deckID:unitID" string, and deckIDIndex maps a
 * page position to its deck ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Animation;
using Landetix.Model.Deck;
using Landetix.Model.Character;
using System.Linq;

namespace Landetix.GameComponent.Deck.Controller
{
	public class SimpleDeckSelectController : GameBehaviour
	{
		#region Inspector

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
		[SerializeField]
		private UIScrollViewSnapperPager uiScrollViewSnapperPager;

		#endregion

		#region Protected Fields

		/// <summary>
		/// Set by GetInitializer; every other member that reads these maps and deckIDIndex needs
		/// that coroutine to have started.
		/// </summary>
		private IDictionary<byte, UserDeckModel> deckMap;
		private IDictionary<byte, BaseController> baseControllerMap;
		/// <summary>
		/// Deck IDs in the order their panels were added to the grid, so a snapper page index is a
		/// position in this list.
		/// </summary>
		private IList<byte> deckIDIndex;
		/// <summary>
		/// Last observed dragging state, which Update compares with the current one to detect
		/// transitions.
		/// </summary>
		private bool isSwiping;

		#endregion

		#region Private Fields

		private TimeLine timeLine = new TimeLine();
		/// <summary>
		/// Keyed by GetUnitIdentifier, so the same unit ID in two decks gets separate entries.
		/// </summary>
		private IDictionary<string, DeckUnitFadeController> deckUnitFadeControllerMap = new Dictionary<string, DeckUnitFadeController>();
		private IDictionary<string, DeckUnitDescriptionController> deckUnitDescriptionControllerMap = new Dictionary<string, DeckUnitDescriptionController>();

		#endregion

		#region Public Properties

		public byte CurrentDeckID { get; private set; }

		public bool IsSnapping {
			get { return deckScrollViewSnapper.IsSnapping; }
		}

		#endregion

		#region Public Events / Delegates / Enums
		/// <summary>
		/// Each event starts with an empty delegate so it can be raised without a null check when
		/// nobody subscribes.
		/// </summary>
		public event Action<byte> SnappedToDeck = delegate {};
		public event Action DeckOrganizeButtonTapped = delegate {};
		public event Action<IOrganizedUserCharacter> CharacterDetailRequested = delegate {};
		public event Action SwipeStarted = delegate {};
		public event Action SwipeEnded = delegate {};
		public event Action FlickSnapStarted = delegate {};
		public event Action SnapToStarted = delegate {};
		public event Action<BaseController, UnitController, UserDeckCharacterController> CharacterTapped = delegate {};
		#endregion

		#region life cycle

		private void Awake()
		{
			// The panel starts almost transparent; Display tweens it to fully opaque.
			this.GetComponent<UIWidget>().alpha = 0.01f;
		}

		void Update()
		{
			// Raises SwipeStarted and SwipeEnded once per change of dragging state, not on every
			// frame of a drag.
			if (!isSwiping && IsSwiping()) {
				isSwiping = true;
				SwipeStarted();
			}
			if (isSwiping && !IsSwiping()) {
				isSwiping = false;
				SwipeEnded();
			}
		}

		#endregion
		#region public method
		/// <summary>
		/// Coroutine that sets up the whole list and finishes after the initial snap. deckCostMax,
		/// when given, marks decks above that total cost as unusable; deckID, when given, overrides
		/// the user's current deck as the starting page.
		/// </summary>
		public IEnumerator GetInitializer(IResourceCache resourceCache, IDictionary<byte, UserDeckModel> deckMap, uint? deckCostMax = null, byte? deckID = null)
		{
			deckScrollViewSnapper.Snapped += ChildScrollViewSnapped;
			deckScrollViewSnapper.FlickSnapStarted += ChildScrollViewFlickSnapStarted;
			deckScrollViewSnapper.SnapToStarted += ChildScrollViewSnapToStarted;
			this.deckMap = deckMap;
			this.baseControllerMap = new Dictionary<byte, BaseController>();
			// Key order here must match the order panels are added below, because snap indices are
			// looked up in this list.
			this.deckIDIndex = new List<byte>(deckMap.Keys);
			UserModel userModel = ModelFacade.Get<UserModel>();
			List<byte> chodomnmeDeckIds;
			List<byte> chodombmeDeckIds;
			List<byte> hiddenByCostDeckIds;
			List<IEnumerator> baseInitializers = new List<IEnumerator>();
			{
				UserDeckListModel model = ModelFacade.Get<UserDeckListModel>();
				chodomnmeDeckIds = new List<byte>(model.ChodomnmeDeckIds);
				chodombmeDeckIds = new List<byte>(model.ChodombmeDeckIds);
				hiddenByCostDeckIds = new List<byte>(model.HiddenByCostDeckIds);
			}

			foreach (byte key in deckMap.Keys) {
				UserDeckModel deck = deckMap[key];
				GameObject baseContainerObject = NGUITools.AddChild(deckBaseGrid, deckBasePrefab);
				BaseController controller = baseContainerObject.GetComponent<BaseController>();
				controller.SetDeck(deck);

				// The first non-null character across all decks, or null when every deck is empty.
				IUserCharacter dummyChara = GetDummyUserCharacter(deckMap);
				baseInitializers.Add(
					controller.InitializeIterator(resourceCache, dummyChara,
				                              controller.OnUnitPress, controller.OnUnitLongTap, this.ChildCharacterTapped, this.ChildCharacterPress, this.ChildCharacterLongTapped,
				                              (unitController)=>{
														// Runs for each unit as its base initializes: adds a
														// fade overlay under the unit and registers it under
														// this deck and unit ID.
														GameObject unitFadeObject = NGUITools.AddChild(unitController.gameObject, deckUnitFadePrefab);
														DeckUnitFadeController deckUnitFadeController = unitFadeObject.GetComponent<DeckUnitFadeController>();
														if (deckUnitFadeController == null) {
															throw new Exception("no DeckUnitFadeController found");
														}
														Vector3 centerWorldPosition = this.GetPanelWorldCenter(uiScrollPanel);
														deckUnitFadeController.CenterWorldPosition = centerWorldPosition;
														deckUnitFadeController.BasePoint = NGUITools.FindCameraForLayer(this.gameObject.layer).gameObject.transform;
														// Example: with deck cost limit 50, a deck totaling
														// 60 is passed as not usable, while any deck passes
														// when no limit is given.
														deckUnitFadeController.FadeOutThreshold = 600f;
														SetDeckUnitFadeControllerOf(controller.DeckModel.DeckID, unitController.DeckUnitModel.UnitID, deckUnitFadeController);
				                              },(unitController,userDeckCharacterController)=>{
				                              	userDeckCharacterController.IsLongTapIconEnabled = false;
				                              }));

				// With no cost limit given (null), every deck is within cost.
				controller.SetUsable(deck.DeckID, 0, (!deckCostMax.HasValue || deck.TotalCost <= deckCostMax), hiddenByCostDeckIds.Contains(deck.DeckID));
				baseControllerMap[key] = controller;
			}

			// Advances every base initializer once per frame until none of them can move further,
			// so all bases build in parallel rather than one after another.
			while (true) {
				bool isAllDone = true;
				foreach (IEnumerator initializeEnumerator in baseInitializers) {
					// MoveNext is still called on finished initializers; the loop ends only when
					// all of them return false in the same pass.
					isAllDone &= !initializeEnumerator.MoveNext();
				}
				if (isAllDone) {
					break;
				}
				yield return null;
			}
			foreach (BaseController controller in baseControllerMap.Values) {
				IDictionary<string, UnitController> unitControllerMap = controller.UnitControllerMap;
				var deckModel = controller.DeckModel;
				foreach (UnitController unitController in unitControllerMap.Values) {
					// Sets the centre again now that every base is built, since the value taken
					// during creation may come from an earlier layout.
					Vector3 centerWorldPosition = this.GetPanelWorldCenter(uiScrollPanel);
					DeckUnitFadeController deckUnitFadeController = GetDeckUnitFadeControllerOf(deckModel.DeckID, unitController.DeckUnitModel.UnitID);
					deckUnitFadeController.CenterWorldPosition = centerWorldPosition;

					// Locked units get a mask prefab whose label, if present, shows the deck ID.
					if (unitController.IsLocked) {
						GameObject mask = NGUITools.AddChild(unitController.gameObject, Resources.Load<GameObject>("Prefabs/NPCWarField/Deck/DeckSelectDeckUnitMask"));
						UILabel label = mask.GetComponentInChildren<UILabel>();
						if (label != null) {
							label.text = deckModel.DeckID.ToString();
						}
					}
				}
			}
			while (true) {
				// Refreshes the snapper's view of the grid, waits one frame for the layout, then
				// jumps immediately to the starting deck.
				deckScrollViewSnapper.OnGriddedComponentUpdated();
				yield return null;
				var currentDeckID = deckID ?? userModel.CurrentDeckID;
				int snapToIndex = deckIDIndex.IndexOf(currentDeckID);
				this.SnapToIndex((uint)snapToIndex, true);
				break;
			}
			yield break;
		}

		public void SnapToDeckID(byte deckID, bool immediately = false, Action callback = null)
		{
			// IDs in DeckConst.HiddenByUserDeckIds are swapped for the user's previous current
			// deck before lookup.
			if (DeckConst.HiddenByUserDeckIds.Contains(deckID)) {
				deckID = ModelFacade.Get<UserModel>().BeforeCurrentDeckID;
			}
			var index = deckIDIndex.IndexOf(deckID);
			// Throws for a deck ID that has no panel in this list.
			if (index < 0) {
				throw new Exception("deck: " + deckID + " was not found!");
			}
			this.SnapToIndex((uint)index, immediately, callback);
		}

		public void MyDeckOrganizeButtonTapped()
		{
			DeckOrganizeButtonTapped();
		}
		public void SetScrollViewPanelDepth(int depth)
		{
			uiScrollPanel.depth = depth;
		}
		public void Display()
		{
			StartCoroutine(DisplayEnumerator());
		}
		private IEnumerator DisplayEnumerator()
		{
			TweenAlpha.Begin(this.gameObject, 0.3f, 1f);
			yield break;
		}
		public void Hide()
		{
			StartCoroutine(HideEnumerator());
		}

		public bool IsSwiping()
		{
			return deckScrollView.isDragging;
		}

		/// <summary>
		/// Throws KeyNotFoundException when no fade overlay was registered for this deck and unit.
		/// </summary>
		public void SetDeckUnitDisabled(byte deckID, byte unitID, bool isDisabled)
		{
			DeckUnitFadeController controller = GetDeckUnitFadeControllerOf(deckID, unitID);
			controller.IsDisabled = isDisabled;
		}
		public void SetDeckUnitDescription(byte deckID, byte unitID, string description)
		{
			// A null or empty description removes and destroys the unit's existing overlay;
			// otherwise the overlay is created on first use and its text replaced.
			if (description == null || description.Equals(String.Empty)) {
				SetDeckUnitDescriptionControllerOf(deckID, unitID, null);
			} else {
				DeckUnitDescriptionController deckUnitDescriptionController = GetOrInitDeckUnitDescriptionController(deckID, unitID);
				deckUnitDescriptionController.SetDescription(description);
			}
		}

		#endregion
		#region private method
		private string GetUnitIdentifier(byte deckID, byte unitID)
		{
			// Example: deck 3, unit 12 gives "3:12".
			return String.Format("{0}:{1}", deckID, unitID);
		}
		private void SetDeckUnitFadeControllerOf(byte deckID, byte unitID, DeckUnitFadeController controller)
		{
			// Indexer assignment, so registering the same unit again replaces the earlier
			// controller.
			deckUnitFadeControllerMap[GetUnitIdentifier(deckID, unitID)] = controller;
		}
		private DeckUnitFadeController GetDeckUnitFadeControllerOf(byte deckID, byte unitID)
		{
			return deckUnitFadeControllerMap[GetUnitIdentifier(deckID, unitID)];
		}
		private DeckUnitDescriptionController GetDeckUnitDescriptionControllerOf(byte deckID, byte unitID)
		{
			string unitIdentifier = GetUnitIdentifier(deckID, unitID);
			if (deckUnitDescriptionControllerMap.ContainsKey(unitIdentifier)) {
				return deckUnitDescriptionControllerMap[unitIdentifier];
			} else {
				return null;
			}
		}
		/// <summary>
		/// Returns the registered overlay if there is one; otherwise instantiates the prefab as a
		/// child of the unit, places it at the unit's world centre and registers it.
		/// </summary>
		private DeckUnitDescriptionController GetOrInitDeckUnitDescriptionController(byte deckID, byte unitID)
		{
			DeckUnitDescriptionController deckUnitDescriptionController = GetDeckUnitDescriptionControllerOf(deckID, unitID);
			if (deckUnitDescriptionController != null) {
				return deckUnitDescriptionController;
			}
			{
				// Throws KeyNotFoundException if the deck ID has no base in this list.
				BaseController baseController = baseControllerMap[deckID];
				UnitController unitController = baseController.GetUnitController(unitID);
				GameObject descriptionObject = NGUITools.AddChild(unitController.gameObject, deckUnitDescriptionPrefab);
				descriptionObject.transform.position = unitController.WorldCenter;
				deckUnitDescriptionController = descriptionObject.GetComponent<DeckUnitDescriptionController>();
				if (deckUnitDescriptionController == null) {
					throw new Exception("no DeckUnitDescriptionController found");
				}
				SetDeckUnitDescriptionControllerOf(deckID, unitID, deckUnitDescriptionController);
				return deckUnitDescriptionController;
			}
		}
		private void SetDeckUnitDescriptionControllerOf(byte deckID, byte unitID, DeckUnitDescriptionController deckUnitDescriptionController)
		{
			// Null means remove: an existing entry is dropped and its object destroyed, and
			// nothing happens if none exists. A non-null controller is added only when the key is
			// free; registering over an existing entry throws.
			string unitIdentifier = GetUnitIdentifier(deckID, unitID);
			if (deckUnitDescriptionController == null && deckUnitDescriptionControllerMap.ContainsKey(unitIdentifier)) {
				DeckUnitDescriptionController registeredController = deckUnitDescriptionControllerMap[unitIdentifier];
				deckUnitDescriptionControllerMap.Remove(unitIdentifier);
				if (registeredController != null) {
					Destroy(registeredController.gameObject);
				}
			} else if (deckUnitDescriptionControllerMap.ContainsKey(unitIdentifier)) {
				throw new Exception("Controller already registered!");
			} else if (deckUnitDescriptionController != null) {
				deckUnitDescriptionControllerMap[unitIdentifier] = deckUnitDescriptionController;
			}
		}

		private IEnumerator HideEnumerator()
		{
			TweenAlpha.Begin(this.gameObject, 0.3f, 0.01f);
			yield break;
		}
		private void ChildScrollViewSnapped(int pages, int snapped)
		{
			// The snapper reports a page index, which is mapped back to a deck ID before
			// SnappedToDeck is raised, so handlers can read CurrentDeckID already updated.
			CurrentDeckID = deckIDIndex[snapped];
			SnappedToDeck(this.CurrentDeckID);
		}
		private void SnapToIndex(uint index, bool immediately = false, Action callback = null)
		{
			deckScrollViewSnapper.SnapTo(index, immediately, callback);
		}
		private Vector3 GetPanelWorldCenter(UIPanel uiPanel)
		{
			// Averages the panel's four world corners. Example: corners (0,0), (0,2), (4,2), (4,0)
			// give (2,1).
			Vector3 result = Vector3.zero;
			Vector3[] corners = uiPanel.worldCorners;
			foreach (var corner in corners) {
				result += corner;
			}
			return result / 4f;
		}
		private IUserCharacter GetDummyUserCharacter(IDictionary<byte, UserDeckModel> deckMap)
		{
			foreach (UserDeckModel deckModel in deckMap.Values) {
				foreach (IOrganizedUserCharacter organizedUserCharacter in deckModel.AllCharacters) {
					if (organizedUserCharacter != null) {
						return organizedUserCharacter.UserCharacter;
					}
				}
			}
			return null;
		}
		private void ChildCharacterPress(BaseController baseController, UnitController unitController, UserDeckCharacterController characterController, bool isDown)
		{
			// Pressing bounces the character and grays it out; releasing removes the gray.
			if (isDown) {
				characterController.Bounce();
				characterController.IsGrayOut = true;
			} else {
				characterController.IsGrayOut = false;
			}
		}

		private void ChildCharacterLongTapped(BaseController baseController, UnitController unitController, UserDeckCharacterController characterController)
		{
			// The detail request is raised only when the pressed slot holds a character model.
			if (characterController.ViewModel.UserCharacterModel != null) {
				CharacterDetailRequested(characterController.ViewModel.UserCharacterModel);
			}
		}
		private void ChildCharacterTapped(BaseController baseController, UnitController unitController, UserDeckCharacterController characterController)
		{
			CharacterTapped(baseController, unitController, characterController);
		}
		private void ChildScrollViewFlickSnapStarted()
		{
			FlickSnapStarted();
		}
		private void ChildScrollViewSnapToStarted()
		{
			SnapToStarted();
		}
		#endregion
	}
}
