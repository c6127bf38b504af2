/*
 * Runs the rank-match panel that holds two battle-power recovery item controls, a battle-power
 * shop button and two animated buttons. Initialize stores the model and subscribes to its recovery
 * event and to the static purchase event. Setup reads that model, so Initialize must run first.
 * Show and Hide each start two button animations at once and call onFinish only after both have
 * ended. Both item displays are refreshed on Show, after any recovery, and after a purchase of a
 * RecoverBattlePower product.
 */
using System;
using System.Collections;
using Landetix.Library;
using Landetix.Model.RankMatch;
using Landetix.Model.Shop;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcAdvanceRecoverItemController : GameBehaviour
	{
		#region Field

		[SerializeField]
		private RmcRecoverBattlePowerItemController recoverBP1ItemCtrl;
		[SerializeField]
		private RmcRecoverBattlePowerItemController recoverBP3ItemCtrl;
		
		[SerializeField]
		private BattlePowerShopWindowButton bpShopWindowButton;
		
		[SerializeField]
		private Animation recoverBPButtonAnim;
		[SerializeField]
		private Animation changeDeckButtonAnim;

		private RmcBattlePowerModel battlePowerModel;

		#endregion Field
		
		#region Function
		
		public void Initialize(RmcBattlePowerModel battlePowerModel)
		{
			this.battlePowerModel = battlePowerModel;
			this.battlePowerModel.OnRecoverBattlePower += OnRecoverBattlePower;
			
			recoverBP1ItemCtrl.Initialize(true);
			recoverBP3ItemCtrl.Initialize(true);

			// The purchase event is static, so it outlives this component; OnDestroy removes the
			// handler.
			ShopPurchaseProduct.OnCompletePurchaseTransaction += OnCompletePurchaseTransaction;
		}
		
		public void Setup()
		{
			// The first callback hides the HUD footer and the second shows it again in RankMatch
			// mode.
			this.bpShopWindowButton.Initialize(() => { HudManager.HideFooter(); }, () => { HudManager.ShowFooter(HudMode.RankMatch); });
			// Each item controller is given the other as its second argument, so the 1 and 3
			// controls are linked both ways.
			this.recoverBP1ItemCtrl.Setup(this.battlePowerModel.RecoverBP1ItemModel, recoverBP3ItemCtrl);
			this.recoverBP3ItemCtrl.Setup(this.battlePowerModel.RecoverBP3ItemModel , recoverBP1ItemCtrl);

			ResetAnimation();
		}
		
		public void Show(Action onFinish = null)
		{
			StartCoroutine(ShowRoutine(onFinish));
		}
		
		IEnumerator ShowRoutine(Action onFinish)
		{
			// Both buttons are rewound to the start of their In clips before playing, so a
			// repeated Show starts from the same pose.
			ResetAnimation();
			
			UpdateDisplay();

			// Counts animations still running: two increments bring it to 2, and each completion
			// callback subtracts 1, so the loop below ends only when both have finished (2 → 1 →
			// 0).
			int waitCount;
			
			waitCount = 0;
			waitCount++;
			StartCoroutine(recoverBPButtonAnim.PlayWithCallback("TaikoUISetIn", () =>
			{
				waitCount--;
			}));
			
			waitCount++;
			StartCoroutine(changeDeckButtonAnim.PlayWithCallback("BtnDeckChangeIn", () =>
			{
				waitCount--;
			}));
			
			while (waitCount > 0)
			{
				yield return null;
			}
			
			if (onFinish != null)
			{
				onFinish();
			}
		}
		
		public void Hide(Action onFinish = null)
		{
			StartCoroutine(HideRoutine(onFinish));
		}

		/// <summary>
		/// Uses the same two-counter wait as ShowRoutine with the Out clips, but does not rewind
		/// first, so the clips start from the current pose.
		/// </summary>
		private IEnumerator HideRoutine(Action onFinish)
		{
			int waitCount;
			
			waitCount = 0;
			waitCount++;
			StartCoroutine(recoverBPButtonAnim.PlayWithCallback("TaikoUISetOut", () =>
			                                                    {
				waitCount--;
			}));
			
			waitCount++;
			StartCoroutine(changeDeckButtonAnim.PlayWithCallback("BtnDeckChangeOut", () =>
			                                                     {
				waitCount--;
			}));

			while (waitCount > 0)
			{
				yield return null;
			}
			
			if (onFinish != null)
			{
				onFinish();
			}
		}

		/// <summary>
		/// Used by Setup and at the start of every Show.
		/// </summary>
		private void ResetAnimation()
		{
			recoverBPButtonAnim.SampleBegin("TaikoUISetIn");
			changeDeckButtonAnim.SampleBegin("BtnDeckChangeIn");
		}

		public void UpdateDisplay()
		{
			recoverBP1ItemCtrl.UpdateDisplay();
			recoverBP3ItemCtrl.UpdateDisplay();
		}
		
		private void OnRecoverBattlePower(RmcRecoverBattlePowerItemModel recoverBPItemModel)
		{
			UpdateDisplay();
		}

		private void OnCompletePurchaseTransaction(ShopPurchaseProduct shopPurchaseProduct)
		{
			// Ignores null purchases, null products and any product type other than
			// RecoverBattlePower.
			if (shopPurchaseProduct != null && shopPurchaseProduct.Product != null && shopPurchaseProduct.Product.ItemType == ShopProductType.RecoverBattlePower)
			{
				UpdateDisplay();
			}
		}

		#endregion Function

		#region LifeCycle with MonoBehaviour
		
		void OnDestroy()
		{
			ShopPurchaseProduct.OnCompletePurchaseTransaction -= OnCompletePurchaseTransaction;
		}
		#endregion LifeCycle with MonoBehaviour
	}
}
