using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	/// Deck のルートコントローラー
	/// </summary>
	public class BaseController :
		GameBehaviour
	{
		/// <summary>
		/// Each event starts with an empty handler, so raising it never needs a null check even
		/// when no listener has subscribed.
		/// </summary>
		public event Action<BaseController, UnitController, UserDeckCharacterController, bool> CharacterPress =
			(a, b, c, e) => { };
		public event Action<BaseController, UnitController, UserDeckCharacterController> CharacterTapped =
			(a, b, c) => { };
		public event Action<BaseController, UnitController, UserDeckCharacterController> CharacterLongTapped =
			(a, b, c) => { };
		public event Action<BaseController, UnitController, UserDeckCharacterController> CharacterBeginSwipe =
			(a, b, c) => { };
		public event Action<BaseController, UnitController, UserDeckCharacterController> CharacterDragStarted =
			(a, b, c) => { };
		public event Action<BaseController, UnitController, UserDeckCharacterController, Vector2> CharacterDragging =
			(a, b, c, e) => { };
		public event Action<BaseController, UnitController, UserDeckCharacterController, GameObject> CharacterDropped =
			(a, b, c, e) => { };

		/// <summary>
		/// そのデッキが内部で持っているモデル
		/// </summary>
		public IDeck<UserDeckUnitModel, IOrganizedUserCharacter, IUserCharacter> DeckModel { get; private set; }

		/// <summary>
		/// ロングタップアイコンを出すかどうか
		/// </summary>
		public bool IsLongTapIconEnabled {
			// Setter only: it applies the flag to every unit that exists right now. Units built by
			// a later initializer do not take on this value.
			set {
				foreach (var unitController in unitControllerMap.Values) {
					unitController.IsLongTapIconEnabled = value;
				}
			}
		}

		[SerializeField]
		GameObject deckUnitPrefab;
		/// <summary>
		/// Keyed by unit ID. It stays null until an initializer coroutine runs, so every method
		/// that reads it must not be called before initialization starts.
		/// </summary>
		IDictionary<byte, UnitController> unitControllerMap;

		void Awake()
		{
			// Both this object and the unit prefab must carry a UIWidget before any unit is
			// instantiated.
			Validator.HasComponent<UIWidget>(gameObject);
			Validator.HasComponent<UIWidget>(deckUnitPrefab);
		}

		/// <summary>
		/// 初期化を行うイテレータを取得する。
		/// </summary>
		/// <param name="resourceCache">リソースのコレクション</param>
		/// <param name="deckModel">対象のデッキモデル</param>
		/// <param name="detailLabelTimer">スキル説明ラベルが出現してる残り時間を返す関数</param>
		/// <param name="timeLine">時間管理モデル</param>
		public IEnumerator GetInitializer(IResourceCache resourceCache,
			IDeck<UserDeckUnitModel, IOrganizedUserCharacter, IUserCharacter> deckModel,
			uint maxCost,
			TimeLine timeLine,
			Func<SwitchingTimingInfo> detailLabelTimer = null)
		{
			// The model is assigned before the first yield, so DeckModel can be read while loading
			// is still in progress.
			DeckModel = deckModel;

			// The shared prefabs are loaded before any unit is built, because building a unit
			// depends on them.
			yield return StartCoroutine(StatusLabel.LoadPrefab(resourceCache));
			yield return StartCoroutine(UserDeckCharacterController.LoadPrefab(resourceCache));

			// Creating a new map discards any units from an earlier run without destroying their
			// GameObjects.
			unitControllerMap = new Dictionary<byte, UnitController>(5);

			foreach (var unitID in deckModel.UnitIds)
			{
				var unitGameObject = Instantiate(deckUnitPrefab) as GameObject;

				var unit = unitGameObject.GetComponent<UnitController>();
				// The unit is registered before its own initializer yields, so lookups by ID
				// succeed during loading. Add throws if UnitIds contains the same ID twice.
				unitControllerMap.Add(unitID, unit);

				var model = deckModel.GetDeckUnit(unitID);
				// Units are initialized one at a time, in UnitIds order. Each one finishes before
				// the next is instantiated.
				yield return StartCoroutine(unit.GetInitializer(resourceCache, model, maxCost, timeLine, detailLabelTimer));

				// The unit is parented to the deck and placed at its computed position.
				var pos = GetUnitPosition(unitID);
				unitGameObject.transform.parent = transform;
				unitGameObject.transform.localScale = deckUnitPrefab.transform.localScale;
				unitGameObject.transform.localPosition = pos;
				unit.Pivot = UIWidget.Pivot.Center;
				// Every child input event is routed through this controller, which adds itself as
				// the first argument before re-raising it.
				unit.SetActionEventDelegate(ChildCharacterTapped,
					ChildCharacterLongTapped,
					ChildCharacterBeginSwipe,
					ChildCharacterDragStarted,
					ChildCharacterDragging,
					ChildCharacterPress,
					ChildCharacterDropped);
			}

			yield break;
		}

		/// <summary>
		/// 数人の制限付き初期化を行うイテレータを取得する。
		/// </summary>
		/// <param name="resourceCache">リソースのコレクション</param>
		/// <param name="deckModel">対象のデッキモデル</param>
		/// <param name="detailLabelTimer">スキル説明ラベルが出現してる残り時間を返す関数</param>
		/// <param name="timeLine">時間管理モデル</param>
		/// <param name="rarityCost">アタッカーを通常にしたいときにだけ入れる</param>
		public IEnumerator LimitedGetInitializer(IResourceCache resourceCache,
			IDeck<UserDeckUnitModel, IOrganizedUserCharacter, IUserCharacter> deckModel,
			uint maxCost,
			TimeLine timeLine,
			Func<SwitchingTimingInfo> detailLabelTimer = null,
			uint? rarityCost = null)
		{
			// Same sequence as GetInitializer. The only difference is that rarityCost is passed
			// down to each unit.
			DeckModel = deckModel;

			yield return StartCoroutine(StatusLabel.LoadPrefab(resourceCache));
			yield return StartCoroutine(UserDeckCharacterController.LoadPrefab(resourceCache));

			unitControllerMap = new Dictionary<byte, UnitController>(5);

			// Each unit is registered in the map before its yield, for the same reason as in
			// GetInitializer.
			foreach (var unitID in deckModel.UnitIds) {
				var unitGameObject = Instantiate(deckUnitPrefab) as GameObject;

				var unit = unitGameObject.GetComponent<UnitController>();
				unitControllerMap.Add(unitID, unit);

				var model = deckModel.GetDeckUnit(unitID);
				yield return StartCoroutine(unit.GetInitializer(
					resourceCache, model, maxCost, timeLine, detailLabelTimer, rarityCost));

				var pos = GetUnitPosition(unitID);
				unitGameObject.transform.parent = transform;
				unitGameObject.transform.localScale = deckUnitPrefab.transform.localScale;
				unitGameObject.transform.localPosition = pos;
				unit.Pivot = UIWidget.Pivot.Center;
				unit.SetActionEventDelegate(ChildCharacterTapped,
					ChildCharacterLongTapped,
					ChildCharacterBeginSwipe,
					ChildCharacterDragStarted,
					ChildCharacterDragging,
					ChildCharacterPress,
					ChildCharacterDropped);
			}
			yield break;
		}

		public void UpdateUserCharacter() {
			foreach(var unitController in unitControllerMap.Values)
			{
				// The cost label is redrawn after the character update, so it reflects the new
				// character data.
				unitController.UpdateUserCharacter();
				unitController.UpdateCostLabel();
			}
		}

		/// <summary>
		/// コストラベルの再描画を行う
		/// </summary>
		public void UpdateCostLabel() {
			foreach (var unitController in unitControllerMap.Values)
			{
				unitController.UpdateCostLabel();
			}
		}

		/// <summary>
		/// 全インスタンスに対して処理を行う
		/// </summary>
		public void ForEachUnitAndCharacter(Action<UnitController, UserDeckCharacterController> each)
		{
			// This walks DeckModel.UnitIds rather than the map, so units are visited in deck
			// order. The indexer throws for any ID that has no unit yet, for example while
			// initialization is still partway through.
			foreach (var unitID in DeckModel.UnitIds)
			{
				var unitController = unitControllerMap[unitID];
				if (unitController == null) {
					continue;
				}
				unitController.ForEachCharacter((slotID, characterController) => {
					each(unitController, characterController);
				});
			}
		}

		/// <summary>
		/// ユニットのみ、全インスタンスに対して処理を行う
		/// </summary>
		public void ForEachUnit(Action<UnitController> each)
		{
			// Same ordering and missing-key behavior as ForEachUnitAndCharacter.
			foreach (var unitID in DeckModel.UnitIds)
			{
				var unitController = unitControllerMap[unitID];
				if (unitController == null) {
					continue;
				}
				each(unitController);
			}
		}

		/// <summary>
		/// The units, keyed by their unit ID written as text; a new map each read, empty before the
		/// units are built.
		/// </summary>
		public IDictionary<string, UnitController> UnitControllerMap {
			get {
				var map = new Dictionary<string, UnitController>();
				if (unitControllerMap != null) {
					foreach (var pair in unitControllerMap) {
						map[pair.Key.ToString()] = pair.Value;
					}
				}
				return map;
			}
		}

		/// <summary>
		/// Sets the deck that InitializeIterator builds.
		/// </summary>
		public void SetDeck(UserDeckModel deckModel)
		{
			DeckModel = deckModel;
		}

		/// <summary>
		/// Builds the deck set by SetDeck as GetInitializer does, with the user's deck cost limit
		/// and a time line of its own, hands the character events on to tapped, press and
		/// longTapped, then calls unitCreated for each unit and characterCreated for each character.
		/// It ends only when the build has ended, also when the caller steps it by hand.
		/// Nothing in the project shows what the dummy character or a press or long tap on a whole
		/// unit does: dummyCharacter, unitPress and unitLongTap are not read.
		/// </summary>
		public IEnumerator InitializeIterator(IResourceCache resourceCache,
			IUserCharacter dummyCharacter,
			Action<UnitController, bool> unitPress,
			Action<UnitController> unitLongTap,
			Action<BaseController, UnitController, UserDeckCharacterController> tapped,
			Action<BaseController, UnitController, UserDeckCharacterController, bool> press,
			Action<BaseController, UnitController, UserDeckCharacterController> longTapped,
			Action<UnitController> unitCreated,
			Action<UnitController, UserDeckCharacterController> characterCreated)
		{
			CharacterTapped += tapped;
			CharacterPress += press;
			CharacterLongTapped += longTapped;
			bool isBuilt = false;
			StartCoroutine(Enumerator.GetSerialized(new List<IEnumerator> {
				GetInitializer(resourceCache, DeckModel, (uint)Model.ModelFacade.Get<Model.UserModel>().DeckCostMax, new TimeLine()),
				Enumerator.GetCallbackEnumerator(() => isBuilt = true) }));
			while (!isBuilt) {
				yield return null;
			}
			ForEachUnit(unitCreated);
			ForEachUnitAndCharacter(characterCreated);
		}

		/// <summary>
		/// The handler InitializeIterator takes for a press on a whole unit. Nothing in the project
		/// shows what such a press does, so it does nothing.
		/// </summary>
		public void OnUnitPress(UnitController unitController, bool isPressed)
		{
		}

		/// <summary>
		/// The handler InitializeIterator takes for a long tap on a whole unit. Nothing in the
		/// project shows what such a long tap does, so it does nothing.
		/// </summary>
		public void OnUnitLongTap(UnitController unitController)
		{
		}

		/// <summary>
		/// Told whether the deck is within the cost limit and whether it is hidden by cost. Nothing
		/// in the project shows what an unusable deck or unit looks like (UnitController.IsLocked
		/// is not derived from it), so the values are not read.
		/// </summary>
		public void SetUsable(byte deckID, byte unitID, bool isWithinCost, bool isHiddenByCost)
		{
		}

		public UnitController GetUnitController(byte unitID)
		{
			// Throws KeyNotFoundException for an unknown unitID.
			return unitControllerMap[unitID];
		}

		/// <summary>
		/// 全ての丸印アニメーションを次のアニメフレームから自動で再生されるようにする
		/// </summary>
		public void SyncAllMarkAnimation()
		{
			foreach (var unitController in unitControllerMap.Values) {
				unitController.SyncAllMarkAnimation();
			}
		}

		/// <summary>
		/// 丸印のタイミング修正を行う
		/// </summary>
		public void SyncMarkSpriteTiming()
		{
			foreach (var unitController in unitControllerMap.Values) {
				// A null check here skips units whose Unity object has been destroyed.
				if (unitController == null) {
					continue;
				}
				unitController.SyncMarkSpriteTiming();
			}
		}

		/// <summary>
		/// スキル説明ラベルのタイミング修正を行う
		/// </summary>
		public void SyncDetailLabelTiming()
		{
			foreach (var unitController in unitControllerMap.Values) {
				if (unitController == null) {
					continue;
				}
				unitController.SyncDetailLabelTiming();
			}
		}

		/// <summary>
		/// チュートリアル用にキャラクターのコライダーを登録する
		/// </summary>
		public void RegisterUnitColliderForTutorial(byte unitID)
		{
			// The tutorial always registers slot 3 of the chosen unit.
			byte slotID = 3;
			if (unitControllerMap.ContainsKey(unitID)) {
				unitControllerMap[unitID].RegisterCharacterColliderForTutorial(slotID);
			} else {
				// An unknown unitID is reported with an explicit exception instead of being
				// ignored.
				throw new KeyNotFoundException("unitID:" + unitID + "is invalid");
			}
		}

		/// <summary>
		/// The unit's place in this widget: units stacked from the top and centered, with even
		/// gaps, as the special feature deck base lays its units out.
		/// </summary>
		Vector3 GetUnitPosition(byte unitID)
		{
			var size = deckUnitPrefab.GetComponent<UIWidget>();
			var widget = GetComponent<UIWidget>();
			var count = DeckModel.UnitIds.Count;
			var yGap = (widget.height - size.height * count) / (count + 1);
			var index = DeckModel.UnitIds.IndexOf(unitID);
			return new Vector3((widget.width - size.width) / 2, -yGap - index * (yGap + size.height), 0);
		}

		/// <summary>
		/// 子要素がタップされたときにイベントを叩く
		/// </summary>
		void ChildCharacterTapped(UnitController unitController,
			UserDeckCharacterController characterController)
		{
			CharacterTapped(this, unitController, characterController);
		}

		/// <summary>
		/// 子要素が長押しされたときにイベントを叩く
		/// </summary>
		void ChildCharacterLongTapped(UnitController unitController,
			UserDeckCharacterController characterController)
		{
			CharacterLongTapped(this, unitController, characterController);
		}

		/// <summary>
		/// 子要素をスワイプしたときにイベントを叩く
		/// </summary>
		void ChildCharacterBeginSwipe(UnitController unitController,
			UserDeckCharacterController characterController)
		{
			CharacterBeginSwipe(this, unitController, characterController);
		}

		/// <summary>
		/// 子要素のドラッグが始まったときにイベントを叩く
		/// </summary>
		void ChildCharacterDragStarted(UnitController unitController,
			UserDeckCharacterController characterController)
		{
			CharacterDragStarted(this, unitController, characterController);
		}

		/// <summary>
		/// 子要素をドラッグ中にイベントを叩く
		/// </summary>
		void ChildCharacterDragging(UnitController unitController,
			UserDeckCharacterController characterController, Vector2 delta)
		{
			CharacterDragging(this, unitController, characterController, delta);
		}

		/// <summary>
		/// 子要素が押されたときにイベントを叩く
		/// </summary>
		void ChildCharacterPress(UnitController unitController,
			UserDeckCharacterController characterController,
			bool isPressed)
		{
			CharacterPress(this, unitController, characterController, isPressed);
		}


		/// <summary>
		/// 子要素がドロップされたときにイベントを叩く
		/// </summary>
		void ChildCharacterDropped(UnitController unitController,
			UserDeckCharacterController characterController,
			GameObject dropped)
		{
			CharacterDropped(this, unitController, characterController, dropped);
		}
	}
}
