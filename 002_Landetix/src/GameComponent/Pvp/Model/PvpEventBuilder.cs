/*
 * Assembles the PvP event scene for one scheduled event. It reads the event's master entry and the
 * player's saved scheme and result data, then attaches and initializes the schedule, title,
 * player, opponent collection, last opponent, background, next range reward, behaviour and
 * web-view components. Initialize must run first, since every step keys off eventSchedule.EventID.
 * The player and last-opponent builders are temporary components on this object, destroyed once
 * they have produced their game objects. The IPvpUser and IPvpUserStatus found after the player is
 * built feed the later components, and the callback fires once everything is attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library.Boumaru.Transaction;
using Landetix.Events.Common;
using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using Landetix.Events.Schemes;

namespace Landetix.GameComponent.Pvp.Model
{

	//==========================================================================
	//! 対戦イベントを作成するクラス
	public class PvpEventBuilder : GameBehaviour
	{
		/// <summary>
		/// Set by Initialize; BuildEventRoutine reads its EventID and also passes it to
		/// PvpEventSchedule, so Initialize has to come before BuildEvent.
		/// </summary>
		private Events.EventSchedule eventSchedule;
//--------------------------------------------------------------------------------
		/*! 初期化
		@param[in] eventSchedule  イベントスケジュール
		*/
		public void Initialize(Events.EventSchedule eventSchedule)
		{
			this.eventSchedule = eventSchedule;
		}
//--------------------------------------------------------------------------------
		//! 対戦イベント(ランマル2)を作成します
		public void BuildEvent(GameObject rootGameObject, TransactionCommunication txComm, Action callback)
		{
			// The routine has no yield before its final yield break, so StartCoroutine runs the
			// whole build, callback included, before BuildEvent returns.
			this.StartCoroutine(this.BuildEventRoutine(rootGameObject, txComm, callback));
		}
