/*
 * Full-screen modal that shows the clear rewards for an area. Show stores the area and the two
 * button callbacks, and the base Show then drives PlayShow. On first use, PlayShow builds the
 * reward view through the NPCRewardDetailViewController on the same object. It moves that view
 * onto this dialog's layer and strips the view's own UIPanel and title so it renders inside this
 * dialog. PlayShow then refreshes the title and plays the open animation. Initialize must be
 * called before the first show so the builder has the war field controller. Either button clears
 * initialized and destroys the built view after hiding, so the next show rebuilds it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Unit;
using Landetix.Dao;
using Landetix.Model.WorldMap.RewardDetail;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCRewardDetailTopController : FullScreenModalController
	{
		[SerializeField]
		private GameObject contentRoot;

		private System.Action onClickUnit;
		private System.Action onClickClose;
		private WarFieldController warFieldController;
		/// <summary>
		/// Set to true only inside the build callback, and cleared by both buttons.
		/// </summary>
		private bool initialized;
		// Use this for initialization
		protected override void Start ()
		{
			base.Start();
			
			// The buttons are found by child name. The destroy delegates remove both handlers
			// again when this object is torn down.
			Transform unitButtonTransform = transform.FindChild("UnitButton");
			ButtonController unitButtonController = unitButtonTransform.GetComponentInChildren<ButtonController>();
			unitButtonController.Click += this.OnClickUnit;
			
			Transform closeButtonTransform = transform.FindChild("CloseButton");
			ButtonController closeButtonController = closeButtonTransform.GetComponentInChildren<ButtonController>();
			closeButtonController.Click += this.OnClickClose;
			
			this.destroy += ()=>{closeButtonController.Click -= this.OnClickClose;};
			this.destroy += ()=>{unitButtonController.Click -= this.OnClickUnit;};
		}
		
		public void Initialize (WarFieldController warFieldController)
		{
			this.warFieldController = warFieldController;
		}
		
		private void OnClickUnit()
		{
			// The background, HUD and footer stay as they are because the unit callback reopens
			// another dialog in this one's place.
			this.HideBackgroundOnHide 				= false;
			this.ShowHudAfterHide 					= false;
			this.ShowFooterAfterHide				= false;
			this.DialogTransitionMode = Landetix.GameComponent.NPCWarField.Controller.DialogTransitionMode.Normal;
			this.initialized = false;
			this.Hide (()=>{
				// The callback is cleared before it runs, so it fires at most once for each Show.
				var callback = this.onClickUnit;
				this.onClickUnit = null;
				if(callback != null)
					callback();			

				if(npcRewardDetailController != null)
				{
					Destroy(npcRewardDetailController.gameObject);
				}
			});
		}
		
		private void OnClickClose()
		{
			this.HideBackgroundOnHide 				= true;
			this.ShowHudAfterHide 					= true;
			this.ShowFooterAfterHide				= true;
			this.DialogTransitionMode = Landetix.GameComponent.NPCWarField.Controller.DialogTransitionMode.Normal;

			// Unlike the unit callback, the close callback runs before the hide animation starts,
			// not after it ends.
			if(this.onClickClose != null)
				this.onClickClose();
			this.initialized = false;
			this.Hide (()=>{
				if(npcRewardDetailController != null)
				{
					Destroy(npcRewardDetailController.gameObject);
				}});
		}
		
		public void Show (IArea targetArea,System.Action onClickUnit,System.Action onClickClose,System.Action callback)
		{
			this.targetArea = targetArea;
			this.onClickUnit = onClickUnit;
			this.onClickClose = onClickClose;

			this.Show (callback);
		}
		
		private IArea targetArea;

		private NPCRewardDetailController npcRewardDetailController;
		
		protected override IEnumerator PlayShow ()
		{
			if(!initialized)
			{
				NPCRewardDetailViewController rewardDetailViewController = this.GetComponent<NPCRewardDetailViewController>();
				UIPanel rewardPanel = null;
				// This callback runs only after the view and all of its loot cell initializers
				// have finished.
				IEnumerator buildInitializer = rewardDetailViewController.BuildInitializer(targetArea,contentRoot,this.warFieldController,new System.Action<NPCRewardDetailController>(controller=>{
					npcRewardDetailController = controller;
					System.Action<Transform> changeLayer = null;
					// The lambda is declared as null first so that its body can call itself
					// recursively for each child transform.
					changeLayer = trans =>
					{
						trans.gameObject.layer = this.gameObject.layer;
						foreach(Transform t in trans)
						{
							changeLayer(t);
						}
					};
					changeLayer(controller.transform);

					rewardPanel = controller.GetComponentInChildren<UIPanel>();
					GameObject panelObj = rewardPanel.gameObject;
					panelObj.transform.FindChild("Title").gameObject.SetActive(false);
					// Removing the nested UIPanel makes its widgets draw under this dialog's
					// panel. Each widget's depth is then raised by 200, so depth 5 becomes 205 and
					// sorts above lower-depth widgets.
					Destroy(rewardPanel);

					UIWidget[] widgets = panelObj.transform.GetComponentsInChildren<UIWidget>();
					foreach(UIWidget widget in widgets)
					{
						widget.depth = widget.depth + 200;
					}

					UIRect[] uirects = panelObj.transform.GetComponentsInChildren<UIRect>();
					foreach(UIRect uirect in uirects)
					{
						// The anchors are reset and recomputed because the widgets now belong to a
						// different panel.
						uirect.ResetAnchors();
						uirect.UpdateAnchors();
					}
					TweenAlpha.Begin(controller.gameObject,0,1);
					this.initialized = true;
				}));
				yield return StartCoroutine (buildInitializer);
				// Waits one extra frame after the build, before the title is set and the animation
				// starts.
				yield return null;
			}
			if(npcRewardDetailController != null)
			{
				// The area is assigned on every show, so the title always matches the area passed
				// to the latest Show.
				npcRewardDetailController.TargetArea = this.targetArea;
				npcRewardDetailController.UpdateTitle();
			}
			this.RemoveOffset ();
			
			// The counter stays above zero until the animation callback runs, and the loop below
			// yields once per frame until then.
			int waitCount = 1;

			this.BasicDialogAnimationController.Show(this.DialogTransitionMode, () => {
				waitCount--;
			});
			
			while (waitCount > 0) {
				yield return null;
			}
		}
		
		protected override IEnumerator PlayHide ()
		{
			int waitCount = 1;
			
			this.BasicDialogAnimationController.Hide(this.DialogTransitionMode, () => {
				waitCount--;
			});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			// The offset is restored only after the hide animation has completed.
			this.ResetOffset ();
		}
		
		public override void Back ()
		{
			// The back action behaves exactly like the close button.
			this.OnClickClose ();
		}
	}
}
