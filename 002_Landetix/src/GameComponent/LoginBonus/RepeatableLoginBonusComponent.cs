/*
 * Dialog for a repeating login bonus that shows today's prize and the next day's prize. Start
 * loads the login bonus popup background into each listed texture. Initialize stores the model,
 * fills both prize sections, hides the dialog and adds the close callback to OnDialogClosed. Each
 * section shows one of three things: a single or many-coins gold image depending on the count, a
 * gem image, or a freshly created item icon for any other item.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.LoginBonus;
using Landetix.Model.Inventory;
using PathCommon = Landetix.Library.Resource.Path.Common;

namespace Landetix.GameComponent.LoginBonus
{
	/// <summary>
	/// リピートログインボーナスの表示を行うコンポーネント
	/// </summary>
	public class RepeatableLoginBonusComponent : GameDialogBase, ILoginBonusComponent {
		private LoginBonusModel loginBonusModel;

		[SerializeField]
		private UILabel todayItemNameLabel;
		
		[SerializeField]
		private UILabel todayItemCountLabel;
		
		[SerializeField]
		private GameObject todayItemIconParent;
		
		[SerializeField]
		private GameObject todayGoldSingleImage;
		
		[SerializeField]
		private GameObject todayGoldManyImage;
		
		[SerializeField]
		private GameObject todayGemImage;
				
		[SerializeField]
		private UILabel nextItemNameLabel;
		
		[SerializeField]
		private UILabel nextItemCountLabel;
		
		[SerializeField]
		private GameObject nextItemIconParent;
				
		[SerializeField]
		private GameObject nextGoldSingleImage;
		
		[SerializeField]
		private GameObject nextGoldManyImage;
		
		[SerializeField]
		private GameObject nextGemImage;
		
		[SerializeField]
		private GameObject itemIconPrefab;

		[SerializeField]
		private List<UITexture> backgroundTexture;
		
		/// <summary>
		/// Gold counts below this use the single-coin image and counts of this or more use the
		/// many-coins image, so 9 shows single and 10 shows many.
		/// </summary>
		private readonly int goldAmountMany = 10;
		
		void Start() {
			LoadAssets();
		}

		private void LoadAssets() {
			if (backgroundTexture != null && backgroundTexture.Count > 0) {
				foreach (UITexture texture in backgroundTexture) {
					// The same path is resolved for every texture, so all textures get one image.
					String path = PathCommon.PopupBGPath(PathCommon.EPopupBG.LoginBonus);
					texture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
                }
            }
        }

		/// <summary>
		/// ログインボーナスコンポーネントの初期化を行う。
		/// </summary>
		/// <param name="loginBonusModel">Login bonus model.</param>
		/// <param name="dialogCloseCallback">Login bonus close callback.</param>
		public void Initialize(LoginBonusModel loginBonusModel, Action dialogCloseCallback) {
			this.loginBonusModel = loginBonusModel;
			InitializeTodayItem();
			InitializeNextItem();
			// The content is filled while the object is still active, and then the dialog is
			// hidden.
			this.gameObject.SetActive(false);
			// Added with +=, so calling Initialize again registers the callback again and it runs
			// once per registration.
			this.OnDialogClosed += dialogCloseCallback;
		}
		
		/// <summary>
		/// 今日の分のログインボーナスのアイテム説明部分の初期化を行う
		/// </summary>
		private void InitializeTodayItem() {
			var prizeModel = loginBonusModel.GetTodayPrizeModel();
			todayItemNameLabel.text = prizeModel.GetItem().ItemName;
			todayItemCountLabel.text = prizeModel.PrizeCount.ToString();
			var item = prizeModel.GetItem();
			//Goldならばゴールドマークを、Gemならばジェムマークを表示する
			if (item.ItemType.TypeID == InventoryItemType.Gold.TypeID) {
				if (prizeModel.PrizeCount < goldAmountMany) {
					todayGoldSingleImage.SetActive(true);	
				} else {
					todayGoldManyImage.SetActive(true);
				}				
			} else if (item.ItemType.TypeID == InventoryItemType.Gem.TypeID) {
				todayGemImage.SetActive(true);	
			} else {
				// Today's icon uses Size116, while the next-day icon below uses Size90 with a set
				// depth.
				GameObject iconIns = NGUITools.AddChild(todayItemIconParent, itemIconPrefab);
				iconIns.GetComponent<ItemIcon>().SetScale(ItemIcon.ScaleType.Size116);
				iconIns.GetComponent<ItemIcon>().Initialize(item, ItemIcon.ShowType.Opend);
			}
		}

		/// <summary>
		/// 明日の分のログインボーナスのアイテム説明部分の初期化を行う
		/// </summary>
		private void InitializeNextItem() {
			var prizeModel = loginBonusModel.GetNextDayPrizeModel();
			nextItemNameLabel.text = prizeModel.GetItem().ItemName;
			nextItemCountLabel.text = String.Format("{0}", prizeModel.PrizeCount);
			var item = prizeModel.GetItem();
			//Goldならばゴールドマークを、Gemならばジェムマークを表示する
			if (item.ItemType.TypeID == InventoryItemType.Gold.TypeID) {
				if (prizeModel.PrizeCount < goldAmountMany) {
					nextGoldSingleImage.SetActive(true);	
				} else {
					nextGoldManyImage.SetActive(true);
				}		
			} else if (item.ItemType.TypeID == InventoryItemType.Gem.TypeID) {
				nextGemImage.SetActive(true);	
			} else {
				GameObject iconIns = NGUITools.AddChild(nextItemIconParent, itemIconPrefab);
				iconIns.GetComponent<ItemIcon>().SetScale(ItemIcon.ScaleType.Size90);
				iconIns.GetComponent<ItemIcon>().SetDepth(40);
				iconIns.GetComponent<ItemIcon>().Initialize(item, ItemIcon.ShowType.Opend);
			}
		}
	}
}