//--------------------------------------------------------------------------------
		//! 対戦イベント(ランマル2)を作成するコルーチン
		/*!
		Initialize の後に呼び出します。
		終了時に callback を呼び出します。
		@param[in] rootGameObject          対戦イベント(ランマル2)のルートゲームオブジェクト
		@param[in] txComm                  通信ハンドラー
		@param[in] callback                終了時に呼び出すコールバック
		*/
		public IEnumerator BuildEventRoutine(GameObject rootGameObject, TransactionCommunication txComm, Action callback)
		{
			int eventID = eventSchedule.EventID;
			// The master DAO is fetched from HeapManager by its type name; this event's entry
			// supplies the blacklist flag and the title.
			PvpEventMaster pvpEventMasterDao = HeapManager.Get(typeof(PvpEventMaster).ToString()) as PvpEventMaster;
			PvpEventMasterEntry pvpEventMaster = 
									pvpEventMasterDao.FindByEventID(eventID);
			
			// Any value other than Enable, including an unset one, falls back to Disable.
			AvailableBlackList availableBlackList =
				((AvailableBlackList)pvpEventMaster.AvailableBlackList == AvailableBlackList.Enable)
				? AvailableBlackList.Enable
				: AvailableBlackList.Disable;
			// Assigned through the listing transaction type rather than an instance, so later
			// listing requests see this event's setting.
			BoumaruGetEventBattleListingTransaction.AvailableBlackListType = availableBlackList;

			//データからイベントスキームデータを生成する
			UserEventDataModelCollection userEventDataModelCollection =
				new UserEventDataModelCollection();
			// Scheme and result data are both looked up and logged for the same eventID; the two
			// models are then passed together to the player, opponent collection, last opponent
			// and behaviour.
			IUserEventDataModel userEventDataModel =
				userEventDataModelCollection.FindByEventID(eventID, true);
			PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel =
				userEventDataModel.GetUserEventSchemeData<Events.Schemes.Pvp, PvpUserEventSchemeDataModel>();
			string pvpUserEventSchemeDataModelLogString =
				"UserEventSchemeData: " + pvpUserEventSchemeDataModel;
			Debug.Log(pvpUserEventSchemeDataModelLogString);

			UserEventResultDataModelCollection userEventResultDataModelCollection =
				new UserEventResultDataModelCollection();
			IUserEventResultDataModel userEventResultDataModel =
				userEventResultDataModelCollection.FindByEventID(eventID, true);
			PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel =
				userEventResultDataModel.GetUserEventResultSchemeData<Events.Schemes.Pvp, PvpUserEventResultSchemeDataModel>();
			string pvpUserEventResultSchemeDataModelLogString =
				"UserEventResultSchemeData: " + pvpUserEventResultSchemeDataModel;
			Debug.Log(pvpUserEventResultSchemeDataModelLogString);

			// Schedule and title sit on the root object, alongside the other event components
			// added below.
			PvpEventSchedule pvpEventSchedule = 
				rootGameObject.AddComponent<PvpEventSchedule>();
			pvpEventSchedule.Initialize(eventSchedule);

			PvpEventTitle eventTitle = 
				rootGameObject.AddComponent<PvpEventTitle>();
			eventTitle.Initialize(
				pvpEventMaster.Title,
				eventID);

			// The player builder is a temporary helper on this object; it is destroyed right after
			// BuildPlayer, and Unity delays that destruction to the end of the frame.
			PvpEventPlayerBuilder playerBuilder =
				this.gameObject.AddComponent<PvpEventPlayerBuilder>();
			playerBuilder.Initialize();

			GameObject player = playerBuilder.BuildPlayer(
				rootGameObject,
				pvpUserEventSchemeDataModel,
				pvpUserEventResultSchemeDataModel,
				txComm
			);
			UnityEngine.Object.Destroy(playerBuilder);

			// The IPvpUser comes from the player object built above, and its children later
			// provide the IPvpUserStatus.
			IPvpUser user = player.GetComponent<PvpUser>();

			// Opponents get their own child object under the root, named OpponentCollection, which
			// holds the collection component.
			GameObject pvpOpponentCollectionGO = new GameObject();
			pvpOpponentCollectionGO.transform.parent = rootGameObject.transform;
			pvpOpponentCollectionGO.name = "OpponentCollection";
			PvpEventOpponentCollection opponentCollection = 
				pvpOpponentCollectionGO.AddComponent<PvpEventOpponentCollection>();
			opponentCollection.Initialize(
				pvpUserEventSchemeDataModel,
				pvpUserEventResultSchemeDataModel,
				txComm
			);

			// Like the player builder, the opponents builder is added to this object, used for one
			// call and destroyed; BuildLastOpponent is given this.gameObject, not the root.
			PvpEventOpponentsBuilder opponentBuilder =
				this.gameObject.AddComponent<PvpEventOpponentsBuilder>();
			opponentBuilder.Initialize(eventID);
			GameObject lastOpponentGO = opponentBuilder.BuildLastOpponent(
				this.gameObject,
				pvpUserEventSchemeDataModel,
				pvpUserEventResultSchemeDataModel
			);
			UnityEngine.Object.Destroy(opponentBuilder);
			
			// Stays null when BuildLastOpponent returns no object, and PvpEventBehaviour then
			// receives that null.
			IPvpOpponent lastOpponent = null;
			if(lastOpponentGO != null)
			{
				lastOpponent = lastOpponentGO.GetComponent(typeof(IPvpOpponent)) as IPvpOpponent;
			}
 
			//新たに追加したランマル2UI
			IPvpUserStatus userStatus = (user as Component).GetComponentInChildren(typeof(IPvpUserStatus)) as IPvpUserStatus;
			// userStatus, taken from the player's children, drives both the background and the
			// range reward's starting point, so these components must come after the player is
			// built.
			PvpEventBackground background = 
				rootGameObject.AddComponent<PvpEventBackground>();
			background.Initialize(
					eventID, 
					userStatus, 
					opponentCollection,
					pvpUserEventSchemeDataModel
				);

			PvpEventNextPointRangeReward nextPointRangeReward = 
				rootGameObject.AddComponent<PvpEventNextPointRangeReward>();
			nextPointRangeReward.Initialize(eventID, userStatus.Point);


			// The behaviour receives every model built above, so it is added after all of them.
			PvpEventBehaviour pvpBehaviour = 
				rootGameObject.AddComponent<PvpEventBehaviour>();
			pvpBehaviour.Initialize(
										user,
										opponentCollection,
										lastOpponent,
										pvpUserEventSchemeDataModel,
										pvpUserEventResultSchemeDataModel,
										pvpEventSchedule,
										txComm
									);

            PvpEventWebViewSetting pvpWebViewSetting =
    				rootGameObject.AddComponent<PvpEventWebViewSetting>();
            pvpWebViewSetting.Initialize(eventID);
			// The callback is optional; a null callback is skipped.
			if(callback != null)
			{
				callback();
			}
			yield break;
		}
//--------------------------------------------------------------------------------
	}

}
