/*
 * Fills a scroll list with one row per entry of the current blacklist page held in BbsModel, or
 * shows a nothing message when the page is empty. Initialize enters ShowItem, which spawns the
 * rows and moves straight to Wait. A row's release button opens a Remove confirmation. Yes sends
 * the removal request, and its reply opens a Removed notice whose confirm fires
 * OnRemovedFromBlacklist, which BlacklistDialog answers with a refresh. Close enters Out, which
 * fades the rows and the view and destroys this object only when all are done;
 * BlacklistDialog.Refresh waits for that destruction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.Model.Bbs;

namespace Landetix.GameComponent.Bbs {
public class BlacklistScrollView : BbsStatefulObject<BlacklistScrollView, BlacklistScrollView.State> {
	
	const string NothingMsgAnimationName = "BlacklistScrollViewNothingMsg";
	
	public enum State {
		ShowItem,
		Wait,
		Out,
	}
	
	[SerializeField] GameObject prefabBlacklistItem;
	[SerializeField] Transform itemParent;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] GameObject scrollBarObj;
	[SerializeField] GameObject nothingLabelObj;
	[SerializeField] GameObject prefabBlacklistConfirmDialog;
	
	BbsModel bbsModel;
	
	/// <summary>
	/// Rows spawned for this page; the Out state closes each one and waits until each is destroyed.
	/// </summary>
	List<BlacklistItem> blacklistItemList = new List<BlacklistItem>();
	
	public Action OnRemovedFromBlacklist = () => {};

	public override void Initialize() {
		bbsModel = ModelFacade.Get<BbsModel>();
		
		if (stateList.Count == 0) {
			stateList.Add(new StateShowItem());
			stateList.Add(new StateWait());
			stateList.Add(new StateOut());
		}
		if (stateMachine == null) {
			stateMachine = new StateMachine<BlacklistScrollView>(this);
		}

		ChangeState(State.ShowItem);
	}
	
	public override void Close() {
		ChangeState(State.Out);
	}
	
	void SpawnItem() {
		List<BlacklistDataEntry> blacklist = bbsModel.GetBlacklist();
		// With no rows spawned, the list stays empty, so Out waits only for the animation.
		if (blacklist == null || (blacklist != null && blacklist.Count == 0)) {
			nothingLabelObj.SetActive(true);
			this.GetComponent<Animation>().Play(NothingMsgAnimationName);
			return;
		}
		
		foreach (BlacklistDataEntry e in blacklist) {
			// A per-iteration local gives each delegate below its own entry to capture.
			BlacklistDataEntry newEntry = e;
			
			GameObject obj = BbsUtil.SpawnPrefab(prefabBlacklistItem, itemParent);
			BlacklistItem item = obj.GetComponent<BlacklistItem>();
			item.OnReleaseButtonClickAction = delegate() {
				// Dialogs are spawned under this view's parent, beside the scroll view rather than
				// inside it.
				GameObject dialogObj = BbsUtil.SpawnPrefab(prefabBlacklistConfirmDialog, this.transform.parent);
				UIMisc.ToForefront(dialogObj);
				BlacklistConfirmDialog dialog = dialogObj.GetComponent<BlacklistConfirmDialog>();
				dialog.Initialize(BlacklistConfirmDialog.Type.Remove, newEntry.PlayerID, newEntry.PlayerName);
				dialog.OnYesAction = delegate() {
					Action cbFunc = delegate() {
						GameObject completeDialogObj = BbsUtil.SpawnPrefab(prefabBlacklistConfirmDialog, this.transform.parent);
						UIMisc.ToForefront(completeDialogObj);
						BlacklistConfirmDialog completeDialog = completeDialogObj.GetComponent<BlacklistConfirmDialog>();
						completeDialog.Initialize(BlacklistConfirmDialog.Type.Removed, newEntry.PlayerID, newEntry.PlayerName);
						completeDialog.OnConfirmAction = delegate() {
							if (OnRemovedFromBlacklist != null) {
								OnRemovedFromBlacklist();
							}
						};
						completeDialog.Open();
					};
					// The Removed notice opens only from the reply callback, after the removal
					// request has returned.
					TeldaRel.Singleton<BbsComCaller>.Instance.RemoveFromBlacklist(newEntry.PlayerID, cbFunc);
				};
				dialog.Open();
			};
			
			item.Initialize(newEntry.PlayerID, newEntry.PlayerName);
			
			blacklistItemList.Add(item);
		}
		
		// Brings the list and scroll bar to the front after the rows are added, and resets the
		// scroll so it starts from the first row.
		UIMisc.ToForefront(this.scrollView.gameObject);
		UIMisc.ToForefront(scrollBarObj);
		scrollView.ResetPosition();
	}
	
	class StateShowItem : State<BlacklistScrollView> {
		public override void Enter(BlacklistScrollView owner) {
			owner.SpawnItem();
			owner.ChangeState(State.Wait);
		}
		public override void Execute(BlacklistScrollView owner) {
		}
		public override void Exit(BlacklistScrollView owner) {
		}
	}
	
	class StateWait : State<BlacklistScrollView> {
		public override void Enter(BlacklistScrollView owner) {
		}
		public override void Execute(BlacklistScrollView owner) {
		}
		public override void Exit(BlacklistScrollView owner) {
		}
	}
	
	class StateOut : State<BlacklistScrollView> {
		public override void Enter(BlacklistScrollView owner) {
			foreach (BlacklistItem item in owner.blacklistItemList) {
				item.Close();
			}
			
			// Reverses every clip from its end, then plays the nothing-message clip backward so
			// the message fades out.
			foreach(AnimationState aS in owner.GetComponent<Animation>()) {
				aS.speed = -1;
				aS.time = aS.length;
			}
			owner.GetComponent<Animation>().Play(NothingMsgAnimationName);
		}
		public override void Execute(BlacklistScrollView owner) {
			// Destroyed rows compare equal to null in Unity, so any row still alive keeps the view
			// waiting; after that it waits for the animation and then destroys itself.
			foreach (BlacklistItem item in owner.blacklistItemList) {
				if (item != null) {
					return;
				}
			}
			
			if (owner.GetComponent<Animation>().isPlaying) {
				return;
			}
			
			UnityEngine.Object.Destroy(owner.gameObject);
		}
		public override void Exit(BlacklistScrollView owner) {
		}
	}
}

}
