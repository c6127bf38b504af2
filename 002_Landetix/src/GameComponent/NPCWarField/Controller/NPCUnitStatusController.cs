/*
 * Full-screen modal that lists the enemy units of an area. For each unit it shows the leader
 * character and the sub characters, and from here the player can switch to the area's reward
 * dialog. Initialize must run before the first Show. It maps detail controllers by slot and finds
 * the reward dialog under the same UIRoot. PlayShow builds the character views the first time and
 * waits for all their initializers to finish in parallel. OnClickClose destroys those views and
 * resets the flag, so the next show rebuilds them. OnClickReward hides this dialog and shows the
 * reward dialog, whose buttons either bring this dialog back or close everything.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.NPCWarField.Model;
using System;
using Landetix.Model.WarField; 
using Landetix.GameComponent.Character.Controller;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.Model.DeckCharacter;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.NPCWarField.Controller.UnitDetail;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCUnitStatusController : FullScreenModalController
	{
		private System.Action onClickClose;

		[SerializeField]
		private GameObject contentRoot;

		[SerializeField]
		private GameObject closeButton;

		[SerializeField]
		private GameObject rewardButton;
		private List<IUnit> currentUnitList;

		private List<GameObject> enemyCharacterViewList = new List<GameObject>();
		private List<GameObject> leaderCharacterViewList = new List<GameObject>();

		private NPCRewardDetailTopController rewardDetailController;

		/// <summary>
		/// Slot IDs run from 1 up to and including this value.
		/// </summary>
		private static byte maxSlotID = 3;
		private Dictionary<byte,NPCCharacterDetailController> npcCharacterDetailControllerByBySlotID;
		[SerializeField]
		private UILabel areaNumberLabel;
		[SerializeField]
		private List<NPCEnemyUnitsCellController> enemyUnitsCellControllerList;
		[SerializeField]
		private GameObject prefabEnemyCharacterView;
		[SerializeField]
		private GameObject prefabLeaderCharacterView;
		private bool isInitialized;
		protected override void Start ()
		{
			base.Start();
			ButtonController closeButtonController = closeButton.GetComponentInChildren<ButtonController>();
			closeButtonController.Click += this.OnClickClose;
			this.destroy += ()=>{closeButtonController.Click -= this.OnClickClose;};

			ButtonController rewardButtonController = rewardButton.GetComponentInChildren<ButtonController>();
			rewardButtonController.Click += this.OnClickReward;
			this.destroy += ()=>{rewardButtonController.Click -= this.OnClickReward;};
		}
		
		public void Initialize (WarFieldController warFieldController)
		{
			this.npcCharacterDetailControllerByBySlotID = new Dictionary<byte, NPCCharacterDetailController>();
			Transform root = this.contentRoot.transform;
			// A missing child or component is skipped, so the map can hold fewer than three slots.
			for(byte i = 1;i<=maxSlotID;i++)
			{
				Transform trans = root.FindChild(string.Format("NPCCharacterDetail{0}",i.ToString()));
				if(trans == null)
					continue;
				NPCCharacterDetailController detailController = trans.GetComponent<NPCCharacterDetailController>();
				if(detailController == null)
					continue;
				detailController.Initialize(warFieldController);
				this.npcCharacterDetailControllerByBySlotID.Add(i , detailController);
			}

			this.BasicDialogAnimationController.TitleOrnamentShowAnimationName 		= "DialogSmallTitleOrnament@Show";
			this.BasicDialogAnimationController.TitleOrnamentHideAnimationName 		= "DialogSmallTitleOrnament@Hide";

			UIRoot root1 = transform.GetComponentInParent<UIRoot>();
			// The reward dialog is found anywhere under the same UIRoot and stays inactive until
			// OnClickReward shows it.
			rewardDetailController = root1.GetComponentInChildren<NPCRewardDetailTopController>();
			rewardDetailController.Initialize(warFieldController);
			rewardDetailController.gameObject.SetActive(false);
		}

		private void OnClickClose()
		{
			// The created character views are destroyed and the lists cleared, so PlayShow adds
			// fresh views rather than stacking them on old ones.
			enemyCharacterViewList.ForEach(enemyCharacterView=>{
				GameObject.Destroy(enemyCharacterView);
			});
			
			leaderCharacterViewList.ForEach(leaderCharacterView=>{
				GameObject.Destroy(leaderCharacterView);
			});
			this.isInitialized = false;
			this.enemyCharacterViewList.Clear();
			this.leaderCharacterViewList.Clear();
			this.HideBackgroundOnHide 				= true;
			this.ShowHudAfterHide 					= true;
			this.ShowFooterAfterHide				= true;
			this.DialogTransitionMode = Landetix.GameComponent.NPCWarField.Controller.DialogTransitionMode.Normal;

			this.Hide (()=>{
				
				var callback = this.onClickClose;
				// The callback is cleared before it runs, so it fires at most once for each Show.
				this.onClickClose = null;
				if(callback != null)
					callback();

			});
		}

		private void OnClickReward()
		{
			// The background, HUD and footer are left as they are because the reward dialog takes
			// over the screen.
			this.HideBackgroundOnHide 				= false;
			this.ShowHudAfterHide 					= false;
			this.ShowFooterAfterHide				= false;
			this.DialogTransitionMode = Landetix.GameComponent.NPCWarField.Controller.DialogTransitionMode.Normal;


			// The reward dialog is told not to change the HUD, footer or background, since this
			// dialog has already set them.
			this.rewardDetailController.HideHudBeforeShow = false;
			this.rewardDetailController.HideFooterBeforeShow = false;
			this.rewardDetailController.ShowBackgroundOnShow = false;
			rewardDetailController.DialogTransitionMode = Landetix.GameComponent.NPCWarField.Controller.DialogTransitionMode.Normal;
			this.Hide (()=>{
				// These flags apply when the reward dialog's unit button calls Show again, so this
				// dialog slides in from the left without touching the HUD or background.
				this.HideHudBeforeShow = false;
				this.HideFooterBeforeShow = false;
				this.ShowBackgroundOnShow = false;
				this.DialogTransitionMode = Landetix.GameComponent.NPCWarField.Controller.DialogTransitionMode.SlideLeft;
				// The first unit's area is used, so currentUnitList must not be empty at this
				// point.
				rewardDetailController.Show(currentUnitList[0].CurrentArea,()=>{

					this.Show(null);
				},()=>{
					// Closing from the reward dialog runs the full close here, which destroys the
					// views and runs the stored close callback.
					this.OnClickClose();
				
				},null
				);

			});
		}

		public void Show (List<IUnit> unitList,System.Action onClickClose, System.Action callback)
		{
			this.currentUnitList = unitList;
			this.onClickClose = onClickClose;
			
			this.Show (callback);
			
			// The area number comes from the first unit, so area 2 gives "第2陣". An empty list
			// leaves the label unchanged.
			if(unitList.Count>0 && areaNumberLabel != null)areaNumberLabel.text = "第"+unitList[0].CurrentArea.AreaNumber+"陣";
		}

		protected override IEnumerator PlayShow ()
		{
			if(!isInitialized)
			{
				WarFieldEnemyUnitMaster enemyUnitMaster = (WarFieldEnemyUnitMaster)TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldEnemyUnitMaster).ToString());

				List<IEnumerator> initializers = new List<IEnumerator>();

				int idx = 0;
				// Each unit must be an Enemy, because the cast result is used without a check. The
				// cell list also needs at least as many entries as there are units, since idx
				// indexes it.
				currentUnitList.ForEach(unit=>{

					Model.Unit.Enemy enemyUnit = unit as Model.Unit.Enemy;
					WarFieldEnemyUnitMasterEntry enemyUnitMasterEntry = (WarFieldEnemyUnitMasterEntry)enemyUnitMaster.GetEntry(enemyUnit.EnemeyUnitID.ToString());
					EnemyUnit viewModel = new EnemyUnit(enemyUnitMasterEntry);
					var controller = enemyUnitsCellControllerList[idx];
					var init1 = controller.GetInitializer(viewModel);
					initializers.Add (init1);

					viewModel.SubCharacters.ForEach(enemyCharacter=>{
						GameObject enemyCharacterView = NGUITools.AddChild(controller.SubCharactersGrid,this.prefabEnemyCharacterView);
						this.enemyCharacterViewList.Add(enemyCharacterView);

						var enemyCharacterController = enemyCharacterView.GetComponent<ListEnemyCharacterController>();
						IEnumerator initializer = enemyCharacterController.GetInitializer (TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache, enemyCharacter);
						initializers.Add (initializer);
					});


					// The grid is repositioned right after the children are added, before their
					// initializers have run.
					controller.SubCharactersGrid.GetComponent<UIGrid>().Reposition();


					GameObject leaderCharacter = NGUITools.AddChild(controller.LeaderCharacterHolder,this.prefabLeaderCharacterView);
					this.leaderCharacterViewList.Add(leaderCharacter);
					DeckEnemyCharacterController deckEnemyCharacterController = leaderCharacter.GetComponent<DeckEnemyCharacterController>();
					// The leader view gets the unit's main character. The null and false arguments
					// are passed exactly as given.
					IEnumerator initializer2 = deckEnemyCharacterController.GetInitializer(TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache, new DeckEnemyCharacterViewModel(viewModel.MainCharacter, null, false, false));
					initializers.Add(initializer2);
					idx++;
				});
				// The flag is set before the initializers finish, and the loop below waits on
				// isDone instead.
				isInitialized = true;
				bool isDone = false;
				CoroutineManager.Instance.StartCoroutineParallelly (initializers, () => {
					isDone = true;
				});

				while(!isDone)yield return null;
			}

			leaderCharacterViewList.ForEach(leaderCharacterView=>{
				// Long-tap is turned off on every leader icon each time the dialog is shown.
				UILongTapIcon icon = leaderCharacterView.GetComponentInChildren<UILongTapIcon>();
				if(icon != null)
					icon.enabled = false;
			});
			this.RemoveOffset ();
			
			int waitCount = 1;
			
			this.BasicDialogAnimationController.Show (() => {
				waitCount--;
			});
			
			while (waitCount > 0) {
				yield return null;
			}
		}
		
		protected override IEnumerator PlayHide ()
		{
			int waitCount = 1;
			
			// Waits for the hide animation to finish before the offset is restored.
			this.BasicDialogAnimationController.Hide (() => {
				waitCount--;
			});
			
			while (waitCount > 0) {
				yield return null;
			}
			
			this.ResetOffset ();
		}
		
		public override void Back ()
		{
			// The back action performs the same full close as the close button.
			this.OnClickClose ();
		}
	}
}
