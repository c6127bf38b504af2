/*
 * Shows the rank-decided notice in rank match. The notice has one of three grade panels, chosen by
 * the grade category, up to three reward item icons, a fixed message and a particle effect. Setup
 * fills Grade, GradeName, Category and the parallel item and count lists, either from master
 * entries passed in or by looking them up from a grade and an event ID. Open calls Rebuild to push
 * that data into the widgets, registers with HistoryManager for back-key notices and starts the
 * in-animation. Close plays the out-animation and then unregisters, so Open and Close are meant to
 * be called as a pair.
 */
using TeldaRel.Localize;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.Model.RankMatch;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcDecideRankController : GameBehaviour, IBackKeyAcceptable
	{
		/// <summary>
		/// The three grade panels; Rebuild turns on only the one that matches Category and hides
		/// the other two.
		/// </summary>
		[SerializeField]
		private RmcDecideRankGradeNoticeController highGradeGUI;
		[SerializeField]
		private RmcDecideRankGradeNoticeController midGradeGUI;
		[SerializeField]
		private RmcDecideRankGradeNoticeController normalGradeGUI;

		/// <summary>
		/// Four icon slots for three layouts: one item uses the center slot, two items use left and
		/// right, and three or more use left, below and right.
		/// </summary>
		[SerializeField]
		private RmcLoginBonusItemIcon itemIconLeft;
		[SerializeField]
		private RmcLoginBonusItemIcon itemIconBelow;
		[SerializeField]
		private RmcLoginBonusItemIcon itemIconRight;
		[SerializeField]
		private RmcLoginBonusItemIcon itemIconCenter;
		[SerializeField]
		private UILabel message;
		/// <summary>
		/// Appended to a fixed effects folder path when SpawnEffect creates the effect.
		/// </summary>
		[SerializeField]
		private string effectPrefabName;
		/// <summary>
		/// Parent object under which the effect instance is created.
		/// </summary>
		[SerializeField]
		private GameObject effectOffset;

		/// <summary>
		/// Created on the first SpawnEffect and reused afterwards; HideEffect only deactivates it.
		/// </summary>
		private GameObject effectObject;

		/// <summary>
		/// Set to true when the open animation starts and to false only after the close animation
		/// ends, so it still reads true during the whole out-animation.
		/// </summary>
		private bool isOpen = false;

		/// <summary>
		/// Get/Set grade.
		/// </summary>
		public uint Grade { get; set; }

		/// <summary>
		/// Get/Set grade category.
		/// </summary>
		public GradeCategory Category { get; set; }

		/// <summary>
		/// Get/Set the name of the grade.
		/// </summary>
		public string GradeName { get; set; }

		/// <summary>
		/// Get/Set the item list.
		/// </summary>
		public List<IItem> ItemList { get; set; }

		/// <summary>
		/// Get/Set the item number list.
		/// </summary>
		public List<int> ItemNumList { get; set; }

		/// <summary>
		/// Get/Set whether this is open.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return this.isOpen;
			}
			set
			{
				this.isOpen = value;
			}
		}

		/// <summary>
		/// Setup this view data.
		/// </summary>
		/// <param name="entry">The target grade master entry.</param>
		/// <param name="rewardEntry">The target rank match reward master entry.</param>
		public void Setup(GradeMasterEntry entry, RankMatchRewardMasterEntry rewardEntry)
		{
			// If either entry is missing, the method returns before touching any property, so
			// values from an earlier Setup stay in place.
			if (entry == null || rewardEntry == null)
			{
				return;
			}

			List<IItem> itemList = new List<IItem>();
			List<int> itemNumList = new List<int>();
			// Expands the GradeBonus gift IDs into gift models. Each gift adds one item and one
			// amount at the same index, which keeps the two lists parallel for Rebuild.
			GiftBundleListModel giftBundleListModel = new GiftBundleListModelBuilder().BuildByGiftIDs(rewardEntry.GradeBonus);
			foreach (AbstractGiftModel giftModel in giftBundleListModel.GetGiftList())
			{
				itemList.Add(giftModel.ItemModel);
				itemNumList.Add((int)giftModel.Amount);
			}

			// The properties are assigned only after both lists are complete, so a view never
			// holds half-built lists from this call.
			this.Grade = entry.ID;
			this.GradeName = entry.Name;
			this.Category = entry.Category;
			this.ItemList = itemList;
			this.ItemNumList = itemNumList;
		}

		/// <summary>
		/// Setup this view data.
		/// </summary>
		/// <param name="grade">The target grade.</param>
		/// <param name="eventID">The target matching table ID.</param>
		public void Setup(uint grade, int eventID)
		{
			// Takes the first grade entry with this ID and the first reward entry that matches
			// both the event ID and the grade. The other overload ignores the call if either entry
			// is null.
			GradeMaster gradeMaster = TeldaRel.Transaction.Dao.GetInstance<GradeMaster>();
			GradeMasterEntry gradeEntry = gradeMaster.GetFirstMatchedEntry<GradeMasterEntry>(n => n.ID == grade);
			RankMatchRewardMaster rewardMaster = RankMatchRewardMaster.GetInstance<RankMatchRewardMaster>();
			RankMatchRewardMasterEntry rewardEntry = rewardMaster.GetFirstMatchedEntry<RankMatchRewardMasterEntry>(n => n.EventID == eventID && n.Grade == grade);
			this.Setup(gradeEntry, rewardEntry);
		}

		/// <summary>
		/// Open this GUI.
		/// </summary>
		public void Open()
		{
			// Rebuild runs first so the widgets already hold the new data when the in-animation
			// reveals them.
			this.Rebuild();

			// Back押下の通知を受け取る
			HistoryManager.PushBackableElem(this);

			// The coroutine is started by its method name as a string, so renaming OpenTransition
			// would stop this call from finding it.
			this.StartCoroutine("OpenTransition");
		}

		/// <summary>
		/// Close this GUI.
		/// </summary>
		public void Close()
		{
			// The out-animation hides the effect, clears IsOpen and unregisters the back-key
			// handler, in that order. The coroutine is started by name, like the open one.
			this.StartCoroutine("CloseTransition");
		}

		/// <summary>
		/// Rebuild this view data.
		/// </summary>
		public void Rebuild()
		{
			// A category outside the three known values leaves gradeGUI null, which hides all
			// three panels below.
			RmcDecideRankGradeNoticeController gradeGUI = null;
			switch (this.Category)
			{
			case GradeCategory.Normal:
				gradeGUI = this.normalGradeGUI;
				break;
			case GradeCategory.Middle:
				gradeGUI = this.midGradeGUI;
				break;
			case GradeCategory.High:
				gradeGUI = this.highGradeGUI;
				break;
			default:
				gradeGUI = null;
				break;
			}
			// Each panel is active only when it is the chosen one, compared by reference, so
			// switching Category between rebuilds hides the old panel.
			this.normalGradeGUI.gameObject.SetActive(this.normalGradeGUI == gradeGUI);
			this.midGradeGUI.gameObject.SetActive(this.midGradeGUI == gradeGUI);
			this.highGradeGUI.gameObject.SetActive(this.highGradeGUI == gradeGUI);
			if (gradeGUI != null)
			{
				gradeGUI.Grade = this.Grade;
				gradeGUI.Rebuild();
			}

			// Build grade bonus.
			//Order: Left, Below, Right, Center
			int itemNum = (this.ItemList == null || this.ItemNumList == null) ? 0 : Mathf.Min(this.ItemList.Count, this.ItemNumList.Count);
			// itemNum is the shorter of the two list lengths, so neither list is indexed past its
			// end. For example, 3 items and 2 counts give itemNum 2 and the left/right layout.
			if (itemNum <= 0)
			{
				this.itemIconLeft.gameObject.SetActive(false);
				this.itemIconBelow.gameObject.SetActive(false);
				this.itemIconRight.gameObject.SetActive(false);
				this.itemIconCenter.gameObject.SetActive(false);
			}
			else if (itemNum == 1)
			{
				// A single reward is shown in the center slot, and the three side slots are
				// hidden.
				this.itemIconCenter.Item = this.ItemList[0];
				this.itemIconCenter.Num = this.ItemNumList[0];
				this.itemIconCenter.Rebuild();
				this.itemIconCenter.gameObject.SetActive(true);

				this.itemIconLeft.gameObject.SetActive(false);
				this.itemIconBelow.gameObject.SetActive(false);
				this.itemIconRight.gameObject.SetActive(false);
			}
			else if (itemNum == 2)
			{
				// Two rewards take the left and right slots; the below and center slots are
				// hidden.
				this.itemIconLeft.Item = this.ItemList[0];
				this.itemIconLeft.Num = this.ItemNumList[0];
				this.itemIconLeft.Rebuild();
				this.itemIconLeft.gameObject.SetActive(true);

				this.itemIconRight.Item = this.ItemList[1];
				this.itemIconRight.Num = this.ItemNumList[1];
				this.itemIconRight.Rebuild();
				this.itemIconRight.gameObject.SetActive(true);

				this.itemIconBelow.gameObject.SetActive(false);
				this.itemIconCenter.gameObject.SetActive(false);
			}
			else
			{
				// Three or more rewards show only the first three, at indices 0 to 2. For example,
				// five rewards show items 0, 1 and 2, and items 3 and 4 are not displayed.
				this.itemIconLeft.Item = this.ItemList[0];
				this.itemIconLeft.Num = this.ItemNumList[0];
				this.itemIconLeft.Rebuild();
				this.itemIconLeft.gameObject.SetActive(true);

				this.itemIconBelow.Item = this.ItemList[1];
				this.itemIconBelow.Num = this.ItemNumList[1];
				this.itemIconBelow.Rebuild();
				this.itemIconBelow.gameObject.SetActive(true);

				this.itemIconRight.Item = this.ItemList[2];
				this.itemIconRight.Num = this.ItemNumList[2];
				this.itemIconRight.Rebuild();
				this.itemIconRight.gameObject.SetActive(true);

				this.itemIconCenter.gameObject.SetActive(false);
			}

			if (this.message != null)
			{
				// The message comes from one fixed localized key and does not change with the
				// grade.
				this.message.text = Text.Get("rankmatch.decide_rank_description");
			}
		}

		/// <summary>
		/// Spawn the effect.
		/// </summary>
		public void SpawnEffect()
		{
			// The effect is instantiated only once; later calls just reactivate the cached
			// instance.
			if (this.effectObject == null)
			{
				this.effectObject = ParticlePrefabManager.AddChild(this.effectOffset, "Prefabs/V6.0/Effects/" + this.effectPrefabName);
			}

			this.effectObject.SetActive(true);
		}

		/// <summary>
		/// Hide the effect.
		/// </summary>
		private void HideEffect()
		{
			// The instance is kept, so the next SpawnEffect reuses it instead of creating another.
			if (this.effectObject != null)
			{
				this.effectObject.SetActive(false);
			}
		}

		/// <summary>
		/// Run the open transition.
		/// </summary>
		/// <returns>Transition.</returns>
		private IEnumerator OpenTransition()
		{
			// This key must match the Unguard key exactly. Touches stay blocked until the
			// in-animation finishes.
			TouchGuardManager.Guard("RmcDecideRankController.OpenTransaction");

			this.SpawnEffect();

			this.isOpen = true;
			string transitionAnm = string.Empty;
			// An unknown category falls back to the low-grade clip, even though Rebuild hides
			// every panel in that case.
			switch (this.Category)
			{
			case GradeCategory.Normal:
				transitionAnm = "DecideRankLowGradeIn";
				break;
			case GradeCategory.Middle:
				transitionAnm = "DecideRankMiddleGradeIn";
				break;
			case GradeCategory.High:
				transitionAnm = "DecideRankHighGradeIn";
				break;
			default:
				transitionAnm = "DecideRankLowGradeIn";
				break;
			}
			this.GetComponent<Animation>().Play(transitionAnm);
			// Polls once per frame until the clip stops.
			while (this.GetComponent<Animation>().IsPlaying(transitionAnm))
			{
				yield return null;
			}

			TouchGuardManager.Unguard("RmcDecideRankController.OpenTransaction");
		}

		/// <summary>
		/// Run the close transition.
		/// </summary>
		/// <returns>Transition.</returns>
		private IEnumerator CloseTransition()
		{
			// Uses a separate guard key from the open transition; it is released only after the
			// out-animation and unregistering are done.
			TouchGuardManager.Guard("RmcDecideRankController.CloseTransaction");

			this.HideEffect();

			string transitionAnm = string.Empty;
			switch (this.Category)
			{
			case GradeCategory.Normal:
				transitionAnm = "DecideRankLowGradeOut";
				break;
			case GradeCategory.Middle:
				transitionAnm = "DecideRankMiddleGradeOut";
				break;
			case GradeCategory.High:
				transitionAnm = "DecideRankHighGradeOut";
				break;
			default:
				transitionAnm = "DecideRankLowGradeOut";
				break;
			}
			this.GetComponent<Animation>().Play(transitionAnm);
			while (this.GetComponent<Animation>().IsPlaying(transitionAnm))
			{
				yield return null;
			}

			// IsOpen is cleared only after the out-animation has finished playing.
			this.isOpen = false;

			// Back押下の通知を受け取らない
			HistoryManager.RemoveBackableElem(this);

			TouchGuardManager.Unguard("RmcDecideRankController.CloseTransaction");
		}

		/// <summary>
		/// While the notice is registered, the back key opens the quit-application dialog instead
		/// of closing the notice.
		/// </summary>
		public void Back()
		{
			// Back押下時にアプリ終了ダイアログを表示
			AlertDialog.OpenQuitApplicationDialog();
		}
	}
}
