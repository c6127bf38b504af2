/*
 * Runs the loot count-up on the first display in battleLootDispList and reports through
 * IsShowingCountUp whether it is running. The flag is cleared in a wrapper just before the
 * caller's callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// ドロップアイテムカウントアップの処理を行うコンポーネント.
	/// </summary>
	public class BattleLoot	: GameBehaviour
	{
		[SerializeField]
		List<BattleLootDisp> battleLootDispList = new List<BattleLootDisp>();

		public bool IsShowingCountUp
		{
			get { return isShowingCountUp; }
		}
		bool isShowingCountUp = false;

		public void Initialize()
		{
			foreach (BattleLootDisp disp in battleLootDispList)
			{
				disp.Initialize();
			}
			isShowingCountUp = false;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Matches any element, so Find returns the first display, or null for an empty list.
		/// </summary>
		static Predicate<BattleLootDisp> equ = x => true;

		public void ShowCountUp(int dropCount, int maxDropCount, Action finishCallback)
		{
			var lootDispUI = battleLootDispList.Find(equ);
			// With no display, a warning is logged and the callback runs at once.
			if (lootDispUI == null)
			{
				Debug.LogWarning(string.Format("there is no lootDispUI"));
				if (finishCallback != null) { finishCallback(); }
				return;
			}
			
			isShowingCountUp = true;

			Action LootFinishCallback = () =>
			{
				isShowingCountUp = false;
				if (finishCallback != null) { finishCallback(); }
			};
			lootDispUI.ShowCountUp(dropCount, maxDropCount, LootFinishCallback);
		}
	}
}
