/*
 * Runs an auto-rotating carousel of featured characters for the selected portal banner class, with
 * a row of page indicators. Item objects are spawned once per class and kept hidden under a cache
 * parent. Each time In is entered, a new scroll view is spawned, the current class's items are
 * handed to it, and the indicators are rebuilt. Wait counts time and starts an automatic scroll.
 * Pressing or dragging an item enters Scroll as a user drag. The scroll view's callback moves the
 * highlight and returns to Wait. Initialize(Transform) must run first, and PortalBannerEntry must
 * be set before Launch or a switch enters In.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Gacha;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	public class GachaTopFeatureCharacter : GachaStateMachineObjectBase<GachaTopFeatureCharacter, GachaTopFeatureCharacter.State>, IGachaTopObject
	{
		[SerializeField] private float autoSwipeInterval;
		[SerializeField] private AnimationObject pageNumParent;
		[SerializeField] private float pageNumFadeDuration;
		[SerializeField] private int pageNumPosxInterval;
		[SerializeField] private GameObject prefabFeatureCharacterScrollView;
		[SerializeField] private GameObject prefabFeatureCharacterItem;
		[SerializeField] private Transform cachedParentFeatureCharacterItem;
		[SerializeField] private GameObject prefabPageNum;
		[SerializeField] private Transform parentPageNum;
		[SerializeField] private GameObject prefabCharaDetail;

		private GachaModel gachaModel;
		private Transform anchorTransform;
		private GachaTopFeatureCharacterScrollView scrollViewController;

		/// <summary>
		/// Keyed by banner Class. Each list holds that class's item objects in feature order, and
		/// an item's position in the list is its page index.
		/// </summary>
		private Dictionary<uint, List<GameObject>> itemDictionary = new Dictionary<uint, List<GameObject>>();
		/// <summary>
		/// Separates an automatic rotation from a user drag while in Scroll. IsDragging and
		/// CloseCenteredItem depend on it.
		/// </summary>
		private bool isAutoScrolling;
		/// <summary>
		/// Index into pageNumList of the highlighted indicator.
		/// </summary>
		private int currentPageNum;
		private List<GameObject> pageNumObj = new List<GameObject>();
		private List<GachaTopFeatureCharacterPageNum> pageNumList = new List<GachaTopFeatureCharacterPageNum>();
		private GameObject charaDetailObj;

		public enum State
		{
			In,
			Wait,
			Out,
			Switch,
			Scroll,
			Detail,
			Stop,
		}

		public GachaTopController GachaTopCtrl { get; set; }
		public GachaPortalBannerMasterEntry PortalBannerEntry { get; set; }
		public bool IsSwitching { get; set; }
		public bool IsDragging
		{
			get
			{
				// True only for a scroll started by pressing or dragging an item, not one started
				// by the Wait timer.
				return IsCurrentState(State.Scroll) && !this.isAutoScrolling;
			}
		}

		#region 初期化

		/// <summary>
		/// Builds the state machine without entering a state; Launch enters In.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			this.stateList.Add(new StateIn());
			this.stateList.Add(new StateWait());
			this.stateList.Add(new StateOut());
			this.stateList.Add(new StateSwitch());
			this.stateList.Add(new StateScroll());
			this.stateList.Add(new StateDetail());
			this.stateList.Add(new StateStop());
			this.stateMachine = new StateMachine<GachaTopFeatureCharacter>(this);
		}

		/// <summary>
		/// If no banner list is returned, it exits before building the state machine. Classes that
		/// appear more than once share one item list.
		/// </summary>
		public void Initialize(Transform anchorTransform)
		{
			this.anchorTransform = anchorTransform;
			this.gachaModel = ModelFacade.Get<GachaModel>();

			List<GachaPortalBannerMasterEntry> gachaPortalBannerMasterEntrySet = this.gachaModel.GetValidPeriodPortalBanner();
			if (gachaPortalBannerMasterEntrySet == null)
			{
				return;
			}

			foreach (var entry in gachaPortalBannerMasterEntrySet)
			{
				if (!this.itemDictionary.ContainsKey(entry.Class)) this.itemDictionary.Add(entry.Class, new List<GameObject>());
			}

			SpawnScrollItem();

			Initialize();
		}

		#endregion 初期化

		#region プレハブの生成

		private void SpawnScrollView()
		{
			// A fresh scroll view is spawned on every entry to In. SwitchSceneType and Out destroy
			// it again.
			var obj = GachaUITools.SpawnPrefab(this.prefabFeatureCharacterScrollView, gameObject.transform);
			this.scrollViewController = obj.GetComponent<GachaTopFeatureCharacterScrollView>();
			// Called back by the scroll view. It moves the highlight from the old indicator to the
			// centered item, then resumes Wait unless a state listed below must stay in control.
			this.scrollViewController.Initialize(this.anchorTransform, () => {
				DisablePageNumHighlight();
				HighlightCurrentPageNum();

				//キャラ詳細画面からの復帰の場合は再度スクロールビューを生成するので、
				//復帰の瞬間にStateWaitに移行して回転を再開してしまうことへの対策として以下入れています
				//なお、StateWaitへの移行は本来、回転処理終了をトリガーに成されている。
				if (!IsCurrentState(State.In) && !IsCurrentState(State.Detail) && !IsCurrentState(State.Stop) && !IsCurrentState(State.Out))
				{
					ChangeState(State.Wait);
				}
			});
		}

		private void SpawnScrollItem()
		{
			// Classes whose list already has items are skipped, so repeated calls do not spawn
			// duplicates.
			List<GachaPortalBannerMasterEntry> gachaPortalBannerMasterEntrySet = this.gachaModel.GetValidPeriodPortalBanner();
			foreach (var entry in gachaPortalBannerMasterEntrySet)
			{
				if (this.itemDictionary[entry.Class].Count > 0) continue;
				List<GachaFeatureCharacterMasterEntry> featureCharaSet = this.gachaModel.GetShowFeatureCharacter(entry.Class);
				for (int i = 0; i < featureCharaSet.Count; i++)
				{
					GachaFeatureCharacterMasterEntry featureChara = featureCharaSet[i];
					var obj = GachaUITools.SpawnPrefab(this.prefabFeatureCharacterItem, this.cachedParentFeatureCharacterItem);
					var controller = obj.GetComponent<GachaTopFeatureCharacterItem>();
					controller.Initialize(featureChara);
					// A press and a drag both enter Scroll with the auto flag cleared, which makes
					// IsDragging true.
					controller.OnPressAction = () => {
						//ドラッグを開始させる
						ChangeState(State.Scroll);
						this.isAutoScrolling = false;
					};
					controller.OnDragAction = () => {

						//ドラッグを開始させる
						ChangeState(State.Scroll);
						this.isAutoScrolling = false;
					};
					controller.OnCharaDetailButtonClickAction = (characterID) => {
						SpawnCharacterDetail(characterID);
					};
					this.itemDictionary[entry.Class].Add(obj);
					// Items stay hidden until ShowCurrentSceneItem activates them for the current
					// class.
					obj.SetActive(false);
				}
			}
		}

		private void SpawnPageNum()
		{
			//表示中あるいは表示されるべきページネーションを消去する
			foreach (var obj in this.pageNumObj)
			{
				Destroy(obj);
			}
			this.pageNumObj.Clear();
			this.pageNumList.Clear();

			//現在地を0に初期化する
			this.currentPageNum = 0;

			//生成
			for (uint i = 0; i < this.itemDictionary[this.PortalBannerEntry.Class].Count; i++)
			{
				// One indicator is spawned per item of the current class, numbered from 1 and
				// starting in the disabled look.
				var obj = GachaUITools.SpawnPrefab(this.prefabPageNum, this.parentPageNum);
				var controller = obj.GetComponent<GachaTopFeatureCharacterPageNum>();
				controller.SetNum(i + 1);
				controller.Disable(true);
				this.pageNumObj.Add(obj);
				this.pageNumList.Add(controller);
			}

			//配置
			//ページネーションは中央を0地点とし左右に分けて配置する
			//ページネーションの数が偶数の場合は左右にページネーションが1つ以上あるので、1つ目のページネーションの座標は0から少しずれた場所にある
			//奇数の場合は0に1つ目のページネーションが来る
			bool isEven = 0 == this.pageNumObj.Count % 2;
			// Width of the first indicator's sprite, or 0 when there are no indicators.
			int pageNumWidth = (this.pageNumObj.Count == 0 ? 0 : this.pageNumObj[0].GetComponentInChildren<UISprite>().width);
			int offsetX = 0;
			int unitCount = this.pageNumObj.Count / 2;
			if (isEven)
			{
				offsetX -= (pageNumWidth + this.pageNumPosxInterval) / 2 + (unitCount - 1) * (pageNumWidth + this.pageNumPosxInterval);
			}
			else
			{
				offsetX -= unitCount * (pageNumWidth + this.pageNumPosxInterval);
			}

			for (int i = 0; i < this.pageNumObj.Count; i++)
			{
				this.pageNumObj[i].transform.localPosition = new Vector3(offsetX + i * (pageNumWidth + this.pageNumPosxInterval), 0);
			}

			this.pageNumParent.Initialize();
		}

		#endregion プレハブの生成

		#region UIのアクション

		private void HighlightCurrentPageNum()
		{
			// An index of -1, meaning the centered object is not in this class's list, keeps the
			// previous currentPageNum.
			int index = this.itemDictionary[this.PortalBannerEntry.Class].FindIndex(obj => {
				return obj == this.scrollViewController.CenteredObject;
			});

			if (index != -1)
			{
				this.currentPageNum = index;
			}

			// Guards against a page index beyond the indicators, for example when the class has no
			// items.
			if (this.pageNumList.Count > this.currentPageNum)
			{
				//Highlightは使わない
				this.pageNumList[this.currentPageNum].Enable(false);
			}
		}

		private void DisablePageNumHighlight()
		{
			if (this.pageNumList.Count > this.currentPageNum)
			{
				this.pageNumList[this.currentPageNum].Disable(false);
			}
		}

		#endregion UIのアクション

		#region 状態クラス操作

		public override void Close()
		{
			ChangeState(State.Out);
		}

		public void Wait()
		{
			ChangeState(State.Wait);
		}

		public void Stop()
		{
			ChangeState(State.Stop);
		}

		public void SwitchSceneType(GachaPortalBannerMasterEntry nextPortalBannerEntry)
		{
			// The new entry is stored at once, so the In state entered from the close callback
			// shows the new class, while the cleanup still targets the previous one.
			GachaPortalBannerMasterEntry prevPortalBannerEntry = this.PortalBannerEntry;
			this.PortalBannerEntry = nextPortalBannerEntry;

			System.Action action = () => {
				DisableItems(prevPortalBannerEntry.Class);
				Destroy(this.scrollViewController.gameObject);
				ChangeState(State.In);
			};
			CloseCenteredItem(action, prevPortalBannerEntry.Class);
			HidePageNum();

			// Switch disables buttons until the close callback re-enters In.
			ChangeState(State.Switch);
		}

		private void DisableItems(uint gachaClass)
		{
			foreach (var obj in this.itemDictionary[gachaClass])
			{
				//アンカーから外す
				obj.transform.parent = this.cachedParentFeatureCharacterItem;
				obj.SetActive(false);

				//座標を0に戻す
				obj.transform.localPosition = Vector3.zero;
			}
		}

		public void Launch()
		{
			ChangeState(State.In);
		}

		#endregion 状態クラス操作

		#region ユーティリティ

		/// <summary>
		/// During an automatic rotation the next item is passed along with the callback. Example:
		/// with 3 items and index 2 centered, item 0 is passed. A centered object that is not found
		/// gives -1 + 1 = 0.
		/// </summary>
		private void CloseCenteredItem(System.Action callback, uint gachaClass)
		{
			//オートスクロール中だったら、次の名前表示から画面外に消去するので、切り替え前は画面内にあるものを消去
			//オートスクロールでなければ、中央に位置するものを消去
			if (!this.isAutoScrolling)
			{
				this.scrollViewController.CloseCenteredItem(callback, null);
			}
			else
			{
				int index = this.itemDictionary[gachaClass].FindIndex(obj => {
					return obj == this.scrollViewController.CenteredObject;
				});
				index++;
				if (index >= this.itemDictionary[gachaClass].Count)
				{
					index = 0;
				}
				scrollViewController.CloseCenteredItem(callback, this.itemDictionary[gachaClass][index]);
			}
		}

		private void ShowCurrentSceneItem()
		{
			for (int i = 0; i < this.itemDictionary[this.PortalBannerEntry.Class].Count; i++)
			{
				GameObject obj = this.itemDictionary[this.PortalBannerEntry.Class][i];
				// Every item of the current class is activated and tied to the new scroll view's
				// anchor and ScrollView. Only items after the first are force-positioned.
				obj.SetActive(true);
				var controller = obj.GetComponent<GachaTopFeatureCharacterItem>();
				controller.SetAnchor(this.scrollViewController.AnchorPanelTransform);
				controller.SetScrollView(this.scrollViewController.ScrollView);
				controller.ScrollIn();

				if (i != 0)
				{
					controller.ForceSetPosition(true);
				}
			}

			// The scroll view receives the items in page order, matching the indicator numbering.
			this.scrollViewController.AddScrollItems(this.itemDictionary[this.PortalBannerEntry.Class].ToArray());
		}

		private void SpawnCharacterDetail(uint characterID)
		{
			var characterBuilder = new CharacterBuilder();
			CharacterModel characterModel = characterBuilder.BuildByCharacterID(characterID);

			//前面に表示
			this.charaDetailObj = GachaUITools.SpawnPrefab(this.prefabCharaDetail, HudManager.Filter.transform);
			UIMisc.ToForefront(this.charaDetailObj, false);

			uint flags = 0;
			flags |= 4u;
			flags |= 64u;
			CharacterDetailController controller = this.charaDetailObj.GetComponent<CharacterDetailController>();
			controller.IsUnloadTexture = false;
			// The combined flags value 68 is passed through unchanged.
			controller.Initialize(characterModel, flags);

			//状態遷移
			ChangeState(State.Detail);
		}

		private void ShowPageNum()
		{
			// Shows the indicator row with an alpha tween and a spring movement. HidePageNum runs
			// the same calls with false.
			this.pageNumParent.TweenAlpha(null, true, this.pageNumFadeDuration);
			this.pageNumParent.SpringPosition(null, true, 15f);
		}

		private void HidePageNum()
		{
			this.pageNumParent.TweenAlpha(null, false, this.pageNumFadeDuration);
			this.pageNumParent.SpringPosition(null, false, 15f);
		}

		#endregion ユーティリティ

		#region 状態クラス

		private class StateIn : State<GachaTopFeatureCharacter>
		{
			public override void Enter(GachaTopFeatureCharacter owner)
			{
				// The scroll view must exist before ShowCurrentSceneItem reads its anchor.
				// SpawnPageNum resets currentPageNum to 0 before the first highlight.
				owner.SpawnScrollView();
				owner.ShowCurrentSceneItem();
				owner.SpawnPageNum();
				owner.ShowPageNum();
				owner.HighlightCurrentPageNum();

				owner.ChangeState(State.Wait);
			}

			public override void Execute(GachaTopFeatureCharacter owner)
			{
			}

			public override void Exit(GachaTopFeatureCharacter owner)
			{
			}
		}

		private class StateWait : State<GachaTopFeatureCharacter>
		{
			/// <summary>
			/// A timer per state instance, reset on each Enter, so every return to Wait restarts
			/// the countdown.
			/// </summary>
			private float autoSwipeTimer;

			public override void Enter(GachaTopFeatureCharacter owner)
			{
				owner.EnableAllButton(true);
				this.autoSwipeTimer = 0;
				owner.IsSwitching = false;
				owner.isAutoScrolling = false;
			}

			public override void Execute(GachaTopFeatureCharacter owner)
			{
				// A class with no items never auto-scrolls.
				if (owner.itemDictionary[owner.PortalBannerEntry.Class].Count == 0) return;

				this.autoSwipeTimer += Time.deltaTime;

				// Example: with a 5 second interval, the scroll starts on the first frame where
				// the accumulated deltaTime reaches 5.
				if (this.autoSwipeTimer >= owner.autoSwipeInterval)
				{
					owner.isAutoScrolling = true;
					// Out clears scrollViewController, so the scroll is skipped when no view
					// exists, but the state still changes.
					if (owner.scrollViewController != null)
					{
						owner.scrollViewController.Scroll();
					}
					owner.ChangeState(State.Scroll);
				}
			}

			public override void Exit(GachaTopFeatureCharacter owner)
			{
			}
		}

		private class StateOut : State<GachaTopFeatureCharacter>
		{
			public override void Enter(GachaTopFeatureCharacter owner)
			{
				// The cleanup runs only when the close finishes: the component is marked closed,
				// its items are hidden and parked, and the view is destroyed and its reference
				// cleared. Out has no exit of its own.
				owner.CloseCenteredItem(() => {
					owner.isClosed = true;
					owner.DisableItems(owner.PortalBannerEntry.Class);
					Destroy(owner.scrollViewController.gameObject);
					owner.scrollViewController = null;
				}, owner.PortalBannerEntry.Class);
				owner.HidePageNum();
				owner.isAutoScrolling = false;
				owner.EnableAllButton(false);
			}

			public override void Execute(GachaTopFeatureCharacter owner)
			{
			}

			public override void Exit(GachaTopFeatureCharacter owner)
			{
			}
		}

		private class StateSwitch : State<GachaTopFeatureCharacter>
		{
			public override void Enter(GachaTopFeatureCharacter owner)
			{
				owner.EnableAllButton(false);
			}

			public override void Execute(GachaTopFeatureCharacter owner)
			{
			}

			public override void Exit(GachaTopFeatureCharacter owner)
			{
			}
		}

		private class StateScroll : State<GachaTopFeatureCharacter>
		{
			/// <summary>
			/// No logic here. Leaving Scroll depends on the scroll view's callback returning to
			/// Wait.
			/// </summary>
			public override void Enter(GachaTopFeatureCharacter owner)
			{
			}

			public override void Execute(GachaTopFeatureCharacter owner)
			{
			}

			public override void Exit(GachaTopFeatureCharacter owner)
			{
			}
		}

		private class StateDetail : State<GachaTopFeatureCharacter>
		{
			public override void Enter(GachaTopFeatureCharacter owner)
			{
			}

			public override void Execute(GachaTopFeatureCharacter owner)
			{
				// Unity reports a destroyed object as equal to null, so closing the detail screen
				// resumes Wait.
				if (owner.charaDetailObj == null)
				{
					owner.ChangeState(State.Wait);
				}
			}

			public override void Exit(GachaTopFeatureCharacter owner)
			{
			}
		}

		private class StateStop : State<GachaTopFeatureCharacter>
		{
			public override void Enter(GachaTopFeatureCharacter owner)
			{
				// Only clears the auto flag. The scroll view callback does not leave Stop, so an
				// external Wait, Launch or switch call is needed.
				owner.isAutoScrolling = false;
			}

			public override void Execute(GachaTopFeatureCharacter owner)
			{
			}

			public override void Exit(GachaTopFeatureCharacter owner)
			{
			}
		}
		#endregion 状態クラス
	}
}
