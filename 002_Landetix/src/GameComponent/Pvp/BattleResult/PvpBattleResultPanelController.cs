/*
 * Shows the rewards panel of a PvP battle result. Initialize creates one item base per reward
 * under offsetObject, spaced iconSpan apart around zero. Each base gets a flag icon for PvP points
 * or an item icon for anything else. StartAnimation, which the caller must run as a coroutine,
 * then fades in the panel and afterwards the text that Awake hid.
 */
using TeldaRel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Battle;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Pvp.BattleResult
{
	public class PvpBattleResultPanelController : GameBehaviour
	{
		[SerializeField]
		private GameObject panelObject = null;

		[SerializeField]
		private GameObject textObject = null;

		[SerializeField]
		private GameObject offsetObject = null;

        [SerializeField]
        private GameObject itemBasePrefab = null;

		[SerializeField]
		private GameObject itemIconPrefab = null;

		[SerializeField]
		private GameObject flagIconPrefab = null;

		[SerializeField]
        private float iconSpan = 150f;

		private List<IRewardViewModel> rewardsModel = null;

		/// <summary>
		/// Item base objects created by Initialize, in reward order; the list is replaced with a
		/// new one on each call, and stays empty when rewardsModel is null.
		/// </summary>
		private List<UnityEngine.GameObject> listLoots = null;

		void Awake()
		{
			this.textObject.SetActive( false );
		}

		public void Initialize( List<IRewardViewModel> rewardsModel )
		{
			this.listLoots = new List<UnityEngine.GameObject>();

			this.rewardsModel = rewardsModel;

			if( this.rewardsModel != null )
			{
				var rewardCount = this.rewardsModel.Count;
				// Offset of the first item so the row is centred on zero. With 3 rewards and span
				// 150, diff is -150, giving positions -150, 0 and 150; a single reward sits at 0.
				var diff = - ( rewardCount - 1 ) * 0.5f * iconSpan;

				for( var index = 0; index < rewardCount; index++ )
				{
					var model = this.rewardsModel[ index ];
					var itemBaseObj = NGUITools.AddChild( this.offsetObject, this.itemBasePrefab );
					var itemBase = itemBaseObj.GetComponent<ItemBaseController>();
					// PvP points show the name and a flag icon carrying the amount. Other items
					// get an item icon and have their amount set with a "×" string.
					if( model.ItemType == InventoryItemType.PvpPoint )
					{
                        itemBase.SetName(model.Name);
						var flagIconObj = NGUITools.AddChild( itemBase.GetIconOffset(), this.flagIconPrefab );
						var flagIcon = flagIconObj.GetComponent<FlagNumberController>();
						flagIcon.SetAmount( model.Amount );

					} else {
						var itemIconObj = NGUITools.AddChild( itemBase.GetIconOffset(), this.itemIconPrefab );
                        var itemIcon = itemIconObj.GetComponent<ItemIcon>();
                        itemBase.SetAmount(model.Amount, "×");
                        itemIcon.SetScale(ItemIcon.ScaleType.Size100);
                        this.InitializeItem(itemIcon, itemBase, model);
					}
					itemBaseObj.transform.localPosition = new Vector3( diff + ( index * this.iconSpan ), 0, 0 );
					this.listLoots.Add( itemBaseObj );
				}
			}
		}

        private void InitializeItem(ItemIcon itemIcon, ItemBaseController itemBase, IRewardViewModel itemModel)
        {
            // RewardItemModel wraps the reward so that ItemIcon can take it as an IItem.
            itemIcon.Initialize( new RewardItemModel( itemModel ), ItemIcon.ShowType.Opend );
            itemIcon.gameObject.SetActive(true);

            // A multi-line name with an amount of 1 or less keeps the label's default overflow;
            // every other name shrinks to fit.
            if (itemModel.Name.Contains("\n") && itemModel.Amount <= 1)
            {
                itemBase.SetName( itemModel.Name );
            }
            else
            {
                itemBase.SetName( itemModel.Name, UILabel.Overflow.ShrinkContent );
            }
        }

        public IEnumerator StartAnimation()
        {
			var animPanel = this.panelObject.GetComponent<Animation>();
			animPanel.Play( "Fadein" );
			while( animPanel.isPlaying )
				yield return 0;
			this.textObject.SetActive( true );
			var animText = this.textObject.GetComponent<Animation>();
			animText.Play( "Fadein" );
			while( animText.isPlaying )
				yield return 0;
			yield return 0;
        }
	}
}
