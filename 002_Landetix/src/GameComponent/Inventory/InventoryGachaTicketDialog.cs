using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Dao.MasterData;
using Landetix.Library;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.Inventory
{
	/// <summary>
	/// Dialog that lists gacha tickets as racks grouped by GroupID. Each open runs Rebuild, which
	/// reads the GachaTicketMaster, keeps entries whose open window contains the current time,
	/// sorts them by GroupID, groups them into display forms, grows the rack pool, fills one rack
	/// per form and hides the rest. Opening then resets the scroll view, samples the start state of
	/// every rack and of the dialog, and runs OpenTransition: the racks open one after another, the
	/// dialog intro plays once they have all finished, and Redraw runs last. Back calls
	/// OnDialogClose directly, which invokes callbackOnClose.
	/// </summary>
	public class InventoryGachaTicketDialog : UICloseDialog
	{
		[SerializeField]
		private bool showCloseButton;

		public bool ShowCloseButton
		{
			get { return showCloseButton; }
			set { showCloseButton = value; }
		}

		/// <summary>
		/// 閉じ終わったときに呼ばれるコールバック
		/// </summary>
		public Action callbackOnClose;

		public Action onTapInventoryButonCallback;


		[SerializeField]
		private UIPanel rootPanel;

		/// <summary>
		/// 陳列棚が追加されるコンテナ
		/// </summary>
		[SerializeField]
		private UIGrid displayRackContainer;

		/// <summary>
		/// 陳列棚の元になるプレハブ
		/// </summary>
		[SerializeField]
		private InventoryGachaTicketRack gachaTicketRack;

		/// <summary>
		/// 所持品一覧のカテゴリ画面に戻るボタン
		/// </summary>
		[SerializeField]
		private UIButton backInventoryListButton;

		[SerializeField]
		private UIScrollView bannerScrollView;

		/// <summary>
		/// 陳列棚のIn時間 次の棚が入るまでの時間
		/// </summary>
		[SerializeField]
		private float gachaTicketRackInDuration = 0.05f;

		/// <summary>
		/// 表示する陳列棚のリスト
		/// </summary>
		private List<InventoryGachaTicketRack> gachaTicketRacks = new List<InventoryGachaTicketRack>();


		/// <summary>
		/// No per-lifetime setup is needed; racks are created lazily in Rebuild.
		/// </summary>
		protected override void OnInitialize()
		{
		}

		protected override void OnDialogOpen()
		{
			base.OnDialogOpen();

			// Racks are created and filled first, so the preparation steps below reach every
			// pooled rack.
			Rebuild();

			// Takes the first UIScrollView on the container or its children, then resets its
			// position and scrollbars.
			displayRackContainer.GetComponentInChildren<UIScrollView>().ResetPosition();
			displayRackContainer.GetComponentInChildren<UIScrollView>().UpdateScrollbars(true);

			foreach (InventoryGachaTicketRack gachaTicketRack in this.gachaTicketRacks)
			{
				// Applied to every pooled rack, including ones Rebuild has just deactivated.
				gachaTicketRack.SetupUIVisibilityBeforeOpen();
			}

			//始まり時の切り取り設定
			GetComponent<Animation>().SampleBegin("InventoryGachaTicketDisplayIn");

			// Started by name, so renaming OpenTransition breaks it.
			StartCoroutine("OpenTransition");
		}

		protected override void OnDialogClose()
		{
			base.OnDialogClose();

			// Without a registered callback, closing only runs the base behaviour.
			if (callbackOnClose != null)
			{
				callbackOnClose();
			}
		}

		/// <summary>
		/// 内容を入れ替える
		/// </summary>
		public void Rebuild()
		{
			// マスター取得
			List<GachaTicketMasterEntry> entryList = new List<GachaTicketMasterEntry>();
			GachaTicketMaster masterData = TeldaRel.Transaction.Dao.GetInstance<GachaTicketMaster>();
			// When no master is loaded, the entry list stays empty and every pooled rack ends up
			// hidden.
			if (masterData != null)
			{
				foreach (GachaTicketMasterEntry entry in masterData.Entries<GachaTicketMasterEntry>())
				{
					// 表示できる物のみ
					if (!IsEnableDisplay(entry))
					{
						continue;
					}
					entryList.Add(entry);
				}
			}
			// ソート
			entryList.Sort((a, b) => a.GroupID.CompareTo(b.GroupID));

			// 陳列棚作成
			List<InventoryGachaTicketDisplayForm> displayForms = GetGachaTicketDisplayData(entryList);
			// The pool only grows; surplus racks are deactivated below rather than destroyed.
			if (gachaTicketRacks.Count < displayForms.Count)
			{
				int addCnt = displayForms.Count - gachaTicketRacks.Count;
				GameObject newInstance = null;
				for (int i = 0; i < addCnt; i++)
				{
					newInstance = NGUITools.AddChild(displayRackContainer.gameObject, gachaTicketRack.gameObject);
					// Prefixes the loop index, so the first rack of a batch is named "000_"
					// followed by its instance name.
					newInstance.name = string.Format("{0:000}_{1}", i, newInstance.name);
					NGUITools.SetLayer(newInstance, displayRackContainer.gameObject.layer);
					InventoryGachaTicketRack newGachaTicketRack = newInstance.GetComponent<InventoryGachaTicketRack>();
					// Every new rack drags bannerScrollView, so swiping across a rack scrolls the
					// list.
					newGachaTicketRack.ScrollViewForDragging = bannerScrollView;
					gachaTicketRacks.Add(newGachaTicketRack);
				}
			}

			// Form i goes to rack i, so the rack order follows the sorted forms.
			for (int i = 0; i < displayForms.Count; i++)
			{
				InventoryGachaTicketRack gachaTicketRack = gachaTicketRacks[i];
				InventoryGachaTicketDisplayForm userInfo = displayForms[i];
				gachaTicketRack.GachaTicketDisplay = userInfo;
				gachaTicketRack.Rebuild();
			}
			for (int i = 0; i < gachaTicketRacks.Count; i++)
			{
				InventoryGachaTicketRack gachaTicketRack = gachaTicketRacks[i];
				// For example, with 5 pooled racks and 3 forms, racks 3 and 4 are deactivated.
				gachaTicketRack.gameObject.SetActive(i < displayForms.Count);
			}


			// ShowCloseButton is read here, so set it before opening for it to take effect.
			SetActiveIfDifferent(BackButton.gameObject, showCloseButton);

			// The grid repositions on its next update rather than immediately.
			displayRackContainer.repositionNow = true;
		}

		/// <summary>
		/// 再描画
		/// ILiveDrawableの機構でUITableが一つしかない前提を崩してしまうので分離SetNeedsRedraw()
		/// </summary>
		public void Redraw()
		{
			// Refreshes the scroll bounds and forces the root panel to redraw.
			bannerScrollView.InvalidateBounds();
			rootPanel.Invalidate(true);
		}

		/// <summary>
		/// 開きトランジション
		/// </summary>
		private IEnumerator OpenTransition()
		{
			int index = 0;
			// Visits every pooled rack; inactive ones skip their transition because Open checks
			// activeSelf.
			while (index < gachaTicketRacks.Count)
			{
				InventoryGachaTicketRack rack = gachaTicketRacks[index];
				// Staggers the racks, for example with the default 0.05 s rack 3 starts after 0.15
				// s.
				rack.OpenDelay = gachaTicketRackInDuration * index;
				rack.Open();
				index++;
			}

			//陳列棚の開きトランジション待つ
			while (true)
			{
				bool bPlaying = false;
				foreach (InventoryGachaTicketRack rack in gachaTicketRacks)
				{
					// Any rack still in transition keeps the loop waiting another frame.
					bPlaying |= rack.IsInTransition;
				}

				if (!bPlaying)
				{
					break;
				}

				yield return null;
			}

			//陳列棚を入れ込んだ後は、UIGridが整列、反映していないので、ビュー側のBoundsと、スクロールバーの更新をかける
			bannerScrollView.InvalidateBounds();
			// Bounds and scrollbars are refreshed once all racks have finished opening.
			bannerScrollView.UpdateScrollbars();


			//開きダイアログトランジション待つ
			GetComponent<Animation>().Play("InventoryGachaTicketDisplayIn");

			while (true)
			{
				bool bPlaying = false;
				// The dialog intro starts only after every rack has opened, and is polled once per
				// frame.
				bPlaying |= GetComponent<Animation>().IsPlaying("InventoryGachaTicketDisplayIn");

				if (!bPlaying)
				{
					break;
				}

				yield return null;
			}

			//陳列棚再表示
			Redraw();
		}


		/// <summary>
		/// 一覧に戻るボタン
		/// </summary>
		public void OnTapBackButtonCallback()
		{
			// Without a registered callback, the tap does nothing.
			if (onTapInventoryButonCallback != null)
			{
				onTapInventoryButonCallback();
			}
		}

		/// <summary>
		/// 戻るボタンタップ処理
		/// </summary>
		public override void Back()
		{
			//match the behvior of footer's close button.
			this.OnDialogClose();
		}

		/// <summary>
		/// BackButtonのUISpriteにクリック動作を登録
		/// </summary>
		/// <param name="callback"></param>
		public void SetCloseButtonOnClickCallBack(EventDelegate.Callback callback)
		{
			// Adds a handler to the UIButton on BackButton, so repeated calls stack handlers.
			this.BackButton.gameObject.GetComponent<UIButton>().onClick.Add(new EventDelegate(callback));
		}


		/// <summary>
		/// オブジェクトのアクティブ状態を変更する。
		/// 引数のオブジェクトが存在しない場合は何もしない
		/// </summary>
		/// <param name="obj">対象のオブジェクト</param>
		/// <param name="bNewState">変更後のアクティブ状態</param>
		public static void SetActiveIfDifferent(GameObject obj, bool bNewState)
		{
			// A null object is ignored, and SetActive is skipped when the state already matches.
			if (obj != null && obj.activeSelf != bNewState)
			{
				obj.SetActive(bNewState);
			}
		}


		// NOTE ほとんど GachaTicketChanceHelper からコピペ
		/// <summary>
		/// 表示するガチャ情報か判定する
		/// </summary>
		/// <returns>ガチャ情報</returns>
		public static bool IsEnableDisplay(GachaTicketMasterEntry entry)
		{
			// 現在の時間を取得
			long unixNow = DateUtil.UnixTimeAsSecs();

			// 現在日時がガチャの開始終了日時の範囲内の場合
			if (entry.OpenedAt <= unixNow && unixNow <= entry.ClosedAt)
			{
				// Both ends of the window are inclusive, so an entry whose ClosedAt equals the
				// current second is still shown.
				return true;
			}

			// 一致しない期間内のガチャ
			return false;
		}

		// NOTE ほとんど GachaTicketChanceHelper からコピペ
		/// <summary>
		/// GachaTicketMasterEntry を集約したものを InventoryGachaTicketDisplayForm に変換する
		/// </summary>
		/// <param name="listEntry"></param>
		/// <returns></returns>
		public List<InventoryGachaTicketDisplayForm> GetGachaTicketDisplayData(List<GachaTicketMasterEntry> listEntry)
		{
			// groupIDの取得
			List<InventoryGachaTicketDisplayForm> displayForms = new List<InventoryGachaTicketDisplayForm>();
			// Holds the form being built for the current group; workID tracks that group's
			// GroupID.
			InventoryGachaTicketDisplayForm displayFrom = null;
			uint workID = 0;

			for (int i = 0; i < listEntry.Count; i++)
			{
				GachaTicketMasterEntry entry = listEntry[i];
				// Relies on the input being sorted by GroupID: a new form starts each time the ID
				// changes, so GroupIDs 3, 3, 5 give two forms.
				if (workID != entry.GroupID)
				{
					if (workID != 0)
					{
						// The previous group's form is stored when the next group begins.
						displayForms.Add(displayFrom);
					}
					displayFrom = null;

					displayFrom = new InventoryGachaTicketDisplayForm(entry);
					workID = entry.GroupID;
				}

				// Only tickets the player holds are added, but a form is still created for a group
				// with none held.
				InventoryItemTimeLimitedGachaTicket item = InventoryModel.TimeLimitedGachaTicket(entry.GroupID, entry.Rarity);
				if (item != null)
				{
					displayFrom.AddInfo(item);
				}

				// データの終端
				if (i == listEntry.Count - 1)
				{
					// The last group is stored at the final entry; an empty input returns an empty
					// list.
					displayForms.Add(displayFrom);
				}
			}

			// ガチャ制限時間でソート
			displayForms.Sort((a, b) =>
			{
				// Forms that close sooner come first, and ties fall back to ascending GroupID.
				int sort = a.ClosedAt.CompareTo(b.ClosedAt);
				return sort != 0 ? sort : a.GroupID.CompareTo(b.GroupID);
			});
			
			return displayForms;
		}
	}
}
