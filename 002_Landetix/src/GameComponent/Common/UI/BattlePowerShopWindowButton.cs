using System;
using Landetix.GameComponent.Shop;
using Landetix.Model.Shop;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// The shop button beside a battle power display: a click opens the item shop at its battle
	/// power recovery products; the callbacks given to Initialize run when the shop opens and when
	/// it is left.
	/// </summary>
	public class BattlePowerShopWindowButton : GameBehaviour
	{
		private Action onOpenShopWindow;

		private Action onCloseShopWindow;

		public void Initialize(Action onOpenShopWindow, Action onCloseShopWindow)
		{
			this.onOpenShopWindow = onOpenShopWindow;
			this.onCloseShopWindow = onCloseShopWindow;
		}

		public void OnClick()
		{
			ShopWindow shopWindow = GameDialogFactory.CreateDialog<ShopWindow>(gameObject.GetParentPanel().gameObject, "Prefabs/Shop/ShopWindow");
			shopWindow.DestroyOnClose = true;
			shopWindow.ShouldShowGemInfoBanner = true;
			shopWindow.InitialState = ShopWindow.DisplayState.ItemShop;
			shopWindow.InitialItemShopDialogDisplayState = ItemShopDialog.DisplayState.Products;
			shopWindow.InitialItemShopProductType = ShopProductType.RecoverBattlePower;
			shopWindow.BackAction += delegate
			{
				if (onCloseShopWindow != null)
				{
					onCloseShopWindow();
				}
			};
			shopWindow.gameObject.ToForefront();
			shopWindow.Open();
			if (onOpenShopWindow != null)
			{
				onOpenShopWindow();
			}
		}
	}
}
