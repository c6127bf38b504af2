/*
 * Builds the reward view for an area. It instantiates the view prefab under a given root and looks
 * up the area's reward entries in master data. It turns their gift IDs into gifts and adds one
 * loot cell with an item icon for each non-null gift. The initializers of the panel and every cell
 * run in parallel, and onComplete receives the panel controller once all of them finish. The loot
 * grid is shifted sideways so that fewer than four cells stay centred.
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
using Landetix.Model.WorldMap.RewardDetail;
using TeldaRel.Transaction;
using Landetix.Model.Item;
using Landetix.GameComponent.NPCWarField.Model.Unit;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class NPCRewardDetailViewController : GameBehaviour
	{
		[SerializeField]
		private GameObject prefabRewardDetailView;

		private GameObject rewardDetailView;

		[SerializeField]
		private GameObject prefabLootCellView;
		[SerializeField]
		private GameObject prefabItemIcon;
		
		private NPCRewardDetailController controller;
		private WarFieldRewardDetailViewModel viewModel;
		
		// Use this for initialization
		private void Start ()
		{
		}
		
		// Update is called once per frame
		private void Update ()
		{
		}

		public IEnumerator GetInitializer()
		{
			yield return new WaitForSeconds(1f);
		}
		
		/// <summary>
		/// The first initializer in the list belongs to the panel, and every following one belongs
		/// to a loot cell.
		/// </summary>
		public IEnumerator BuildInitializer (IArea targetArea,GameObject root,WarFieldController warFieldController,System.Action<NPCRewardDetailController> onComplete)
		{
			this.rewardDetailView = NGUITools.AddChild (root, prefabRewardDetailView);
			this.controller = this.rewardDetailView.GetComponent<NPCRewardDetailController> ();
			this.controller.TargetArea = targetArea;
			List<IEnumerator> initializers = new List<IEnumerator> ();
			IEnumerator initializer = this.controller.GetInitializer ();
			initializers.Add (initializer);

			uint lootCount = 0;

			NPCWarFieldAreaRewardMaster npcWarFieldAreaRewardMasterDao = (NPCWarFieldAreaRewardMaster)HeapManager.Get(typeof(NPCWarFieldAreaRewardMaster).ToString());

			List<NPCWarFieldAreaRewardMasterEntry> rewards = npcWarFieldAreaRewardMasterDao.FindAllByAreaID(targetArea.ID);

			GiftBundleListModel gifts = null;
			List<uint> giftIDs = new List<uint>();
			// With no reward entries, gifts stays null and the early return below applies.
			if(rewards.Count>0)
			{


				foreach(var r in rewards)
				{
					giftIDs.Add(r.GiftID);
				}
				GiftBundleListModelBuilder giftBundleListModelBuilder =  new GiftBundleListModelBuilder();
				gifts = giftBundleListModelBuilder.BuildByGiftIDs(giftIDs);
			}

			// This returns without running the collected initializers or calling onComplete.
			if(gifts == null)
			{
				//アイテムがない場合の表示は不要になった
				yield break;
			}

			/* 報酬の表示 */


			gifts.GetGiftList().ForEach(gift=>{
				if(gift != null)
				{
					// Only non-null gifts are counted, so the grid offset matches the number of
					// cells actually created.
					lootCount++;
					GameObject parent = NGUITools.AddChild(this.controller.GetParentRootForLootCandidates(),this.prefabLootCellView);
					GameObject itemIconRoot = NGUITools.AddChild(parent,prefabItemIcon);
					NPCRewardDetailLootCellController controller = parent.GetComponent<NPCRewardDetailLootCellController>();
					IEnumerator cellInitializer = controller.GetInitializer(gift,itemIconRoot.GetComponent<ItemIcon>());
					initializers.Add (cellInitializer);

				}
			});

			GameObject gridLootCandidates = this.controller.GetParentRootForLootCandidates ();

			float offsetX = GetLootCandidatesOffset(lootCount);
			Vector2 currentPosition = gridLootCandidates.transform.localPosition;

			currentPosition.x += offsetX;
			gridLootCandidates.transform.localPosition = currentPosition;

			CoroutineManager.Instance.StartCoroutineParallelly (initializers, () => {
				onComplete(this.controller);
			});
		}

		private float GetLootCandidatesOffset(uint count)
		{
			uint width = 140;
			uint maxCount = 4;
			// The cells are 140 wide with room for 4. Two cells shift the grid by 140×(4−2)/2 =
			// 140, four cells shift it by 0, and five cells give −70. The subtraction happens in
			// float, so a count above 4 gives a negative offset rather than wrapping around.
			float offset = (float)width * ((float)maxCount - (float)count) * 1.0f / 2.0f;
			return offset;
		}

		public void DestroyRewardDetailView()
		{
			// Destroys the view instance created by BuildInitializer.
			Destroy(this.rewardDetailView);
		}
	}
}
