/*
 * Keeps the two battle-power recovery item buttons up to date. Initialize stores the model,
 * subscribes to its recovery event and to the static purchase-completed event. Setup links each
 * item controller to the other before the first refresh. Either event then calls UpdateDisplay,
 * which refreshes both items.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.Shop;
using Landetix.Model;
using Landetix.Model.RankMatch;
using Landetix.Model.Shop;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcHeaderItemController : GameBehaviour
	{
		#region Serialize
		
		[UnityEngine.SerializeField]
		private RmcRecoverBattlePowerItemController recoverBP1ItemCtrl;
		
		[UnityEngine.SerializeField]
		private RmcRecoverBattlePowerItemController recoverBP3ItemCtrl;
		
		[UnityEngine.SerializeField]
		private BattlePowerShopWindowButton bpShopWindowButton;
		#endregion
		#region Inner Variable
		
		private RmcBattlePowerModel battlePowerModel;
		#endregion
		#region Public Function
		
		public void Initialize(RmcBattlePowerModel battlePowerModel)
		{
			this.battlePowerModel = battlePowerModel;
			// Any recovery on the model refreshes both item buttons, whichever item was used.
			this.battlePowerModel.OnRecoverBattlePower += delegate(RmcRecoverBattlePowerItemModel recoverBPItemModel)
			{
				UpdateDisplay();
			};
			
			bpShopWindowButton.Initialize(null, null);
			
			recoverBP1ItemCtrl.Initialize(false);
			recoverBP3ItemCtrl.Initialize(false);
			
			ShopPurchaseProduct.OnCompletePurchaseTransaction += OnCompletePurchaseTransaction;
		}
		
		public void Setup()
		{
			// Each controller receives its sibling; this reads the model, so Initialize must run
			// first.
			recoverBP1ItemCtrl.Setup(battlePowerModel.RecoverBP1ItemModel, recoverBP3ItemCtrl);
			recoverBP3ItemCtrl.Setup(battlePowerModel.RecoverBP3ItemModel, recoverBP1ItemCtrl);
			
			UpdateDisplay();
		}
		
		public void UpdateDisplay()
		{
			recoverBP1ItemCtrl.UpdateDisplay();
			recoverBP3ItemCtrl.UpdateDisplay();
		}
		#endregion
		#region Event Listener
		
		private void OnCompletePurchaseTransaction(ShopPurchaseProduct shopPurchaseProduct)
		{
			// Null-checked, and only recover-battle-power purchases trigger a refresh.
			if (shopPurchaseProduct != null && shopPurchaseProduct.Product != null &&
				shopPurchaseProduct.Product.ItemType == ShopProductType.RecoverBattlePower)
				UpdateDisplay();
		}
		
		private void OnDestroy()
		{
			// The event is static and outlives this component, so the handler is removed when the
			// component is destroyed.
			ShopPurchaseProduct.OnCompletePurchaseTransaction -= OnCompletePurchaseTransaction;
		}
		#endregion
	}
}
