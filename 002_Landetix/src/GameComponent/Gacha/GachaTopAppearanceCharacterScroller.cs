/*
 * Shows a gacha's appearance list as numbered pages of character cells, each with a drop rate.
 * Incoming entries are sorted, split into per-page lists, and the grid is filled from the current
 * page by a coroutine. A small state machine fades the list: In tweens and then moves to Wait.
 * TurnPage tweens and then moves to In, and the grid is rebuilt in TurnPage's Exit between the two
 * tweens. Page buttons and ResetScroller act only in Wait, so input is ignored while a tween is
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Gacha;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	public class GachaTopAppearanceCharacterScroller : GachaStateMachineObjectBase<GachaTopAppearanceCharacterScroller, GachaTopAppearanceCharacterScroller.State>
	{
		[SerializeField] private UIScrollView uiScrollView;
		[SerializeField] private UIScrollableGrid uiScrollableGrid;
		[SerializeField] private AnimationObject animationObj;
		[SerializeField] private GameObject notExistMessage;
		[SerializeField] private UIButton leftButton;
		[SerializeField] private UIButton rightButton;
		[SerializeField] private UILabel pageNumLabel;
		[SerializeField] private int itemNumPerPage;
		[SerializeField] private float fadeDuration;

		/// <summary>
		/// Sorted in place by SortCharacterData, so the caller's list is reordered too.
		/// </summary>
		private List<GachaItemSetRecordDaoEntry> characterData;
		private CurrencyType currencyType;
		/// <summary>
		/// When this is 0, every rate is left at 0 rather than divided.
		/// </summary>
		private uint totalWeight;

		/// <summary>
		/// Maps a zero-based page index to that page's items; it is rebuilt from scratch by
		/// ConstructCharacterIDDic.
		/// </summary>
		private Dictionary<int, List<ItemData>> characterDataDic = new Dictionary<int, List<ItemData>>();
		private int currentPage;
		private int pageNum;
		/// <summary>
		/// Item count on the final, partial page; 0 when the entry count is an exact multiple of
		/// itemNumPerPage.
		/// </summary>
		private int remnantItemNum;

		public enum State
		{
			In,
			Wait,
			TurnPage,
			Out
		}

		public class ItemData
		{
			public ItemData(uint characterID, double rate)
			{
				this.CharacterID = characterID;
				this.Rate = rate;
			}

			public uint CharacterID { get; private set; }
			public double Rate { get; private set; }
		}

		/**
		 * 状態基底クラスのサブクラス
		 * 初期化時 状態リストに登録される
		 */
		private class StateIn : State<GachaTopAppearanceCharacterScroller>
		{
			public override void Enter(GachaTopAppearanceCharacterScroller owner)
			{
				// Wait is entered only from this tween's completion callback, so buttons stay
				// inert until the tween ends.
				owner.animationObj.TweenAlpha(() => {
					owner.ChangeState(State.Wait);
				}, true, owner.fadeDuration);
			}

			public override void Execute(GachaTopAppearanceCharacterScroller owner)
			{

			}

			public override void Exit(GachaTopAppearanceCharacterScroller owner)
			{
			}
		}

		private class StateWait : State<GachaTopAppearanceCharacterScroller>
		{
			public override void Enter(GachaTopAppearanceCharacterScroller owner)
			{
			}

			public override void Execute(GachaTopAppearanceCharacterScroller owner)
			{

			}

			public override void Exit(GachaTopAppearanceCharacterScroller owner)
			{

			}
		}

		private class StateTurnPage : State<GachaTopAppearanceCharacterScroller>
		{
			public override void Enter(GachaTopAppearanceCharacterScroller owner)
			{
				// Changing to In runs this state's Exit first, so the page rebuild happens after
				// this tween and before In's tween starts.
				owner.animationObj.TweenAlpha(() => {
					owner.ChangeState(State.In);
				}, false, owner.fadeDuration);
			}

			public override void Execute(GachaTopAppearanceCharacterScroller owner)
			{
			}

			public override void Exit(GachaTopAppearanceCharacterScroller owner)
			{
				// Empties the grid now, because the coroutine started below assigns the new page
				// contents only one frame later.
				owner.uiScrollableGrid.Contents = new List<IScrollableGridContent>();

				owner.InitScrollaleGrid();
				// The coroutine has not assigned anything yet because it yields before building,
				// so this applies the empty list just set.
				owner.uiScrollableGrid.UpdateContentsImmediately();
				owner.notExistMessage.SetActive(owner.characterData.Count == 0);

				owner.UpdatePageNum();
				owner.UpdateButtonStatus();
			}
		}

		private class StateOut : State<GachaTopAppearanceCharacterScroller>
		{
			public override void Enter(GachaTopAppearanceCharacterScroller owner)
			{
				owner.animationObj.TweenAlpha(() => {
					// Uses a fixed 0.25 second tween instead of fadeDuration and returns to Wait
					// afterwards.
					owner.ChangeState(State.Wait);
				}, false, 0.25f);
			}

			public override void Execute(GachaTopAppearanceCharacterScroller owner)
			{
			}

			public override void Exit(GachaTopAppearanceCharacterScroller owner)
			{
			}
		}

		public GachaTopAppearanceCharacterScroller() : base()
		{}

		/**
		 * 初期化
		 */
		public override void Initialize()
		{
			// States are added in the same order as the State enum. ChangeState(State.In) then
			// starts the first tween.
			base.Initialize();

			this.stateList.Add(new StateIn());
			this.stateList.Add(new StateWait());
			this.stateList.Add(new StateTurnPage());
			this.stateList.Add(new StateOut());
			this.stateMachine = new StateMachine<GachaTopAppearanceCharacterScroller>(this);

			ChangeState(State.In);
		}

		/// <summary>
		/// The data, pages and grid are prepared before the parameterless Initialize builds the
		/// state machine, so the In tween shows a list that is already filled.
		/// </summary>
		public void Initialize(List<GachaItemSetRecordDaoEntry> characterData, CurrencyType currencyType, uint totalWeight = 0)
		{
			this.characterData = characterData;
			this.currencyType = currencyType;
			this.totalWeight = totalWeight;

			SortCharacterData();
			ConstructCharacterIDDic();
			InitScrollaleGrid();
			notExistMessage.SetActive(this.characterData.Count == 0);

			UpdatePageNum();
			UpdateButtonStatus();

			Initialize();
		}

		/// <summary>
		/// Returns false and changes nothing unless idle in Wait. On success it goes back to page
		/// 0, because ConstructCharacterIDDic resets currentPage.
		/// </summary>
		public bool ResetScroller(List<GachaItemSetRecordDaoEntry> characterData)
		{
			if (!IsCurrentState(State.Wait)) return false;

			this.characterData = characterData;
			SortCharacterData();
			ConstructCharacterIDDic();

			ChangeState(State.TurnPage);

			return true;
		}

		private void SortCharacterData()
		{
			// Highest CharacterID first.
			this.characterData.Sort((entryA, entryB) => {
				return entryB.CharacterID.CompareTo(entryA.CharacterID);
			});

			// For ticket currency the list is sorted again, by Weight, highest first.
			if (this.currencyType == CurrencyType.Ticket)
			{
				this.characterData.Sort((entryA, entryB) => {
					return entryB.Weight.CompareTo(entryA.Weight);
				});
			}
		}

		private void ConstructCharacterIDDic()
		{
			this.characterDataDic.Clear();
			this.currentPage = 0;
			this.pageNum = 0;
			this.remnantItemNum = 0;

			// itemNumPerPage must be positive. Example: 23 entries at 10 per page gives 2 full
			// pages and a remainder of 3, so pageNum becomes 3.
			this.pageNum = (int)this.characterData.Count / this.itemNumPerPage;
			this.remnantItemNum = (int)this.characterData.Count % this.itemNumPerPage;
			if (this.remnantItemNum > 0) this.pageNum++;

			for (int pageID = 0; pageID < this.pageNum; pageID++)
			{
				this.characterDataDic.Add(pageID, new List<ItemData>());
				int loopCount = this.itemNumPerPage;
				if (pageID == this.pageNum - 1 && this.remnantItemNum > 0) loopCount = this.remnantItemNum;
				for (int i = 0; i < loopCount; i++)
				{
					// Flat index of this item: page 2, slot 0 with 10 per page reads entry 20.
					GachaItemSetRecordDaoEntry entry = this.characterData[pageID * this.itemNumPerPage + i];
					double rate = 0;

					if (this.totalWeight > 0)
					{
						// Percentage of the total weight. Example: weight 25 of 1000 gives 2.5.
						// The result is rounded to 4 decimals, with midpoints rounded away from
						// zero.
						rate = ((double)entry.Weight / (double)this.totalWeight) * 100.0d;
						rate = System.Math.Round(rate, 4, System.MidpointRounding.AwayFromZero);
					}

					this.characterDataDic[pageID].Add(new ItemData(entry.CharacterID, rate));
				}
			}
		}

		/**
		 * UIScroolableGridの初期化
		 */
		private void InitScrollaleGrid()
		{
			StartCoroutine(InitScrollaleGridCoroutine());
		}

		/// <summary>
		/// Reads currentPage when it resumes one frame later, so the page must already be set when
		/// the coroutine is started.
		/// </summary>
		private IEnumerator InitScrollaleGridCoroutine()
		{
			yield return null;
			var contents = new List<IScrollableGridContent>();
			// With no data the dictionary is empty, and the grid gets an empty list.
			if (this.characterDataDic.Count > 0)
			{
				for (int i = 0; i < this.characterDataDic[this.currentPage].Count; i++)
				{
					var content = new GachaTopAppearanceCharacterGridContent(this.characterDataDic[this.currentPage][i]);
					contents.Add(content);
				}
			}
			this.uiScrollableGrid.Contents = contents;

			yield return null;
			this.uiScrollView.ResetPosition();
		}

		/**
		 * ページ数の更新
		 */
		private void UpdatePageNum()
		{
			this.pageNumLabel.gameObject.SetActive(this.characterData.Count > 0);
			if (this.characterData.Count == 0)
			{
				return;
			}
			// Shows a 1-based page number. Example: page index 1 of 3 is passed as 2 and 3.
			this.pageNumLabel.text = Text.Get("fraction", this.currentPage + 1, this.pageNum);
		}

		/**
		 * ボタンの表示の更新
		 */
		private void UpdateButtonStatus()
		{
			if (this.characterData.Count == 0)
			{
				this.leftButton.gameObject.SetActive(false);
				this.rightButton.gameObject.SetActive(false);
				return;
			}

			// With a single page both buttons are hidden, since page 0 is also the last page.
			this.leftButton.gameObject.SetActive(this.currentPage != 0);
			this.rightButton.gameObject.SetActive(this.currentPage != this.pageNum - 1);
		}

		/**
		 * ページ送りボタン押下
		 */
		public void OnLeftButtonClick()
		{
			if (!IsCurrentState(State.Wait))
			{
				return;
			}
			// Nothing checks the range here. Staying in bounds depends on UpdateButtonStatus
			// hiding the button on the first page.
			this.currentPage--;
			ChangeState(State.TurnPage);
		}

		public void OnRightButtonClick()
		{
			if (!IsCurrentState(State.Wait))
			{
				return;
			}
			// Likewise relies on the right button being hidden on the last page.
			this.currentPage++;
			ChangeState(State.TurnPage);
		}
	}
}
