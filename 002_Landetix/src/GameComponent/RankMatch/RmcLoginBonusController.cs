/*
 * Runs the rank match login-bonus dialog. It shows a grade icon, the grade name split into three
 * single characters with shadow copies, and one item row per configured slot. One of three
 * SetupItems overloads (gift master IDs, gift models, or present-box entries) fills the parallel
 * Items and ItemNums lists; Grade and GradeName are set directly by the caller. PrepareOpen calls
 * Rebuild so the widgets are filled before the open animation. The open animation freezes the
 * item, navigator and button clips at their start, waits 0.1 seconds, plays them, waits for them
 * to end and fires OnOpenAnimationFinish once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using UnityEngine;

using Landetix.GameComponent;
using Landetix.Dao.MasterData;
using TeldaRel.Scene;


using Landetix.Dao.MutableDao;
using Landetix.Model.Item;
using Landetix.Model.Inventory;

using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.RankMatch;
namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// ランクマッチのログインボーナス受け取りダイアログ.
	/// ランクマッチのログイン画面から使われる経路以外でも使うかもしれません.
	/// </summary>
	public class RmcLoginBonusController : GameDialogBase
	{
		/// <summary>
		/// The group of all widget.
		/// </summary>
		[SerializeField]
		protected UIThumbnail gradeIcon;
		/// <summary>
		/// These six labels each receive one of GradeName's first three characters, each with a
		/// matching shadow label.
		/// </summary>
		[SerializeField]
		protected UILabel gradeTextLeft;
		[SerializeField]
		protected UILabel gradeTextCenter;
		[SerializeField]
		protected UILabel gradeTextRight;
		[SerializeField]
		protected UILabel gradeTextLeftShadow;
		[SerializeField]
		protected UILabel gradeTextCenterShadow;
		[SerializeField]
		protected UILabel gradeTextRightShadow;
		/// <summary>
		/// These lists are indexed by slot. itemUnits.Count sets how many slots Rebuild visits, and
		/// each of the other lists is bounds-checked against the slot index.
		/// </summary>
		[SerializeField]
		protected List<UIWidget> itemUnits;
		[SerializeField]
		protected List<SimpleItemIcon> itemIcons;
		[SerializeField]
		protected List<UIWidget> itemIconEffect;
		[SerializeField]
		protected List<UILabel> itemNameLabels;
		[SerializeField]
		protected List<UILabel> itemNumLabels;
		/// <summary>
		/// Both frames are played; IsPlaying treats an inactive one as finished, so only the active
		/// frame holds up the wait loops.
		/// </summary>
		[SerializeField]
		protected Animation mainFrameMidHigh;
		[SerializeField]
		protected Animation mainFrameNormal;

		[SerializeField]
		protected Animation itemUnit1;
		[SerializeField]
		protected Animation itemUnit2;
		[SerializeField]
		protected Animation itemUnit3;

		[SerializeField]
		protected Animation itemEff1;
		[SerializeField]
		protected Animation itemEff2;
		[SerializeField]
		protected Animation itemEff3;

		[SerializeField]
		protected Animation navChara;

		[SerializeField]
		protected Animation button;

		/// <summary>
		/// Get/Set the grade.
		/// </summary>
		public uint Grade { get; set; }

		/// <summary>
		/// Get/Set the name of the grade.
		/// </summary>
		public string GradeName { get; set; }

		/// <summary>
		/// Get/Set the item list.
		/// </summary>
		public List<IItem> Items { get; set; }

		/// <summary>
		/// Get/Set the item num list.
		/// </summary>
		public List<int> ItemNums { get; set; }

		/// <summary>
		/// Setup item and item num.
		/// </summary>
		/// <param name="giftMasterIDs">Gift master IDs.</param>
		public void SetupItems(List<uint> giftMasterIDs)
		{
			// Expands the gift IDs into gift models and forwards them to the gift-model overload.
			this.SetupItems(new GiftBundleListModelBuilder().BuildByGiftIDs(giftMasterIDs).GetGiftList());
		}

		/// <summary>
		/// Setup item and item num.
		/// </summary>
		/// <param name="gifts">Gifts.</param>
		public void SetupItems(List<AbstractGiftModel> gifts)
		{
			List<IItem> modelList = new List<IItem>();
			List<int> itemNumList = new List<int>();
			foreach (AbstractGiftModel giftModel in gifts)
			{
				modelList.Add(giftModel.ItemModel);
				// Each gift adds one item and its amount, cast to int, at the same index.
				itemNumList.Add((int)giftModel.Amount);
			}

			this.Items = modelList;
			this.ItemNums = itemNumList;
		}

		/// <summary>
		/// Setup item and item num.
		/// </summary>
		/// <param name="presents">Presents.</param>
		public void SetupItems(List<UserPresentBoxEntry> presents)
		{
			List<IItem> modelList = new List<IItem>();
			List<int> itemNumList = new List<int>();
			foreach (UserPresentBoxEntry present in presents)
			{
				// Converts the present's name, value and type into an inventory item type. An
				// ElementID of uint.MaxValue selects the lookup that also takes ItemValue.
				InventoryItemType itemType = InventoryItemType.Convert(present.ItemName, present.ItemValue, present.ItemType);
				IItem itemModel = itemType.ElementID != uint.MaxValue ?
					InventoryDataModel.GetItemData(itemType) :
					InventoryDataModel.GetItemData(itemType, present.ItemValue);

				modelList.Add(itemModel);
				// The present count is cast to int and kept at the same index as its item.
				itemNumList.Add((int)present.ItemCount);
			}

			this.Items = modelList;
			this.ItemNums = itemNumList;
		}

		/// <summary>
		/// Rebuild this view data.
		/// </summary>
		public void Rebuild()
		{
			if (this.gradeIcon != null)
			{
				// The icon path is built from Grade, not from GradeName.
				this.gradeIcon.ThumbnailPath = Path.Grade.IconPath(this.Grade);
			}

			if (this.gradeTextLeft != null && this.gradeTextCenter != null && this.gradeTextRight != null &&
				this.gradeTextLeftShadow != null && this.gradeTextCenterShadow != null && this.gradeTextRightShadow != null)
			{
				// When all six labels are assigned, GradeName must have at least three characters.
				// A longer name shows only its first three; for example, a four-character name
				// drops its last character.
				this.gradeTextLeft.text = this.GradeName[0].ToString();
				this.gradeTextCenter.text = this.GradeName[1].ToString();
				this.gradeTextRight.text = this.GradeName[2].ToString();

				this.gradeTextLeftShadow.text = this.GradeName[0].ToString();
				this.gradeTextCenterShadow.text = this.GradeName[1].ToString();
				this.gradeTextRightShadow.text = this.GradeName[2].ToString();
			}

			// Build item icon.
			for (int i = 0; i < this.itemUnits.Count; ++i)
			{
				// Slots at index Items.Count or above are deactivated. For example, 3 units and 2
				// items hide unit 2. Items must be non-null, and ItemNums must cover every shown
				// index when a count label exists for it.
				bool isActive = i < this.Items.Count;

				if (isActive)
				{
					IItem item = this.Items[i];
					if (i < this.itemIcons.Count)
					{
						this.itemIcons[i].Item = item;
						this.itemIcons[i].Rebuild();
					}

					if (i < this.itemIconEffect.Count)
					{
						this.itemIconEffect[i].gameObject.SetActive(true);
					}

					if (i < this.itemNameLabels.Count)
					{
						this.itemNameLabels[i].text = this.Items[i].ItemName;
					}

					if (i < this.itemNumLabels.Count)
					{
						// The count is converted to full-width digits before display.
						this.itemNumLabels[i].text = RmcUtilityAPI.ConvertHalfSizeNumericToFullSize(this.ItemNums[i].ToString());
					}

				}
				else
				{
					this.itemUnits[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Prepare open
		/// </summary>
		protected override void PrepareOpen()
		{
			// The base preparation runs first, then the widgets are filled for the coming
			// animation.
			base.PrepareOpen();

			this.Rebuild();
		}

		/// <summary>
		/// Raises the close event.
		/// </summary>
		protected override void OnClose()
		{
			base.OnClose();
		}

		/// <summary>
		/// Play the open animation.
		/// </summary>
		/// <returns>The coroutine.</returns>
		protected override IEnumerator PlayOpenAnimation()
		{
			// 最初のフレームだけ表示されてしまうのを回避するために、
			// リファレンス参照している場合は最終フレームにジャンプしたところでフレームを更新する
			this.PlayAnimation(this.mainFrameMidHigh, "PopupIn");
			// The two frame clips start right away, while the clips below are held at their first
			// pose.
			this.PlayAnimation(this.mainFrameNormal, "PopupNormalIn");

			// A normalized time of 0.0 samples the start of each clip, so these parts show their
			// opening pose during the delay.
			this.MoveAnimFrame(this.itemUnit1, "ItemUnitIn", 0.0f);
			this.MoveAnimFrame(this.itemUnit2, "ItemUnitIn", 0.0f);
			this.MoveAnimFrame(this.itemUnit3, "ItemUnitIn", 0.0f);

			this.MoveAnimFrame(this.itemEff1, "ItemBGLight", 0.0f);
			this.MoveAnimFrame(this.itemEff2, "ItemBGLight", 0.0f);
			this.MoveAnimFrame(this.itemEff3, "ItemBGLight", 0.0f);

			this.MoveAnimFrame(this.navChara, "NaviCharaIn", 0.0f);

			this.MoveAnimFrame(this.button, "BtnCloseIn", 0.0f);

			// 0.1秒後に再生し開始する
			yield return new WaitForSeconds(0.1f);
			// After the delay, each held clip plays from its start.
			this.PlayAnimation(this.itemUnit1, "ItemUnitIn");
			this.PlayAnimation(this.itemUnit2, "ItemUnitIn");
			this.PlayAnimation(this.itemUnit3, "ItemUnitIn");
			this.PlayAnimation(this.itemEff1, "ItemBGLight");
			this.PlayAnimation(this.itemEff2, "ItemBGLight");
			this.PlayAnimation(this.itemEff3, "ItemBGLight");

			this.PlayAnimation(this.navChara, "NaviCharaIn");

			this.PlayAnimation(this.button, "BtnCloseIn");

			// 各アニメーション完了待ち
			while (this.IsPlaying(this.mainFrameMidHigh, "PopupIn") ||
				this.IsPlaying(this.mainFrameNormal, "PopupNormalIn") ||
				this.IsPlaying(this.itemUnit1, "ItemUnitIn") ||
				this.IsPlaying(this.itemUnit2, "ItemUnitIn") ||
				this.IsPlaying(this.itemUnit3, "ItemUnitIn") ||
				this.IsPlaying(this.navChara, "NaviCharaIn") ||
				this.IsPlaying(this.button, "BtnCloseIn"))
			{
				// The item effect clips are not part of this wait, so they may still be running
				// when the callback fires.
				yield return null;
			}

			// コールバック通知
			if (this.OnOpenAnimationFinish != null)
			{
				// The callback is invoked once and then cleared, so a later open needs a new
				// callback assigned.
				this.OnOpenAnimationFinish();
				this.OnOpenAnimationFinish = null;
			}
		}

		/// <summary>
		/// Play the close animation.
		/// </summary>
		/// <returns>The coroutine.</returns>
		protected override IEnumerator PlayCloseAnimation()
		{
			this.PlayAnimation(this.mainFrameMidHigh, "PopupOut");
			this.PlayAnimation(this.mainFrameNormal, "PopupNormalOut");

			// Item units, item effects and the navigator have no out-clips here; only the frames
			// and the button animate out.
			this.PlayAnimation(this.button, "BtnCloseOut");

			while (this.IsPlaying(this.mainFrameMidHigh, "PopupOut") ||
				this.IsPlaying(this.mainFrameNormal, "PopupNormalOut") ||
				this.IsPlaying(this.button, "BtnCloseOut"))
			{
				yield return null;
			}

			// コールバック通知
			if (this.OnCloseAnimationFinish != null)
			{
				// The close callback is likewise fired once and then cleared.
				this.OnCloseAnimationFinish();
				this.OnCloseAnimationFinish = null;
			}
		}

		/// <summary>
		/// Play a animation.
		/// </summary>
		/// <param name="anm">The animation.</param>
		/// <param name="anmName">The play anamation name.</param>
		private void PlayAnimation(Animation anm, string anmName)
		{
			// A null animation is skipped, so any of the animation fields may be left unassigned.
			if (anm != null)
			{
				// アニメーションをスタート
				anm.Play(anmName);
			}
		}

		/// <summary>
		/// IsPlaying the anm.
		/// </summary>
		/// <returns><c>true</c>, if playing was ised, <c>false</c> otherwise.</returns>
		/// <param name="anm">Animation.</param>
		/// <param name="anmName">Animation name.</param>
		private bool IsPlaying(Animation anm, string anmName)
		{
			// An inactive object counts as not playing, so a disabled frame or part never stalls
			// the wait loops.
			if (anm != null && anm.gameObject.activeSelf)
			{
				return anm.IsPlaying(anmName);
			}

			return false;
		}

		/// <summary>
		/// 指定した時間の位置でアニメーションを静止させる
		/// </summary>
		private void MoveAnimFrame(Animation anm, string anmName, float time)
		{
			if (anm != null)
			{
				AnimationState state = anm[anmName];
				if (state != null)
				{
					// アニメーション再生の実体はUpdateメソッド内のAnimtion.Sampleなので
					// Update以外のタイミングでもSampleさせる
					// アニメーションの再生はAnimationState.timeで制御可能
					state.normalizedTime = time;
					// Full weight and an enabled state make Sample apply this clip's pose alone,
					// at the chosen time.
					state.weight = 1;
					state.enabled = true;
					anm.Sample();
				}
			}
		}
	}
}
