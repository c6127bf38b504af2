/*
 * Fetches the player's friend list and stores the friends' player IDs as a List<uint> in
 * HeapManager under "FriendIdsCache", replacing any earlier value. The caller supplies only
 * success and error actions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Json = System.Collections;

using TeldaRel.Transaction;

namespace Landetix.TransactionObject
{

    /// <summary>
    /// A class to send sakasho-request : 掲示板のために、フレンド取得
    /// </summary>
	public class SakashoGetFriendsForBbs : SakashoTransactionObject
	{
		System.Action onSuccessCallBack = ()=>{};
		System.Action onErrorCallBack = ()=>{};
		
		public SakashoGetFriendsForBbs(
			System.Action onSuccessCallBack = null,
			System.Action onErrorCallBack = null)
		{
			this.onSuccessCallBack = onSuccessCallBack;
			this.onErrorCallBack = onErrorCallBack;
		}
		
		protected override void SendSakashoRequest()
		{
			SakashoFriend.GetFriends( 1, 100, 
					new SakashoSystemCallback.OnSuccess(SakashoSuccessCallback), 
					new SakashoSystemCallback.OnError(SakashoErrorCallback));
			return;
		}

		protected override void OnSuccess()
		{
			if (onSuccessCallBack != null)
				onSuccessCallBack();
			return;
		}

		protected override void OnError()
		{
			if (onErrorCallBack != null)
				onErrorCallBack();
			return;
		}

		protected override void Deserialize(string json)
		{
			var dict = ParseSakashoResponseCommon(json);
			
			var itemsList = (Json.IList)dict["friends"];
			
			List<uint> playerIdList = new List<uint>();
			foreach ( Json.IDictionary item in itemsList)
			{
				var innerDict = (Json.IDictionary)item["friend"];
				// Each element wraps its data in a nested friend object; target_player_id is
				// parsed via ToString, and uint.Parse throws on negative or non-numeric text.
				uint player_id = uint.Parse(innerDict["target_player_id"].ToString());
				playerIdList.Add(player_id);
			}

			// Remove before Add replaces any list cached by an earlier fetch; an empty friends
			// array stores an empty list.
			HeapManager.Remove("FriendIdsCache");
			HeapManager.Add("FriendIdsCache", playerIdList);
			return;
		}
	}
}
