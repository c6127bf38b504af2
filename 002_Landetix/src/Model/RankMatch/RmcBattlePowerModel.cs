/*
 * Wraps a BattlePower together with two recovery-item models, one restoring 1 and one restoring 3,
 * and relays their recovery callbacks through OnRecoverBattlePower. A per-frame job raises
 * BattlePowerTick with the wrapped BattlePower until StopTickJob is called. ConsumeItem spends
 * whichever recovery item is usable, preferring the 1-point item, and logs the use.
 */
using System;
using System.Collections;
using UnityEngine;
using TeldaRel;
using Landetix.HadoopLogs;
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;
using Landetix.Model.Battle;

namespace Landetix.Model.RankMatch
{
	public class RmcBattlePowerModel
	{
		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check even
		/// when nothing has subscribed.
		/// </summary>
		public event Action<BattlePower> BattlePowerTick = (BattlePower a) => { };
		public event Action<RmcRecoverBattlePowerItemModel> OnRecoverBattlePower = (RmcRecoverBattlePowerItemModel a) => { };

		public RmcBattlePowerModel(BattlePower battlePower)
		{
			this.BattlePower = battlePower;

			// The item models receive this wrapper rather than the event's current value, so
			// handlers added to OnRecoverBattlePower after construction are still reached.
			Action<RmcRecoverBattlePowerItemModel> onRecoverBP = delegate(RmcRecoverBattlePowerItemModel recoverBPItemModel)
			{
				OnRecoverBattlePower(recoverBPItemModel);
			};

			this.RecoverBP1ItemModel = new RmcRecoverBattlePowerItemModel(this.BattlePower,
			                                                              InventoryItemType.BattlePowerRecoverItem1,
			                                                              1,
			                                                              onRecoverBP);
			this.RecoverBP3ItemModel = new RmcRecoverBattlePowerItemModel(this.BattlePower,
			                                                              InventoryItemType.BattlePowerRecoverItem3,
			                                                              3,
			                                                              onRecoverBP);
		}

		public BattlePower BattlePower { get; private set; }
		
		public RmcRecoverBattlePowerItemModel RecoverBP1ItemModel { get; private set; }
		
		public RmcRecoverBattlePowerItemModel RecoverBP3ItemModel { get; private set; }

		public int Value { get { return this.BattlePower.Value; } }

		public void StartTickJob()
		{
			JobManager.Run(new Job(this.BattlePowerTickRoutine(), "RmcBattlePowerTick"));
		}

		public void StopTickJob()
		{
			this.stopTickJob = true;
		}

		/// <summary>
		/// Each step checks the stop flag first, then raises BattlePowerTick and waits one frame.
		/// The flag is never cleared, so any job started after StopTickJob ends on its first step
		/// without raising.
		/// </summary>
		private IEnumerator BattlePowerTickRoutine()
		{
			while (true)
			{
				if (this.stopTickJob)
				{
					yield break;
				}

				this.BattlePowerTick(this.BattlePower);
				yield return null;
			}
		}

		public bool Reduce(int n)
		{
			return this.BattlePower.Reduce(n);
		}
		
		public bool CanConsumeItemBP1
		{
			get { return this.RecoverBP1ItemModel.CanConsume; }
		}

		public bool CanConsumeItemBP3
		{
			get { return this.RecoverBP3ItemModel.CanConsume; }
		}
		
		public bool CanConsumeItem
		{
			get { return this.CanConsumeItemBP1 || this.CanConsumeItemBP3; }
		}

		/// <summary>
		/// The 3-point item is tried only when the 1-point item cannot be consumed. If CanConsume
		/// was true but Consume fails, this throws instead of trying the other item. A successful
		/// consume logs one item use, and false means neither item could be consumed.
		/// </summary>
		public bool ConsumeItem()
		{
			if (this.RecoverBP1ItemModel.CanConsume)
			{
				bool isSucceeded = this.RecoverBP1ItemModel.Consume();
				if (false == isSucceeded)
				{
					throw new Exception(string.Format("Could not consume RecoverBattlePowerItem[RecoverAmount:1]!"));
				}

				UseItemLog.Send(InventoryItemType.BattlePowerRecoverItem1,
				                InventoryItemType.BattlePowerRecoverItem1.ElementID,
				                1,
				                UseItemLog.UsePurposeType.EVENT_RANKMATCH,
				                0);
				return true;
			}
			else if (this.RecoverBP3ItemModel.CanConsume)
			{
				bool isSucceeded = this.RecoverBP3ItemModel.Consume();
				if (false == isSucceeded)
				{
					throw new Exception(string.Format("Could not consume RecoverBattlePowerItem[RecoverAmount:3]!"));
				}

				UseItemLog.Send(InventoryItemType.BattlePowerRecoverItem3,
				                InventoryItemType.BattlePowerRecoverItem3.ElementID,
				                1,
				                UseItemLog.UsePurposeType.EVENT_RANKMATCH,
				                0);
				return true;
			}

			return false;
		}


		private bool stopTickJob = false;
	}
}
