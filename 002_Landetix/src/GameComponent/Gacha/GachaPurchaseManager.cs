using System;
using System.Collections;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.TransactionObject;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// Sends a gacha draw to the game server. Draws paid with a server-side balance (gems, gold,
	/// box gacha tickets) go through a payment; draws paid with ticket items go through the normal
	/// lot, which takes the tickets off locally. Either way the drawn items are cached in the
	/// GachaModel before the success callback runs.
	/// </summary>
	public static class GachaPurchaseManager
	{
		public static void PurchaseGacha(int gachaProductID, CurrencyID currencyID, int quantity, Action onSuccessCallBack, Action onErrorCallBack = null, uint timeLimitedTicketGroupID = 0)
		{
			if (currencyID == CurrencyID.Ticket || currencyID == CurrencyID.TimeLimitedTicket)
			{
				TransactionManager.EnqueueAndExec(new SakashoGetNormalLotItemsAndSave(gachaProductID, quantity, currencyID, onSuccessCallBack, onErrorCallBack, timeLimitedTicketGroupID));
				return;
			}
			// Waits on the transaction itself, which IsSuccess only for a draw, not on the handle.
			var purchase = new SakashoPurchaseLotProduct(gachaProductID, quantity, currencyID);
			TransactionManager.EnqueueAndExec(purchase);
			JobManager.Run(new Job(WaitForPurchase(purchase, onSuccessCallBack, onErrorCallBack), "GachaPurchaseManager"));
		}

		/// <summary>
		/// The tutorial's first gold draw: one draw of the tutorial gold product.
		/// </summary>
		public static void PurchaseFirstGoldGacha(Action onSuccessCallBack, Action onErrorCallBack = null)
		{
			int sakashoProductLabel = ModelFacade.Get<GachaModel>().GetSakashoProductLabelForGoldGachaTutorial();
			GachaProductDao gachaProductDao = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
			GachaProductDaoEntry product = gachaProductDao.GetFirstMatchedEntry<GachaProductDaoEntry>(obj => obj.SakashoProductLabel == sakashoProductLabel);
			if (product == null)
			{
				if (onErrorCallBack != null)
				{
					onErrorCallBack();
				}
				return;
			}
			PurchaseGacha(product.ProductID, CurrencyID.Gold, 1, onSuccessCallBack, onErrorCallBack);
		}

		private static IEnumerator WaitForPurchase(IWaitObject request, Action onSuccessCallBack, Action onErrorCallBack)
		{
			while (!request.IsDone)
			{
				yield return null;
			}
			Action callback = request.IsSuccess ? onSuccessCallBack : onErrorCallBack;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
