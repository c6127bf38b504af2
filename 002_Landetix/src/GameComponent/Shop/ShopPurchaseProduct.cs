/*
 * Runs the full purchase flow for one shop product and records how it ended in CompState.
 * Transaction first rejects a missing or unavailable product, shows an extra warning in CBT
 * builds, then asks the player to confirm with a text chosen by currency.
 * PurchaseAPICallSubCoroutine sends the purchase behind a communication dialog. On success it
 * shows a completion dialog, reports in-app prices and fires the completion events. Known server
 * errors show a matching dialog, and a missing birth year is collected before the whole API step
 * is retried.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.Model.Shop;
using Landetix.TransactionObject;
using TeldaRel.Transaction;
using TeldaRel.Localize;
using Landetix.GameComponent.Common.Sound;
using Landetix.HadoopLogs;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Object = UnityEngine.Object;
using System;

namespace Landetix.GameComponent.Shop
{
	public class ShopPurchaseProduct : ShopTransaction
	{
		/// <summary>
		/// Outcome of the latest run; PreTransaction sets it to NotYet, and error ids with no case
		/// below leave it there.
		/// </summary>
		public enum CompleteState
		{
			NotYet,
			NotAvailable,
			Cancel,
			TransactionError,
			Complete
		}
		
		[SerializeField]
		private GameObject dialogParentGameObject;

		/// <summary>
		/// Product to buy; assign it before the transaction starts, or the run ends as
		/// NotAvailable.
		/// </summary>
		private IShopProduct product;

		private CompleteState compState;

		// for registered functional controll
		[SerializeField]
		public List<EventDelegate> OnPurchaseFailedEvent = new List<EventDelegate>();
		[SerializeField]
		public List<EventDelegate> OnCompletePurchaseTransactionEvent = new List<EventDelegate>();
		
		// for simple functional controll
		public static System.Action<ShopPurchaseProduct> OnCompletePurchaseTransaction;

		public GameObject DialogParentGameObject
		{
			get
			{
				return this.dialogParentGameObject;
			}
			
			set
			{
				this.dialogParentGameObject = value;
			}
		}

		private Transform dialogParentGameObjectTransform
		{
			get
			{
				// Dialogs open under the configured parent, or under this object's parent when
				// none is set.
				return this.dialogParentGameObject != null ? this.dialogParentGameObject.transform : this.transform.parent.transform;
			}
		}
		
		public IShopProduct Product
		{
			get
			{
				return this.product;
			}
			
			set
			{
				this.product = value;
			}
		}
		
		public CompleteState CompState
		{
			get
			{
				return this.compState;
			}
		}
				
		protected override void PreTransaction()
		{
			compState = CompleteState.NotYet;
		}
		
		protected override IEnumerator Transaction()
		{
			if (product == null)
			{
				compState = CompleteState.NotAvailable;
				yield break;
			}
			
			if (product.Availability != ShopProductAvailability.Available)
			{
				// An availability value with no case here leaves the reason empty, so the dialog
				// still opens but has no text.
				string reason = string.Empty;
				
				switch (product.Availability)
				{
				case ShopProductAvailability.NotEnoughGem:
					reason = Text.Get("shop.purchase_unavailable_insufficient_gem");
					break;
				case ShopProductAvailability.NotEnoughGold:
					reason = Text.Get("shop.purchase_unavailable_insufficient_gold");
					break;
				case ShopProductAvailability.LimitedInEditor:
					reason = Text.Get("shop.purchase_unavailable_in_editor");
					break;
				case ShopProductAvailability.PurchasingCountLimit:
					reason = Text.Get("shop.purchase_unavailable_over_limitation_count");
					break;
				case ShopProductAvailability.OutOfPeriod:
					reason = Text.Get("shop.purchase_unavailable_out_of_period");
					break;
				}

				var reasonDlg = AlertDialog.OpenOk(this.dialogParentGameObjectTransform, string.Empty, reason);
				
				while (reasonDlg != null && reasonDlg.IsOpen)
				{
					yield return null;
				}
				
				// Failure events fire only after the player has closed the reason dialog.
				EventDelegate.Execute(this.OnPurchaseFailedEvent);
				
				compState = CompleteState.NotAvailable;
				yield break;
			}

   			if (GlobalConfig.IsCBT)
			{
				AlertDialog dlg = AlertDialog.OpenOk(
					this.dialogParentGameObjectTransform,
					Text.Get("shop.purchase_CBT_warning_title"),
					Text.Get("shop.purchase_CBT_warning"),
					null,
					true
					);
				
				while (dlg.IsOpen)
				{
					yield return null;
				}
			}
			
			string confirmString = string.Empty;
			
			// A currency with no case leaves the confirmation text empty; the price is shown
			// through its own ToString.
			switch (product.Currency)
			{
			case CurrencyID.In_App:
				confirmString = Text.Get("shop.confirm_in_app", new string[] { product.ItemName, product.Price.ToString() });
				break;
			case CurrencyID.Gem:
				confirmString = Text.Get("shop.confirm_gem", new string[] { product.ItemName, product.Price.ToString() });
				break;
			case CurrencyID.Gold:
				confirmString = Text.Get("shop.confirm_gold", new string[] { product.ItemName, product.Price.ToString() });
				break;
			}
			
			// Only the Yes callback sets this; any other way of closing the dialog leaves it
			// false, so the run ends as Cancel.
			bool confirmed = false;

			AlertDialog confirmDlg = AlertDialog.OpenYesNo(
				this.dialogParentGameObjectTransform,
				string.Empty,
				confirmString,
				() =>
				{
					confirmed = true;
				}
			);
			
			if (confirmDlg != null)
			{
				confirmDlg.GrayMask = true;
			}

			while (confirmDlg != null && confirmDlg.IsOpen)
			{
				yield return null;
			}
			
			if (!confirmed)
			{
				compState = CompleteState.Cancel;
				yield break;
			}
			
			// Runs the API step as its own coroutine and waits for it, so the birth-year branch
			// can restart it by name.
			yield return StartCoroutine("PurchaseAPICallSubCoroutine");
		}
		
		private IEnumerator PurchaseAPICallSubCoroutine()
		{
			OpenCommicationDialog(0f, this.DialogParentGameObject);
			
			yield return null;
			
			SakashoTransactionObject purchaseTransaction = new SakashoPurchase(
				(int)this.Product.ProductID,
				1,
				this.Product.Currency);

			ITransactionRequest requestHandle = TransactionManager.EnqueueAndExec(purchaseTransaction);

			yield return null;

			// IsSuccess only marks the request as finished; whether the purchase went through is
			// read from ErrorObj afterwards.
			while(!requestHandle.IsSuccess)
			{
				yield return null;
			}

			CloseCommicationDialog();

			if (purchaseTransaction.ErrorObj == null)
			{
				var ok = AlertDialog.OpenOk(this.dialogParentGameObjectTransform,
				                            string.Empty, 
				                            Text.Get("shop.complete"));

				while (ok.IsOpen)
				{
					yield return null;
				}

				if (this.Product.Currency == CurrencyID.In_App)
				{
					// Only in-app purchases with a positive price are reported, and the price is
					// cast to uint to pass it as a parameter.
					uint price = (uint)this.Product.Price;

					if (price > 0)
					{
						FoxPlugin.addParameter("_price", price.ToString());
						FoxPlugin.sendLtv(6746);
					}
				}

				compState = CompleteState.Complete;

				// Inspector-registered events run before the static callback, and both run after
				// CompState is Complete, so handlers can read it.
				EventDelegate.Execute(this.OnCompletePurchaseTransactionEvent);
				
				if (OnCompletePurchaseTransaction != null)
				{
					OnCompletePurchaseTransaction(this);
				}
				
				yield break;
			}
			
			switch (purchaseTransaction.ErrorObj.ErrorId)
			{
			case SakashoErrorId.REQUIRE_BIRTH_YEAR:				
				// The back key is guarded while the age dialog is open and released once it
				// closes.
				TouchGuardManager.GuardBackKey("ShopPurchaseAgeCheckDialog");
				ShopLimitationByAgeCheckDialog dlg = GameDialogFactory.OpenAgeCheckDlg(this.dialogParentGameObjectTransform.gameObject);
			
				while (dlg.IsOpen)
				{
					yield return null;
				}

				TouchGuardManager.UnguardBackKey("ShopPurchaseAgeCheckDialog");
				
				OpenCommicationDialog(0f, this.DialogParentGameObject);
				
				yield return null;
				
				// The year and month entered in the dialog are sent to the server before the
				// retry.
				SakashoTransactionObject birthDay = new SakashoSetBirthday(dlg.BirthYear, dlg.BirthMonth);
			
				ITransactionRequest birthDayRequest = TransactionManager.EnqueueAndExec(birthDay);
				
				yield return null;
				
				while (!birthDayRequest.IsSuccess)
				{
					yield return null;
				}
				
				CloseCommicationDialog();
				
				// 課金処理に戻る
				yield return StartCoroutine("PurchaseAPICallSubCoroutine");
				// The nested run sets CompState itself, so this case keeps whatever that run ended
				// with; a second missing-birth-year error would open the age dialog again.
				break;
			case SakashoErrorId.LIMIT_OF_BIRTHDAY_PURCHASE:
			// Both age-related limits share one restriction dialog and end as TransactionError.
			case SakashoErrorId.OVERFLOW_YEAR_COST:
                {
                    var ok = AlertDialog.OpenOk(this.dialogParentGameObjectTransform,
                                                Text.Get("shop.purchase_restriction_by_age_title"),
                                                Text.Get("shop.purchase_restriction_by_age"));

                    while (ok.IsOpen)
                    {
                        yield return null;
                    }

                    compState = CompleteState.TransactionError;
                    break;
                }
			case SakashoErrorId.INSUFFICIENT_CURRENCY:

				string title = Text.Get("shop.purchase_failed_title");
				string desc = string.Empty;

				// Only gem and gold have messages; an in-app product reaching this case gets a
				// titled dialog with an empty body.
				switch (product.Currency)
				{
				case CurrencyID.Gem:
					desc = Text.Get("shop.purchase_failed_insufficient_gem");
					break;
				case CurrencyID.Gold:
					desc = Text.Get("shop.purchase_failed_insufficient_gold");
					break;
				}
				{
					var ok = AlertDialog.OpenOk(this.dialogParentGameObjectTransform, 
					                            title,
					                            desc);
					
					while (ok.IsOpen)
					{
						yield return null;
					}
					
					compState = CompleteState.TransactionError;
					break;
				}
			// A cancel reported by the purchase request is recorded as TransactionError; Cancel is
			// kept for declining the confirmation dialog.
			case SakashoErrorId.USER_CANCELLED:
				{
					var cancelOk = AlertDialog.OpenOk(this.dialogParentGameObjectTransform,
						string.Empty,
						Text.Get("shop.purchase_canceled")
					);
					while (cancelOk.IsOpen)
					{
						yield return null;
					}
				}
					
				compState = CompleteState.TransactionError;
				break;
			}
			
			yield break;
		}
	}
}
