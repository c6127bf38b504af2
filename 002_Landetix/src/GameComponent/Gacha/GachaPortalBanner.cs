/*
 * Builds the scrollable list of gacha portal banners and staggers their entry and exit animations
 * with a state machine. Initialize(Transform) anchors the panels, registers the states and spawns
 * one GachaPortalBannerItem per banner entry. The machine then goes to Ready, waits a configured
 * delay, and in In plays each item's in-animation one interval apart before reaching Wait. Close
 * enters Out, which plays every item's out-animation and polls the items until all report closed.
 * Banner taps are forwarded through OnBannerButtonClickedAction, and both the tap handler and the
 * Wait state notify the tutorial director.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Tutorial;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using UnityEngine;
using TutorialFlowTrigger = Landetix.Dao.MasterData.TutorialProcess.TutorialFlowTrigger;

namespace Landetix.GameComponent.Gacha
{
	public class GachaPortalBanner : GachaStateMachineObjectBase<GachaPortalBanner, GachaPortalBanner.State>, IGachaPortalObject
	{
		public enum State
		{
			Ready,
			In,
			Wait,
			Out
		}

		[SerializeField] UIPanel[] anchorPanel;
		[SerializeField] UIScrollView scrollView;
		[SerializeField] Transform bannerParent;
		[SerializeField] GameObject prefabBannerItem;
		[SerializeField] float bannerAnimationDelay;
        [SerializeField] float bannerAnimationInterval;

        private List<GameObject> allBannerItemObjectList = new List<GameObject>();

		public GachaPortalController GachaPortalCtrl { get; set; }
		public GachaModel GachaModel { get; set; }
        /// <summary>
        /// True once the in-sequence finishes, and also after Out completes, since both end in
        /// Wait.
        /// </summary>
        public bool IsWaitState { get { return IsCurrentState(State.Wait); } }

        //バナーがタップされたときに発行されるイベント
        public event Action<GachaPortalBannerMasterEntry> OnBannerButtonClickedAction = (GachaPortalBannerMasterEntry a) => {};

        public override void Initialize()
		{
			stateList.Add(new StateReady());
			stateList.Add(new StateIn());
			stateList.Add(new StateWait());
			stateList.Add(new StateOut());
			// No state is entered here; SpawnBannerItem enters Ready only when it gets a banner
			// list.
			stateMachine = new StateMachine<GachaPortalBanner>(this);
		}
		
		public void Initialize(Transform anchorTransform)
		{
			if (anchorTransform != null)
			{
				foreach(var panel in this.anchorPanel) {
					panel.SetAnchor(anchorTransform);
				}
			}
			Initialize();
			SpawnBannerItem();
		}

		private void SpawnBannerItem()
		{
			List<GachaPortalBannerMasterEntry> validPeriodBannerList = null;
			// During the gacha tutorial the tutorial banner list replaces the banners valid for
			// the current period.
			if( GachaPortalCtrl.IsGachaTutorial )
			{
				validPeriodBannerList = GachaModel.GetPortalBannerForTutorial();
			}
			else
			{
				validPeriodBannerList = GachaModel.GetValidPeriodPortalBanner();
			}
			
			// A null list spawns nothing and enters no state, so neither the in-animation nor the
			// Wait-state tutorial step happens.
			if (validPeriodBannerList != null)
			{
				for (int i = 0; i < validPeriodBannerList.Count; i++)
				{
					GameObject gachaPortalBannerItemObj = GachaUITools.SpawnPrefab(prefabBannerItem, bannerParent);
					GachaPortalBannerItem gachaPortalBannerItem = gachaPortalBannerItemObj.GetComponent<GachaPortalBannerItem>();
					gachaPortalBannerItem.Initialize(validPeriodBannerList[i], i);

					// ジュエルチケット特殊演出: 背景部分のGameObjectにuTutorialMaskにTutorialMaskIDを登録してチュートリアル管理化に入れる
                    if (GachaModel.IsTutorialGoldGachaBanner(validPeriodBannerList[i]))
                    {
                        // 背景部分
                        Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.GachaPortalGoldBannerSelection, gachaPortalBannerItem.BannerBaseObj);
                    }

					
					//banner ボタン tut
					gachaPortalBannerItem.OnBannerButtonClickAction += (GachaPortalBannerMasterEntry entry, int index) => 
					{
						// The item's index is dropped and only the master entry is forwarded; the
						// tutorial then gets a banner-tap trigger.
						if ( this.OnBannerButtonClickedAction != null )
						{
							this.OnBannerButtonClickedAction( entry );
						}
						
						//bannerクリック
						Singleton<TutorialDirector>.Instance.TryProgress( TutorialFlowTrigger.GachaTopBannerTap );
					};
					allBannerItemObjectList.Add(gachaPortalBannerItemObj);
				}
				// Called after every item is spawned, so the scroll view starts from the beginning
				// of the full list.
				scrollView.ResetPosition();
				ChangeState(State.Ready);
			}
		}

		public override void Close()
		{
			ChangeState(State.Out);
		}

		void EnableAllBannerButton(bool isEnable)
		{
			foreach (GameObject bannerItemObj in allBannerItemObjectList)
			{
				GachaPortalBannerItem bannerItem = bannerItemObj.GetComponent<GachaPortalBannerItem>();
				bannerItem.EnableBannerButton(isEnable);
			}
		}

		private class StateReady : State<GachaPortalBanner>
		{
			float timer;

			public override void Enter(GachaPortalBanner owner)
			{
				// Reset on entry, so a later return to Ready waits the full bannerAnimationDelay
				// again.
				timer = 0f;
			}

			public override void Execute(GachaPortalBanner owner)
			{
				timer += Time.deltaTime;
				if (timer >= owner.bannerAnimationDelay)
				{
					owner.ChangeState(State.In);
				}
			}

			public override void Exit(GachaPortalBanner owner)
			{

			}
		}

		private class StateIn : State<GachaPortalBanner>
		{
			float timer;
			int playAnimationCount;

			public override void Enter(GachaPortalBanner owner)
			{
				// With no banners there is nothing to animate, so the state goes straight to Wait.
				if (owner.allBannerItemObjectList.Count == 0)
				{
					owner.ChangeState(State.Wait);
					return;
				}

				// Starting the timer at the interval makes the first Execute play banner 0 at
				// once. With 3 banners and a 0.2 s interval, they start at about 0, 0.2 and 0.4 s,
				// and then Wait is entered.
				timer = owner.bannerAnimationInterval;
				playAnimationCount = 0;
			}

			public override void Execute(GachaPortalBanner owner)
			{
				timer += Time.deltaTime;
				if (timer >= owner.bannerAnimationInterval)
				{
					GachaPortalBannerItem bannerItem = owner.allBannerItemObjectList[playAnimationCount].GetComponent<GachaPortalBannerItem>();
					bannerItem.PlayAnimation();
					timer = 0f;
					playAnimationCount++;
					if(playAnimationCount >= owner.allBannerItemObjectList.Count)
					{
						owner.ChangeState(State.Wait);
					}
				}
			}

			public override void Exit(GachaPortalBanner owner)
			{

			}
		}

		private class StateWait : State<GachaPortalBanner>
		{
			/// <summary>
			/// Entering Wait tells the tutorial the banners finished showing, after In and again
			/// after Out.
			/// </summary>
			public override void Enter(GachaPortalBanner owner)
			{
				//チュートリアル進行管理
                Singleton<TutorialDirector>.Instance.TryProgress(TutorialFlowTrigger.GachTopBannerDisplayDone);
			}

			public override void Execute(GachaPortalBanner owner)
			{

			}
			
			public override void Exit(GachaPortalBanner owner)
			{

			}
		}

		private class StateOut : State<GachaPortalBanner>
		{
			public override void Enter(GachaPortalBanner owner)
			{
				// An empty list closes immediately, because there are no item animations to wait
				// for.
				if (owner.allBannerItemObjectList.Count == 0)
				{
					owner.isClosed = true;
					owner.ChangeState(State.Wait);
					return;
				}

				owner.EnableAllBannerButton(false);
				foreach (GameObject bannerItemObj in owner.allBannerItemObjectList)
				{
					GachaPortalBannerItem bannerItem = bannerItemObj.GetComponent<GachaPortalBannerItem>();
					bannerItem.PlayAnimation(false);
				}
				// Cleared so the flag stays false until Execute has seen every item closed.
				owner.isClosed = false;
			}

			public override void Execute(GachaPortalBanner owner)
			{
				// Starts by assuming the banners are closed. Any item whose out-animation is still
				// running clears the flag, so Wait follows only when all items report closed.
				owner.isClosed = true;
				foreach (GameObject bannerItemObj in owner.allBannerItemObjectList)
				{
					GachaPortalBannerItem bannerItem = bannerItemObj.GetComponent<GachaPortalBannerItem>();
					if (!bannerItem.IsClosed)
					{
						owner.isClosed = false;
						break;
					}
				}
				if (owner.isClosed) { owner.ChangeState(State.Wait); }
			}

			public override void Exit(GachaPortalBanner owner)
			{

			}
		}
	}
}
