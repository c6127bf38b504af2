//
// BattleCharaStatusMessage
//
using System.Collections;
using System.Collections.Generic;

using TeldaRel.Localize;
using static Landetix.Dao.MasterData.TutorialProcess;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;


namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルキャラステータスのメッセージワーク
	/// </summary>
	public abstract class BattleCharaStatusMessageWork
	{
		/// <summary>
		/// Called for each message right after its text is shown, so the status window's icons
		/// change in step with the log. Both implementations here ignore a null statusBase.
		/// </summary>
		public abstract void ApplyWork(BattleCharaStatusBase statusBase);
	}

	/// <summary>
	/// バトルキャラステータスのメッセージワーク異常治癒
	/// </summary>
	public class BattleCharaStatusMessageWorkClearAbnormalState : BattleCharaStatusMessageWork
	{
		public AbnormalStateID clearStateId;
		public override void ApplyWork(BattleCharaStatusBase statusBase)
		{
			if(statusBase != null){
				// Removes only the icon for clearStateId; any other abnormal icons stay as they
				// are.
				statusBase.ClearAbnormalIcon(this.clearStateId);
			}
		}
	}
	/// <summary>
	/// バトルキャラステータスのメッセージワークバフ終了
	/// </summary>
	public class BattleCharaStatusMessageWorkClearBuf : BattleCharaStatusMessageWork
	{
		public BufID clearBufId;

		public override void ApplyWork(BattleCharaStatusBase statusBase)
		{
			if(statusBase != null){
				statusBase.ClearBufIcon(this.clearBufId);
			}
		}
	}

	/// <summary>
	/// キャラクターのステータスウィンドウに表示するメッセージ
	/// </summary>
	public class BattleCharaStatusMessage
	{
		/// <summary>
		/// キャラのメッセージ
		/// </summary>
		private class Message
		{
			/// <summary>
			/// 1秒
			/// </summary>
			private const float DispTimeBase = 1.0f;

			/// <summary>
			/// メッセージテキスト
			/// </summary>
			private string text = string.Empty;

			/// <summary>
			/// メッセージテキスト
			/// </summary>
			public string Text{
				get{return this.text;}
			}
			/// <summary>
			/// メッセージ表示時間
			/// </summary>
			private float dispTime = 0.45f;
			/// <summary>
			/// メッセージ表示時間
			/// </summary>
			public float DispTime{
				get{return this.dispTime;}
			}

			/// <summary>
			/// キャラクター
			/// </summary>
			public IBattleChara chara{get;private set;}

			/// <summary>
			/// メッセージ終了時のワーク
			/// </summary>
			private BattleCharaStatusMessageWork onMessageWork;
			/// <summary>
			/// メッセージ終了時のワーク
			/// </summary>
			public BattleCharaStatusMessageWork OnMessageWork{
				get{return this.onMessageWork;}
			}

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public Message(IBattleChara chara, AbnormalStateID stateID)
			{
				// The model is built only to get the state's display name for the log text.
				AbnormalStateModel m = AbnormalStateModelBuilder.BuildByAbnormalStateID(stateID);
				this.text = TeldaRel.Localize.Text.Get("battle.cure_abnormal_state",TraitLogParameter.Highlight(m.Name));
				// Each constructor sets the display time to DispTimeBase, so each message built
				// here shows for 1 second before the next one.
				this.dispTime = Message.DispTimeBase;
				this.chara = chara;

				// The work object carries the state ID, so ShowMessage can clear the matching icon
				// at the moment the text appears.
				var work = new BattleCharaStatusMessageWorkClearAbnormalState();
				work.clearStateId = stateID;
				this.onMessageWork = work;
			}

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public Message(IBattleChara chara, BufID bufID)
			{
				// Buff names come from BufIDUtil instead of a built model.
				this.text = TeldaRel.Localize.Text.Get("battle.buf_end",TraitLogParameter.Highlight(BufIDUtil.GetBufName(bufID)));
				this.dispTime = Message.DispTimeBase;
				this.chara = chara;

				var work = new BattleCharaStatusMessageWorkClearBuf();
				work.clearBufId = bufID;
				this.onMessageWork = work;
			}
		}

		/// <summary>
		/// メッセージを表示するオブジェクト
		/// </summary>
		private BattleCharaStatusBase statusBase;

		/// <summary>
		/// 表示するメッセージ
		/// </summary>
		private List<Message> messages = new List<Message>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BattleCharaStatusMessage(BattleCharaStatusBase statusBase, IBattleChara chara)
		{
			this.statusBase = statusBase;

			// All messages are built here, cured abnormal states first and then auto-cleared
			// buffs, so cures are always shown before buff endings. Two cures and one buff give
			// three messages, about 3 seconds in all.
			List<AbnormalStateID> cured = chara.GetCuredAbnormalStates();
			foreach (AbnormalStateID id in cured){
				messages.Add(new Message(chara, id));
			}

			List<BufID> auto = chara.GetAutoClearedBufs();
			foreach (BufID id in auto){
				messages.Add(new Message(chara, id));
			}
		}

		/// <summary>
		/// メッセージを表示します
		/// </summary>
		public IEnumerator ShowMessage()
		{
			// With nothing to show, the window is never focused, so there is no focus flicker.
			if(messages.Count == 0){
				yield break;
			}
			// Focus is held across every message and released only after the last wait.
			statusBase.SetForcus();
			foreach (Message message in messages) {
				BattleHUD.Instance.MainHudPanel.LogWindow.ShowBattleTextWithChara(message.Text,message.chara);
				if(message.OnMessageWork != null){
					// The icon is cleared right after its text appears and before the wait, so the
					// text and the icon change are seen together.
					message.OnMessageWork.ApplyWork(statusBase);
				}
				// Waits the message's DispTime through BattleTapSpeedupUtil before the next
				// message.
				yield return BattleTapSpeedupUtil.WaitTime(message.DispTime);
			}
			statusBase.UnsetForcus();
		}
	}
}
