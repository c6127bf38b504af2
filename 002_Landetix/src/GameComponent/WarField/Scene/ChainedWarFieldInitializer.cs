/*
 * Sets up a war field for a chained series of battles, taking the deck from the stored chain
 * setting and the war field id from the stored chain data instead of the heap. Session checks also
 * reject a session whose war field differs from the chain's current one. After the controller is
 * set up, it adds the chain handlers and saves only while the chain is playing with no battle
 * result and no resumable session. Once the chain is no longer playing, it sends the player to the
 * chain's result scene.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Model;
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
	public class ChainedWarFieldInitializer : WarFieldInitializerBase
	{
		#region Overridable Method

		protected override IWarField CreateWarField(
			uint warFieldID,
			UserWarFieldSessionDataEntry session,
			UserWarFieldSessionDataEntry validSession
		)
		{
			UserWarFieldChainSettingDataEntry chainSetting;
			chainSetting = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainSettingData>().GetFirstEntry<UserWarFieldChainSettingDataEntry>();
			// Without a chain setting no war field is built, and the base then aborts setup.
			if (chainSetting == null)
			{
				return null;
			}
			WarFieldFactory factory = new WarFieldFactory();
			UserModel model = ModelFacade.Get<UserModel>();
			GameObject stage = transform.FindChild("Stage").gameObject;

			var lootBuilder = new LootModelBuilder();
			List<ILootModel> lootList = lootBuilder.BuildAll();

			IWarField war = factory.CreateChainedWarField(
				gameObject,
				stage,
				warFieldID,
				model,
				chainSetting.DeckID,
				lootList,
				null,
				null,
				this.WarFieldScene
			);
			
			return war;
		}

		protected override bool IsSessionValid(UserWarFieldSessionDataEntry session)
		{
			bool valid = base.IsSessionValid(session);
			uint? warFieldID = GetWarFieldID();
			// A null chain id leaves the base verdict unchanged; e.g. chain id 12 with session id
			// 10 makes the session invalid.
			if (warFieldID != null && warFieldID.Value != session.WarFieldID)
			{
				valid = false;
			}
			return valid;
		}

		protected override uint? GetWarFieldIDBySession(UserWarFieldSessionDataEntry session)
		{
			uint? warFieldID = base.GetWarFieldIDBySession(session);
			// When the session is invalid, including a Discarded one or one from another war
			// field, the chain's id replaces the session's.
			if (!this.IsSessionValid(session))
			{
				warFieldID = this.GetWarFieldID();
			}
			return warFieldID;
		}

		protected override uint? GetWarFieldID()
		{
			uint? warFieldID = null;
			UserWarFieldChainDataEntry chainData;
			chainData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>();
			if (chainData != null)
			{
				warFieldID = chainData.WarFieldID;
			}
			return warFieldID;
		}

		protected override void PostInitializeWarFieldController(Controller.WarFieldController warFieldController)
		{
			GameObject warFieldControllerObject = warFieldController.gameObject;
			warFieldControllerObject.AddComponent<Controller.Chain.WarFieldChainUpdateScoreHandler>();
			warFieldControllerObject.AddComponent<Controller.Chain.WarFieldChainConfirmationHandler>();
			warFieldControllerObject.AddComponent<Controller.Chain.WarFieldRetireChainHandler>();
		}

		protected override bool ShouldSaveAfterInitializeController()
		{
			if (BattleResultObject == null && ValidSession == null)
			{
				UserWarFieldChainDataEntry chainData;
				chainData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>();
				// Beyond the base rule, saving also needs chain data whose status is Playing.
				if (chainData != null && chainData.Status == UserWarFieldChainDataEntry.StatusType.Playing)
				{
					return true;
				}
			}
			return false;
		}

		protected override Landetix.GameComponent.Common.Scenes? GetTransitionSceneAfterInitializeController(out string transitionPrefab)
		{
			UserWarFieldChainDataEntry chainData;
			chainData = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>().GetFirstEntry<UserWarFieldChainDataEntry>();
			// Missing chain data, or any status other than Playing, ends the battle at once: the
			// result scene name is parsed into a Scenes value, and Enum.Parse throws if the name
			// matches none.
			if (chainData == null || chainData.Status != UserWarFieldChainDataEntry.StatusType.Playing)
			{
				UserWarFieldChainSettingDataEntry chainSetting;
				chainSetting = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainSettingData>().GetFirstEntry<UserWarFieldChainSettingDataEntry>();
				if (chainSetting != null)
				{
					transitionPrefab = "FakeAdditionalSceneTransition";
					return (Common.Scenes)Enum.Parse(typeof(Common.Scenes), chainSetting.ResultScene);
				}
			}
			transitionPrefab = null;
			return null;
		}

		protected override void OnAbort()
		{
			// 連戦では汎用戦闘でのスタミナ加算はしない
		}

		#endregion Overridable Method
	}
}
