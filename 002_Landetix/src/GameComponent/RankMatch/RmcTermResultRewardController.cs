using System.Collections.Generic;
using Landetix.Library.Resource;
using Landetix.Model.Item;
using TeldaRel.Scene;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// The popup of a term's end in the rank match: the player's name, character, final position and the
	/// gifts won, with the day and hour the term closed. It counts as open from Open until its close button
	/// or the back key closes it.
	/// </summary>
	public class RmcTermResultRewardController : GameBehaviour, IBackKeyAcceptable
	{
		[SerializeField] private UILabel userNameLabel;
		[SerializeField] private UILabel positionLabel;
		[SerializeField] private UILabel dayLabel;
		[SerializeField] private UILabel hourLabel;
		[SerializeField] private UITexture characterTexture;
		[SerializeField] private List<RmcLoginBonusItemIcon> giftIcons;

		public string UserName { get; set; }
		public int Position { get; set; }
		public uint CharacterID { get; set; }
		public List<uint> GiftMasterIDList { get; set; }
		public int Day { get; set; }
		public int Hour { get; set; }
		public bool IsOpen { get; private set; }

		public void Open()
		{
			userNameLabel.text = UserName;
			positionLabel.text = Position.ToString();
			dayLabel.text = Day.ToString();
			hourLabel.text = Hour.ToString();
			characterTexture.mainTexture = Resources.Load<Texture2D>(Path.Character.BustUpStill(CharacterID));
			ShowGifts(giftIcons, GiftMasterIDList);
			IsOpen = true;
			HistoryManager.PushBackableElem(this);
		}

		/// <summary> The close button's handler. </summary>
		public void Close()
		{
			if (IsOpen)
			{
				IsOpen = false;
				HistoryManager.RemoveBackableElem(this);
			}
		}

		public void Back()
		{
			Close();
		}

		/// <summary>
		/// Fills the icons in order with the gifts of the gift master IDs; icons left over are hidden.
		/// </summary>
		public static void ShowGifts(List<RmcLoginBonusItemIcon> icons, List<uint> giftMasterIDs)
		{
			List<AbstractGiftModel> gifts = new GiftBundleListModelBuilder().BuildByGiftIDs(giftMasterIDs).GetGiftList();
			for (int i = 0; i < icons.Count; i++)
			{
				icons[i].gameObject.SetActive(i < gifts.Count);
				if (i < gifts.Count)
				{
					icons[i].Item = gifts[i].ItemModel;
					icons[i].Num = (int)gifts[i].Amount;
					icons[i].Rebuild();
				}
			}
		}
	}
}
