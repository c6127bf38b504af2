/*
 * Lists the comments of one bulletin-board thread in a scroll view, with optional previous and
 * next page buttons, and drives them through a small state machine. The five-argument Initialize
 * stores the profile, the thread and the button flags, then enters In. In spawns the buttons and
 * comments under commentParent and waits until each comment reports it is open. Wait is idle,
 * ToggleName blocks touches while each comment toggles its name, and Out closes all children and
 * destroys this object once they are gone.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Bbs;
using Landetix.Model.Profile;
using UnityEngine;

namespace Landetix.GameComponent.Bbs
{
	public class BbsCommentScrollView : BbsStatefulObject<BbsCommentScrollView, BbsCommentScrollView.State>
	{
		[SerializeField]
		private GameObject prefabCommentSelf;
		
		[SerializeField]
		private GameObject prefabCommentOthers;
		
		[SerializeField]
		private GameObject prefabTurnPageButton;
		
		[SerializeField]
		private Transform commentParent;
		
		[SerializeField]
		private UIScrollView scrollView;
		
		[SerializeField]
		private GameObject scrollBarObj;
		
		[SerializeField]
		private GameObject noComment;
		
		private ProfileUserModel profileUserModel;
		
		private BbsThreadDataEntry bbsThreadData;
		
		/// <summary>
		/// Set by Initialize; decide whether StateIn spawns each page button.
		/// </summary>
		private bool isSpawnNextPageButton;
		
		private bool isSpawnPrevPageButton;
		
		/// <summary>
		/// Stay null when the matching button is not spawned; StateOut checks them before closing
		/// and before destroying this object.
		/// </summary>
		private GameObject nextPageButtonObj;
		
		private GameObject prevPageButtonObj;
		
		/// <summary>
		/// Spawned comment objects in the order GetAllComments returned them; the states and the
		/// bulk setters iterate it and fetch BbsComment from each entry.
		/// </summary>
		private List<GameObject> commentObjCache = new List<GameObject>();

		/// <summary>
		/// Run by the page buttons' click handlers; the null checks there cover a caller assigning
		/// null.
		/// </summary>
		public Action onClickNextPageButton = () => {};
		
		public Action onClickPrevPageButton = () => {};

		public override void Initialize()
		{
			// States are added only once, in the same order as the State enum, and the state
			// machine is created only once, so a repeated Initialize reuses both.
			if (this.stateList.Count == 0)
			{
				this.stateList.Add(new BbsCommentScrollView.StateIn());
				this.stateList.Add(new BbsCommentScrollView.StateWait());
				this.stateList.Add(new BbsCommentScrollView.StateToggleName());
				this.stateList.Add(new BbsCommentScrollView.StateOut());
			}
			if (this.stateMachine == null)
			{
				this.stateMachine = new global::Landetix.GameComponent.Common.StateMachine<BbsCommentScrollView>(this);
			}
			this.ChangeState(BbsCommentScrollView.State.In);
		}

		public void Initialize(ProfileUserModel profileUserModel, BbsThreadDataEntry bbsThreadData, bool isSpawnNextPageButton, bool isSpawnPrevPageButton, Transform anchor)
		{
			// Anchors this widget and raises the scroll view and scrollbar to the front before the
			// states start.
			base.GetComponent<UIWidget>().SetAnchor(anchor);
			this.profileUserModel = profileUserModel;
			this.bbsThreadData = bbsThreadData;
			this.isSpawnNextPageButton = isSpawnNextPageButton;
			this.isSpawnPrevPageButton = isSpawnPrevPageButton;
			global::Landetix.GameComponent.Common.UI.UIMisc.ToForefront(this.scrollView.gameObject, false);
			global::Landetix.GameComponent.Common.UI.UIMisc.ToForefront(this.scrollBarObj, false);
			this.Initialize();
		}

		private void SpawnComment()
		{
			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			// With no thread data or no comments for the thread, only noComment is shown and the
			// cache stays empty, which lets StateIn move straight to Wait.
			if (this.bbsThreadData == null || !bbsModel.IsCommentExist(this.bbsThreadData.ThreadID))
			{
				this.noComment.SetActive(true);
				return;
			}
			List<BbsCommentDataEntry> allComments = bbsModel.GetAllComments(this.bbsThreadData.ThreadID);
			foreach (BbsCommentDataEntry bbsCommentData in allComments)
			{
				// IsSelf picks the prefab: the player's own comments use prefabCommentSelf, all
				// others use prefabCommentOthers.
				GameObject commentObj = BbsUtil.SpawnPrefab((!bbsCommentData.IsSelf) ? this.prefabCommentOthers : this.prefabCommentSelf, this.commentParent);
				BbsComment comment = commentObj.GetComponent<BbsComment>();
				comment.Initialize(this.profileUserModel, bbsCommentData, this);
				// Passes on the controller inherited from the stateful base, so every comment
				// shares it.
				comment.BbsCtrl = this.bbsCtrl;
				this.commentObjCache.Add(commentObj);
			}
			// Runs after the loop so the reset applies to the full set of spawned comments.
			this.scrollView.ResetPosition();
		}

		public void SetDeleteButtonVisible(bool isVisible)
		{
			foreach (GameObject commentObj in this.commentObjCache)
			{
				commentObj.GetComponent<BbsComment>().SetDeleteButtonVisible(isVisible);
			}
		}

		public void EnableCharacterIconButton(bool isEnable)
		{
			foreach (GameObject commentObj in this.commentObjCache)
			{
				commentObj.GetComponent<BbsComment>().EnableCharacterIconButton(isEnable);
			}
		}

		public void SetOnCommentClickAction(Action onClickAction)
		{
			foreach (GameObject commentObj in this.commentObjCache)
			{
				commentObj.GetComponent<BbsComment>().OnClickAction = onClickAction;
			}
		}

		/// <summary>
		/// Spawns a page button of the given type only when its flag from Initialize is set, and
		/// wires its click to the matching public action.
		/// </summary>
		private void SpawnTurnPageButton(BbsTurnPageButton.Type buttonType)
		{
			switch (buttonType)
			{
			case BbsTurnPageButton.Type.Next:
				if (this.isSpawnNextPageButton)
				{
					this.nextPageButtonObj = BbsUtil.SpawnPrefab(this.prefabTurnPageButton, this.commentParent);
					BbsTurnPageButton nextPageButton = this.nextPageButtonObj.GetComponent<BbsTurnPageButton>();
					nextPageButton.Initialize(buttonType);
					nextPageButton.OnButtonClickAction = delegate()
					{
						if (this.onClickNextPageButton != null)
						{
							this.onClickNextPageButton();
						}
					};

				}
				break;
			case BbsTurnPageButton.Type.Prev:
				if (this.isSpawnPrevPageButton)
				{
					this.prevPageButtonObj = BbsUtil.SpawnPrefab(this.prefabTurnPageButton, this.commentParent);
					BbsTurnPageButton prevPageButton = this.prevPageButtonObj.GetComponent<BbsTurnPageButton>();
					prevPageButton.Initialize(buttonType);
					prevPageButton.OnButtonClickAction = delegate()
					{
						if (this.onClickPrevPageButton != null)
						{
							this.onClickPrevPageButton();
						}
					};

				}
				break;
			}
		}

		public override void Close()
		{
			this.ChangeState(BbsCommentScrollView.State.Out);
		}

		public void ToggleName()
		{
			// Ignored unless the view is idle in Wait, so a toggle can't start during spawning,
			// closing or another toggle.
			if (this.IsCurrentState(BbsCommentScrollView.State.Wait))
			{
				this.ChangeState(BbsCommentScrollView.State.ToggleName);
			}
		}

		/// <summary>
		/// Hides the delete button of every cached comment except the given one; passing null hides
		/// them all.
		/// </summary>
		public void HideDeleteButton(BbsComment exceptionalBbsComment)
		{
			foreach (GameObject commentObj in this.commentObjCache)
			{
				BbsComment comment = commentObj.GetComponent<BbsComment>();
				if (comment != null && comment != exceptionalBbsComment)
				{
					comment.HideDeleteButton();
				}
			}
		}
      
		public enum State
		{
			In,
			Wait,
			ToggleName,
			Out
		}

		private class StateIn : global::Landetix.GameComponent.Common.State<BbsCommentScrollView>
		{
			public override void Enter(BbsCommentScrollView owner)
			{
				// The spawn order sets the order under commentParent: previous-page button, then
				// comments, then next-page button.
				owner.SpawnTurnPageButton(BbsTurnPageButton.Type.Prev);
				owner.SpawnComment();
				owner.SpawnTurnPageButton(BbsTurnPageButton.Type.Next);
			}

			public override void Execute(BbsCommentScrollView owner)
			{
				// Stays in In until every comment reports IsOpened; an empty cache passes at once.
				foreach (GameObject commentObj in owner.commentObjCache)
				{
					if (!commentObj.GetComponent<BbsComment>().IsOpened)
					{
						return;
					}
				}
				owner.ChangeState(BbsCommentScrollView.State.Wait);
			}

			public override void Exit(BbsCommentScrollView owner)
			{
			}
		}

		private class StateWait : global::Landetix.GameComponent.Common.State<BbsCommentScrollView>
		{
			public override void Enter(BbsCommentScrollView owner)
			{
			}

			public override void Execute(BbsCommentScrollView owner)
			{
			}

			public override void Exit(BbsCommentScrollView owner)
			{
			}
		}

		private class StateToggleName : global::Landetix.GameComponent.Common.State<BbsCommentScrollView>
		{
			/// <summary>
			/// The same key goes to Guard in Enter and to Unguard in Exit, so the two calls pair
			/// up.
			/// </summary>
			private readonly string touchGuardKey = "BbsCommentScrollView.StateToggleName";

			public override void Enter(BbsCommentScrollView owner)
			{
				global::Landetix.GameComponent.Common.TouchGuardManager.Guard(this.touchGuardKey);
				foreach (GameObject commentObj in owner.commentObjCache)
				{
					commentObj.GetComponent<BbsComment>().ToggleName();
				}
			}

			public override void Execute(BbsCommentScrollView owner)
			{
				foreach (GameObject commentObj in owner.commentObjCache)
				{
					BbsComment comment = commentObj.GetComponent<BbsComment>();
					// Returns to Wait only when every comment is back in its own Wait state;
					// touches stay guarded until then.
					if (!comment.IsCurrentState(BbsComment.State.Wait))
					{
						return;
					}
				}
				owner.ChangeState(BbsCommentScrollView.State.Wait);
			}

			public override void Exit(BbsCommentScrollView owner)
			{
				global::Landetix.GameComponent.Common.TouchGuardManager.Unguard(this.touchGuardKey);
			}
		}

		private class StateOut : global::Landetix.GameComponent.Common.State<BbsCommentScrollView>
		{
			public override void Enter(BbsCommentScrollView owner)
			{
				// Asks every comment and any spawned page button to close; destroying this object
				// is left to Execute.
				foreach (GameObject commentObj in owner.commentObjCache)
				{
					commentObj.GetComponent<BbsComment>().Close();
				}
				if (owner.nextPageButtonObj != null)
				{
					owner.nextPageButtonObj.GetComponent<BbsTurnPageButton>().Close();
				}
				if (owner.prevPageButtonObj != null)
				{
					owner.prevPageButtonObj.GetComponent<BbsTurnPageButton>().Close();
				}
			}

			public override void Execute(BbsCommentScrollView owner)
			{
				// A destroyed Unity object compares equal to null, so each frame this returns
				// early while any comment or page button still exists, and it destroys the view
				// only after all are gone.
				foreach (GameObject commentObj in owner.commentObjCache)
				{
					if (commentObj != null)
					{
						return;
					}
				}
				if (owner.nextPageButtonObj != null)
				{
					return;
				}
				if (owner.prevPageButtonObj != null)
				{
					return;
				}
				UnityEngine.Object.Destroy(owner.gameObject);
			}

			public override void Exit(BbsCommentScrollView owner)
			{
			}
		}
	}
}
