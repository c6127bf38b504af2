/*
 * Builds the local player's GameObject for a PvP event: a "Player" object under the given root. It
 * carries the user, a special feature builder, name, status, rating grade, settings and a child
 * item collection. Each is initialized from the user model, the city params and the event scheme
 * and result data. City power-up params are keyed by attribute IDs 2 to 5, the same way opponents
 * are built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.Model.City;
using static Landetix.Model.City.CityModel;
using Landetix.Model.Friend;
using Landetix.Dao;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;
using Landetix.Events.Common.UserEventData;
using Landetix.Events.Common.UserEventResultData;
using TeldaRel.Transaction;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Model.Pvp;


namespace Landetix.GameComponent.Pvp.Model
{
    public class PvpEventPlayerBuilder : GameBehaviour
    {
        public void Initialize()
        {
        }

        public GameObject BuildPlayer(GameObject rootGameObject, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel, PvpUserEventResultSchemeDataModel pvpUserEventResultSchemeDataModel, TransactionCommunication txComm)
        {
            UserModel userModel = ModelFacade.Get<UserModel>();

            GameObject playerGO = new GameObject();
            playerGO.transform.parent = rootGameObject.transform;
            playerGO.name = "Player";

            CityModel cityModel = ModelFacade.Get<CityModel>();

            // The city model is initialized on every build, before its params are read.
            cityModel.Initialize(null);

            CityParams cityParams = cityModel.GetCityParams();

            // Attribute 2 maps to spear, 3 to horse, 4 to bow and 5 to gun params; PvpUser
            // receives the whole map.
            var cityPowerUpParamsByAttribute = new Dictionary<uint, PowerUpParams>
            {
                { 2u, cityParams.SpearParams },
                { 3u, cityParams.HorseParams },
                { 4u, cityParams.BowParams },
                { 5u, cityParams.GunParams },
            };

            //PvpUser
            PvpUser pvpUser = playerGO.AddComponent<PvpUser>();
            pvpUser.Initialize(userModel, cityPowerUpParamsByAttribute);

            // 特殊効果適用
            PvpEventSpecialFeatureBuilder specialFeatureBuilder = playerGO.AddComponent<PvpEventSpecialFeatureBuilder>();
            specialFeatureBuilder.Initialize(pvpUserEventSchemeDataModel);

            //ユーザー名

            PvpUserName pvpUserName = playerGO.AddComponent<PvpUserName>();
            pvpUserName.Initialize(userModel.Name);

            //ユーザーステータス
            PvpEventUserStatus pvpEventUserStatus = playerGO.AddComponent<PvpEventUserStatus>();
            pvpEventUserStatus.Initialize(pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel);

            // ユーザーレーティング（段位）
            PvpEventUserRating pvpEventUserRating = playerGO.AddComponent<PvpEventUserRating>();
            // Only the rating component gets the transaction communication object.
            pvpEventUserRating.Initialize(pvpUserEventSchemeDataModel, pvpUserEventResultSchemeDataModel, txComm);

            //ユーザー設定
            PvpEventUserSetting pvpEventUserSetting = playerGO.AddComponent<PvpEventUserSetting>();
            pvpEventUserSetting.Initialize(pvpUserEventSchemeDataModel);

            //アイテム
            this.BuildItem(playerGO, pvpUserEventSchemeDataModel);


            // Runs last, after every component and the item collection are attached to playerGO.
            pvpUser.RefreshUnit();

            return playerGO;
        }

        /// <summary>
        /// Creates a "UserItemCollection" child under the player, with one child object per battle
        /// power recover item.
        /// </summary>
        private void BuildItem(GameObject rootGameObject, PvpUserEventSchemeDataModel pvpUserEventSchemeDataModel)
        {
            var itemCollectionGO = new GameObject();
            var itemCollection = itemCollectionGO.AddComponent<PvpUserItemCollection>();
            itemCollectionGO.transform.parent = rootGameObject.transform;
            itemCollectionGO.name = "UserItemCollection";
            
            // Both items share this callback, which adds the used item's RecoverAmount to the
            // scheme model's consumed count, so use of either item is recorded on the same scheme
            // data.
            Action<PvpBattlePowerRecoverItem> onUsed = (item) =>
            {
                pvpUserEventSchemeDataModel.IncrementConsumedRecoverBattlePowerItemCount(item.RecoverAmount);
            };
            var items = new List<IPvpBattlePowerRecoverItem>();

            var recoverItem1GO = new GameObject();
            recoverItem1GO.transform.parent = itemCollectionGO.transform;
            recoverItem1GO.name = "BattlePowerRecoverItem1";
            PvpBattlePowerRecoverItem recoverItem1 = recoverItem1GO.AddComponent<PvpBattlePowerRecoverItem>();
            recoverItem1.Initialize(InventoryItemType.BattlePowerRecoverItem1, 1, onUsed);
            items.Add(recoverItem1);


            var recoverItem3GO = new GameObject();
            recoverItem3GO.transform.parent = itemCollectionGO.transform;
            recoverItem3GO.name = "BattlePowerRecoverItem3";
            PvpBattlePowerRecoverItem recoverItem3 = recoverItem3GO.AddComponent<PvpBattlePowerRecoverItem>();
            recoverItem3.Initialize(InventoryItemType.BattlePowerRecoverItem3, 3, onUsed);
            items.Add(recoverItem3);

            // The collection receives the items in creation order: item 1 first, then item 3.
            itemCollection.Initialize(items);
        }


    }
}
