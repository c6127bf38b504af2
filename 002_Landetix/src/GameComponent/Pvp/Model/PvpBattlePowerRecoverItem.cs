/*
 * Manages one kind of battle power recovery item for a PvP user found among this component's
 * parents. Initialize must run first to create the inventory and store the consume callback.
 * CanConsume checks the stock and the power cap. Consume repeats those checks, recovers power,
 * then takes one item. On success it calls onConsumed, then the caller's callback, then sends a
 * use-item log.
 */
using System;
using System.Collections;
using Landetix.HadoopLogs;
using Landetix.Model;
using Landetix.Model.Inventory;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpBattlePowerRecoverItem : GameBehaviour, IPvpBattlePowerRecoverItem
	{
		public BattlePowerRecoverItemInventory BattlePowerRecoverItemInventory { get; private set; }
		public uint Amount 
		{ 
			get 
			{
				// Only the first inventory entry counts; an empty inventory reports 0.
				return BattlePowerRecoverItemInventory.ItemCount > 0 ?
					BattlePowerRecoverItemInventory.Items[0].Count : 0; 
			}
		}
		public int RecoverAmount { get; private set; }

		private Action<PvpBattlePowerRecoverItem> onConsumed;

		public void Initialize(InventoryItemType itemType, int recoverAmount, Action<PvpBattlePowerRecoverItem> onConsumed)
		{
			this.BattlePowerRecoverItemInventory = new BattlePowerRecoverItemInventory(itemType);
			this.RecoverAmount = recoverAmount;
			this.onConsumed = onConsumed;
		}

		public bool CanConsume()
		{
			if(BattlePowerRecoverItemInventory.Items.Count == 0)
				return false;

			var item = BattlePowerRecoverItemInventory.Items[0];
			if(item.Count == 0)
				return false;

			var pvpUser = GetComponentInParent(typeof(IPvpUser)) as IPvpUser;
			if(pvpUser.BattlePower.Value >= BattlePower.MaxValue)
				return false;
		
			return true;
		}

		public void Consume(Action<bool> callback)
		{
			// ConsumeRoutine never yields a value, so StartCoroutine runs it to completion before
			// Consume returns.
			StartCoroutine (ConsumeRoutine(callback));
		}

		private IEnumerator ConsumeRoutine(Action<bool> callback)
		{
			Debug.Log ("Consuming battle power recover item. " + 
			           "RecoverAmount:" + RecoverAmount +
			           " OwnAmount:" + this.Amount +
			           " ItemType:" + this.BattlePowerRecoverItemInventory.ItemType);
			
			if(BattlePowerRecoverItemInventory.Items.Count == 0) {
				Debug.LogWarning("Inventory not exists.");
				if(callback != null) callback(false);
				yield break;
			}

			var item = BattlePowerRecoverItemInventory.Items[0];
			// The recovered amount comes from the item data, not from the RecoverAmount property,
			// which only appears in the debug message.
			var recoverAmount = ((BattlePowerRecoverItemData)item.ItemData).RecoverAmount;
			if(item.Count == 0) {
				if(callback != null) callback(false);
				Debug.LogWarning("Lack of item amount.");
				yield break;
			}

			var pvpUser = GetComponentInParent(typeof(IPvpUser)) as IPvpUser;
			if(pvpUser.BattlePower.Value >= BattlePower.MaxValue) {
				if(callback != null) callback(false);
				Debug.LogWarning(string.Format("Max battle power: {0}", pvpUser.BattlePower.Value));
				yield break;
			}

			// Power is recovered before the item count is decreased, and either step failing
			// reports false to the callback.
			if(!pvpUser.BattlePower.Recover(recoverAmount)) {
				if(callback != null) callback(false);
				Debug.LogWarning("Recover battle power failed.");
				yield break;
			}

			if(!item.Decrease(1)) {
				if(callback != null) callback(false);
				Debug.LogWarning("Decrease item failed.");
				yield break;
			}

			if(onConsumed != null) {
				onConsumed(this);
			}

			if(callback != null) callback(true);

			// The log is sent only after a successful consume, with a use count of 1 and a pvp
			// result of 0.
			var itemType = item.ItemData.ItemType;
			var elementID = item.ItemData.ItemType.ElementID;
			UseItemLog.UsePurposeType usePurposeType = UseItemLog.UsePurposeType.PVP;
			int pvpResult = 0;
			UseItemLog.Send(itemType,
							elementID,
							1, // useElementCount
							usePurposeType,
							pvpResult // pvp_result
							);
		}
	}
}
