/*
 * Keeps a UINumber showing the player's gem count in step with the inventory. The gem item is
 * fetched once and then cached. Start can draw the count and registers OnGemChanged for gem
 * updates, and OnDestroy removes that handler.
 */
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.Other
{
	[RequireComponent( typeof(UIWidget) )]
	public class GemInfoBanner : GameBehaviour
	{
		[SerializeField] private UINumber gemCountNumber;
        private IInventoryItem gemItem;

        [SerializeField] private bool isInitializeAtStart = true;

        public IInventoryItem GemItem
        {
            get {
                // Looked up on first access; if InventoryModel.Gem returns null, it is asked again
                // on the next access.
                if (this.gemItem == null)
                {
                    this.gemItem = InventoryModel.Gem();
                }
                return this.gemItem;
            }
        }

        public int Current
        {
            get {
                // Reports 0 while no gem item is found.
                return (int)(this.GemItem != null ? this.GemItem.Count : 0);
            }
        }

		void Start()
		{
            // ここに書かないと「アイテム詳細」の下の所持素材一覧に遷移して戻った時に素材入手数が更新されない
            if (this.isInitializeAtStart)
            {
                this.Rebuild();
            }

            InventoryModifiedEvent.AddHandler (InventoryModifiedEvent.EventType.GemUpdated, this.OnGemChanged);
		}

		void OnDestroy()
		{
			InventoryModifiedEvent.RemoveHandler (InventoryModifiedEvent.EventType.GemUpdated, this.OnGemChanged);
		}

		public void Rebuild()
		{
            // Does nothing when no UINumber is assigned.
            if (this.gemCountNumber != null)
			{
				this.gemCountNumber.Number = (int)this.GemItem.Count;
			}
		}

		void OnGemChanged()
		{
			this.Rebuild ();
		}
	}
}
