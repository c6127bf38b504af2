/*
 * Connects the user model to PvP. It exposes battle power and the current deck, rebuilds the
 * player's unit as a child object from that deck, and pays out and logs the opponent's money when
 * the user wins. Initialize stores the model and the city power-up map and starts a coroutine.
 * While enabled, that coroutine raises BattlePowerTick with the current battle power every 0.2
 * seconds. Two flags control the ticking: one lets the loop continue, and the other stops a second
 * coroutine from running alongside the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix;
using Landetix.HadoopLogs;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Inventory;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpUser : GameBehaviour, IPvpUser
	{
		private UserModel userModel;
		private IPvpUnit unit;
		private Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap;
		private bool isBattlePowerTickEventEnabled;
		private bool isBattlePowerTicking;

		private readonly byte unitID = 1;
		private readonly float battlePowerTickInterval = 0.2f;

		public byte UsableUnitID
		{
			get { return this.unitID; }
		}

		public BattlePower BattlePower
		{
			get { return this.userModel.BattlePower; }
		}

		public byte DeckID
		{
			get { return this.userModel.CurrentDeckID; }
		}

		public IPvpUnit Unit
		{
			get
			{
				// Looked up on every read, so the property follows a unit rebuilt by RefreshUnit.
				this.unit = this.gameObject.GetComponentInChildren (typeof(IPvpUnit)) as IPvpUnit;
				return this.unit;
			}
		}

		/// <summary>
		/// The empty default handler lets the routine raise the event without checking for null.
		/// </summary>
		public event Action<BattlePower> BattlePowerTick = (a) => { };

		public void Initialize(UserModel userModel, Dictionary<uint, CityModel.PowerUpParams> cityPowerUpParamMap)
		{
			this.userModel = userModel;
			this.cityPowerUpParamMap = cityPowerUpParamMap;

			this.StartBattlePowerTick();
		}

		public void RefreshUnit()
		{
			var deckID = this.userModel.CurrentDeckID;
			// A deck ID of 0 leaves the current unit untouched.
			if (deckID == 0)
			{
				return;
			}

			// 既存のUnitを捨てる
			var targetUnit = this.GetComponentInChildren<PvpUnit>();
			if (targetUnit != null)
			{
				Destroy(targetUnit.gameObject);
			}

			// ユニット入手
			this.unit = null;
			// The builder is added only for this call and removed straight after.
			var unitBuilder = this.gameObject.AddComponent<PvpEventPlayerUnitBuilder>();
			unitBuilder.Initialize();
			var unitGameObject = unitBuilder.BuildPlayerUnit(this.gameObject, deckID, this.unitID, this.cityPowerUpParamMap);
			Destroy(unitBuilder);

			// 特殊装填構築
			var specialFeatureBuilder = this.gameObject.GetComponent(typeof(IPvpSpecialFeatureBuilder)) as IPvpSpecialFeatureBuilder;
			specialFeatureBuilder.BuildSpecialFeature(unitGameObject.GetComponentInChildren(typeof(IPvpUnit)) as IPvpUnit);
		}

		public void FinishBattle(bool didUserWin, IPvpOpponent opponent)
		{
			// A loss changes nothing. A win adds the opponent's money, and a log is sent only when
			// that amount is above zero.
			if (didUserWin)
			{
				this.userModel.Money += opponent.AvailableMoney;

				// ログに入れる
				if (opponent.AvailableMoney > 0)
				{
					var money = InventoryModel.GetInventory<InventoryWithOneEntry<InventoryItemMoney>>().Items[0];
					var log = new GetItemLog((int)InventoryItemType.Money.TypeID, (int)money.InstanceID, GetItemLog.ItemFromType.PVP_PRIZE, opponent.AvailableMoney, money.ItemData.ItemName);
					log.Send();
				}
			}
		}
		
		public void StartBattlePowerTick()
		{
			this.isBattlePowerTickEventEnabled = true;
			this.StartCoroutine(this.BattlePowerTickRoutine());
		}

		public void StopBattlePowerTick()
		{
			// The loop checks this flag after each wait, so no further tick is raised once it is
			// cleared.
			this.isBattlePowerTickEventEnabled = false;
		}

		private IEnumerator BattlePowerTickRoutine()
		{
			// Starting, stopping and starting again within one interval makes the second coroutine
			// exit here. The first one sees the flag set again and keeps ticking, so only one loop
			// runs.
			if (this.isBattlePowerTicking)
			{
				yield break;
			}

			this.isBattlePowerTicking = true;

			while (this.isBattlePowerTickEventEnabled)
			{
				this.BattlePowerTick(this.BattlePower);
				yield return new WaitForSeconds(this.battlePowerTickInterval);
			}
			
			this.isBattlePowerTicking = false;
		}
	}
}
