/*
 * Sets up an ordinary war field from the user's current deck, an optional friend character taken
 * from the heap and, for a Discarded session, the helper formation stored in that session. Every
 * loot model is returned whenever there is no resumable session.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.Hud;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.Friend;
using Landetix.Model.WarField.Loot;
using UnityEngine;
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.Scene;

namespace Landetix.GameComponent.WarField.Scene
{
	public class WarFieldInitializer : WarFieldInitializerBase
	{
		#region Overridable Method

		protected override IWarField CreateWarField(
			uint warFieldID,
			UserWarFieldSessionDataEntry session,
			UserWarFieldSessionDataEntry validSession
		)
		{
			WarFieldFactory factory = new WarFieldFactory();
			UserModel model = ModelFacade.Get<UserModel>();
			GameObject stage = transform.FindChild("Stage").gameObject;

			var lootBuilder = new LootModelBuilder();
			List<ILootModel> lootList = lootBuilder.BuildAll();

			List<FriendCharacterModel> friendCharacterModelList = GetFriendCharacterModelList();
			// フレンドステージはセッションに登録されている編成を適用する
			List<Dictionary<string, object>> helperCharacterDataList = null;
			// Helper data is taken only from a Discarded session; the base treats such a
			// session as invalid, so validSession is null for it.
			if (session != null && session.FinishStatus == UserWarFieldSessionDataEntry.FinishStatusType.Discarded)
			{
				helperCharacterDataList = session.HelperCharacterDataList;
			}

			// This holds for a fresh start with no session as well as for a Discarded session or
			// one without save data.
			if (validSession == null)
			{
				lootList.ForEach(p => p.Return()); // ドロップ権利無効化
			}

			IWarField war = factory.CreateWarField(
				gameObject,
				stage,
				warFieldID,
				model,
				model.CurrentDeckID,
				lootList,
				friendCharacterModelList,
				helperCharacterDataList
			);
			
			return war;
		}

		/// <summary>
		/// HeapからフレンドのモデルリストをLoadする
		/// 「フレンド救援付き戦闘」であればSet済みのはず
		/// </summary>
		private List<FriendCharacterModel> GetFriendCharacterModelList()
		{
			// The heap entry is removed before it is checked, so the friend is used by one setup
			// only; a missing entry, or one that is not a FriendCharacterModel, gives null rather
			// than an empty list.
			List<FriendCharacterModel> friendCharacterModelList = null;
			var heapManager = HeapManager.Get("WarField.FriendCharacterModel");
			HeapManager.Remove("WarField.FriendCharacterModel");
			if (heapManager != null)
			{
				var mod = heapManager as FriendCharacterModel;
				if (mod != null)
				{
					friendCharacterModelList = new List<FriendCharacterModel>{ mod };
				}
			}
			return friendCharacterModelList;
		}

		#endregion Overridable Method
	}
}
