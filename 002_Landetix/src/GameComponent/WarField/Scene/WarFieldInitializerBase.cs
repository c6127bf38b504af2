/*
 * Drives war field scene setup as a coroutine. It picks the war field id from the stored session
 * or the heap, builds the war field through the subclass, restores save data for a resumable
 * session and initializes the WarFieldController. It then lets subclasses add handlers, decide on
 * saving and name a scene to leave for. A failure to build the war field aborts through
 * WarFieldAbortionController, whose abort callback refunds stamina for the chosen id. Subclasses
 * change behaviour only through the protected virtual hooks, which are called in that fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.WarField.Controller;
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

namespace Landetix.GameComponent.WarField.Scene
{
	public abstract class WarFieldInitializerBase : GameBehaviour
	{
		#region Serialize Field

		/// <summary>
		/// Reset to null at the start of each run and set once the id is chosen; OnAbort reads it
		/// to find the stamina to refund.
		/// </summary>
		public uint? warFieldID;

		#endregion Serialize Field

		#region Field

		Common.Scenes warFieldScene		= Common.Scenes.WarField;
		Common.Scenes sceneAfterBattle	= Common.Scenes.WarField;

		WarFieldAbortionController AbortionController;

		#endregion Field

		#region Property

		public Common.Scenes WarFieldScene { get { return this.warFieldScene; } }

		public Common.Scenes SceneAfterBattle { get { return this.sceneAfterBattle; } }

		public IWarField WarField { get; private set; }

		public Common.Scenes? TransitionScene { get; private set; }

		public string TransitionPrefab { get; private set; }

		protected object BattleResultObject { get; private set; }

		protected UserWarFieldSessionDataEntry ValidSession { get; private set; }

		#endregion Property

		#region Method

		/// <summary>
		/// Callers read WarField, TransitionScene and TransitionPrefab after the routine ends;
		/// WarField stays null when setup aborted or a transition scene was chosen.
		/// </summary>
		public System.Collections.IEnumerator ProcessRoutine()
		{
			this.warFieldID = null;
			this.WarField = null;
			
			HudManager hudManager = GameObject.FindObjectOfType<HudManager>();
			if (hudManager != null)
			{
				DestroyImmediate(hudManager.gameObject);
			}

			Singleton<TutorialDirector>.Instance.PrepareFirstTime(TutorialID.FirstWarField);

			uint? warFieldID = null;
			UserWarFieldSessionDataEntry session = this.GetSession();
			UserWarFieldSessionDataEntry validSession = null;

			// With no session the id comes from GetWarFieldID; with one, validity and id come from
			// the session hooks, so a session can supply an id while still not being resumable.
			if (session == null)
			{
				warFieldID = this.GetWarFieldID();
			}
			else
			{
				bool isSessionValid = this.IsSessionValid(session);
				if (isSessionValid)
				{
					validSession = session;
				}
				warFieldID = this.GetWarFieldIDBySession(session);
			}
			// Stored before the abortion controller receives OnAbort, so an abort in the next
			// steps can already refund stamina.
			this.warFieldID = warFieldID;
			
			this.AbortionController = this.GetComponent<WarFieldAbortionController>();
			this.AbortionController.Initialize(this.OnAbort);

			IWarField warField = null;
			if (warFieldID != null)
			{
				try
				{
					// Exceptions from the subclass are logged and treated like a null result; both
					// lead to Abort.
					warField = this.CreateWarField(warFieldID.Value, session, validSession);
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			}

			if (warField == null)
			{
				// 生成失敗時は戦闘中断ダイアログ
				this.AbortionController.Abort();
				yield break;
			}
			this.WarField = warField;

			this.ValidSession = validSession;

			if (validSession != null)
			{
				// 外部要因によるロード失敗時はタイトルに戻す
				if (!this.LoadSaveData(warField, validSession))
				{
					// LoadSaveData has already shown an abort dialog or aborted, so setup just
					// stops here with WarField still set.
					yield break;
				}
			}

			this.BattleResultObject = HeapManager.Get("WarField.BattleResult");

			WarFieldController warFieldContoller = this.GetComponent<WarFieldController>();

			var resourceCache = Singleton<Landetix.GameComponent.Common.CachedResourceManager>.Instance.ResourceCache;

			// The controller's Initialize coroutine runs to completion before any
			// post-initialization hook is called.
			yield return StartCoroutine(warFieldContoller.Initialize(warField, resourceCache, this.sceneAfterBattle));

			{
				this.PostInitializeWarFieldController(warFieldContoller);
			}

			if (this.ShouldSaveAfterInitializeController())
			{
				warField.Save();
			}

			{
				string transitionPrefab = null;
				Common.Scenes? transitionScene = this.GetTransitionSceneAfterInitializeController(out transitionPrefab);
				if (transitionScene != null)
				{
					// A transition scene clears WarField and publishes the scene and prefab; the
					// base hook never returns one.
					this.WarField = null;
					this.TransitionScene = transitionScene;
					this.TransitionPrefab = transitionPrefab;
					yield break;
				}
			}
		}

		private UserWarFieldSessionDataEntry GetSession()
		{
			UserWarFieldSessionDataEntry session;
			session = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldSessionData>().GetFirstEntry<UserWarFieldSessionDataEntry>();
			return session;
		}

		protected virtual bool IsSessionValid(UserWarFieldSessionDataEntry session)
		{
			// A Discarded session never resumes; it only provides the war field id and helper
			// formation.
			if (session.FinishStatus == UserWarFieldSessionDataEntry.FinishStatusType.Discarded)
			{
				return false;
			}
			if (session.SaveData == null)
			{
				return false;
			}
			return true;
		}

		protected virtual uint? GetWarFieldIDBySession(UserWarFieldSessionDataEntry session)
		{
			// Discarded returns the session's id even without save data; a session with
			// neither yields null, which aborts setup.
			if (session.FinishStatus == UserWarFieldSessionDataEntry.FinishStatusType.Discarded)
			{
				return session.WarFieldID;
			}
			if (session.SaveData != null)
			{
				return session.WarFieldID;
			}
			return null;
		}

		protected virtual uint? GetWarFieldID()
		{
			uint? warFieldID = null;
			object storedWarFieldID = HeapManager.Get("WarField.CurrentWarFieldID");
			if (storedWarFieldID != null)
			{
				// The heap value is converted through its text, so the number 7 and the string "7"
				// both give 7; text that is not a uint makes uint.Parse throw.
				warFieldID = uint.Parse(storedWarFieldID.ToString());
			}
			return warFieldID;
		}

		protected abstract IWarField CreateWarField(
			uint warFieldID,
			UserWarFieldSessionDataEntry session,
			UserWarFieldSessionDataEntry validSession
		);

		/// <summary>
		/// Returns false when loading, type-effect setup or status logging throws. The model is
		/// then left as it is and the abort dialog is shown, falling back to Abort when the dialog
		/// call throws or returns null.
		/// </summary>
		private bool LoadSaveData(IWarField warField, UserWarFieldSessionDataEntry validSession)
		{
			Debug.Log("LoadSaveData");
			bool success = false;
			try
			{
				warField.LoadSaveData(validSession);
				warField.InitializePlayerCharacterTypeEffects();
				warField.LogStatus();
				success = true;
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
			if (!success)
			{
				// 失敗した場合は戦闘中断ダイアログ表示
				// セーブデータが壊れているわけではないので、モデルは壊さないまま
				Common.UI.AlertDialog dialog = null;
				try
				{
					dialog = this.AbortionController.ShowAbortDialog();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
				if (dialog == null)
				{
					// 万が一ダイアログが出せなかった場合
					this.AbortionController.Abort();
				}
			}
			return success;
		}

		protected virtual void PostInitializeWarFieldController(WarFieldController warFieldController)
		{
		}

		protected virtual bool ShouldSaveAfterInitializeController()
		{
			if (this.BattleResultObject == null && this.ValidSession == null)
			{
				// バトル結果画面、戦闘続行から戦闘に入ったときは戦闘データを保存してはいけない
				// セッション復帰で入るのも、校正上は表示で済むので保存不要（パフォーマンス的な意味も）
				return true;
			}
			return false;
		}

		protected virtual Common.Scenes? GetTransitionSceneAfterInitializeController(out string transitionPrefab)
		{
			transitionPrefab = null;
			return null;
		}

		protected virtual void OnAbort()
		{
			if (this.warFieldID == null)
			{
				return;
			}

			// 途中撤退したらスタミナ回復
			// マスターデータが取れないときはスタミナ回復しない
			uint warFieldId = this.warFieldID.Value;
			WarFieldMaster warFieldMaster = (WarFieldMaster)HeapManager.Get(typeof(WarFieldMaster).ToString());
			if (warFieldMaster != null)
			{
				WarFieldMasterEntry warFieldMasterEntry = (WarFieldMasterEntry)warFieldMaster.GetEntry(warFieldId.ToString());
				if (warFieldMasterEntry != null)
				{
					UserModel user = ModelFacade.Get<UserModel>();
					int staminaValue = (int)warFieldMasterEntry.Energy;
					// The refund is capped at the maximum; e.g. energy 10 with stamina 95 of 100
					// gives 5, and stamina already at or above the maximum gives zero or less, so
					// nothing is recovered.
					if (user.GetCurrentStamina(0L) + staminaValue > user.StaminaMax)
					{
						staminaValue = user.StaminaMax - user.GetCurrentStamina(0L);
					}
					if (staminaValue > 0)
					{
						user.RecoverStamina(staminaValue);
					}
				}
			}
		}

		#endregion Method
	}
}
