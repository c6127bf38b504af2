/*
 * Central relay for battle events: game code calls the Event* methods, and each one forwards its
 * arguments to the matching public Action field when a listener is attached. Raising an event with
 * no subscribers therefore does nothing. Listeners attach by combining delegates (the scene state
 * machine adds its tap handler with +=). All subscribers of one event run synchronously, in
 * subscription order, inside the Event* call. It is reached through BattleSceneSingletonBase's
 * Instance, and it also owns one HPGaugeRecoveryHitHandler, created with the instance.
 */
using System;

using Landetix.Model.Battle;

/// <summary>
/// バトルのイベントハンドラ
/// </summary>
namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルルートにデリゲートされるイベント受信を処理するクラス
	/// </summary>
	public class BattleEventHandler : BattleSceneSingletonBase<BattleEventHandler>
	{
		/// <summary>
		/// イベントリスナ
		/// </summary>
		public Action<BattlePhaseCommand.SelectParam>			EventSquadDeployListener				;
		/// <summary>
		/// Gets the squad position index first and then the side.
		/// </summary>
		public Action<int,Side>									EventSquadUndeployListener				;
		/// <summary>
		/// The int is EventSquadTakenDamage's count, passed through unchanged.
		/// </summary>
		public Action<BattleSquad,BattleDamageInfo, int>		EventSquadTakenDamageListener			;
		public Action<IBattleChara,BattleDamageInfo>			EventTakenDamageRearListener			;
		public Action<BattleSquad>								EventSquadTakenSkillAuraListener		;
		/// <summary>
		/// The int is EventSquadInvokeNormalAttack's times argument.
		/// </summary>
		public Action<SquadActionInfo, int> 					EventSquadInvokeNormalAttackListener	;
		public Action<SquadActionInfo>							EventSquadInvokeSkillListener			;
		public Action<SquadActionInfo>							EventSquadFinishSkillListener			;
		public Action<BattleSquad>								EventSquadCompletelyDestroyedListener	;
		/// <summary>
		/// Both squad-targeting delegates take the victim first and the instigator second, and the
		/// pawn-targeting delegates keep the same order.
		/// </summary>
		public Action<BattleSquad,BattleSquad>					EventSquadTargettedListener				;
		public Action<BattleSquad,BattleSquad>					EventSquadUntargettedListener			;
		public Action<IBattleChara> 							EventCaptureCharaStartedListener		;
		public Action<IBattleChara> 							EventCaptureCharaFinishedListener		;

		/// <summary>
		/// Pawn-level events are separate from squad-level ones, so a listener on one level does
		/// not receive the other.
		/// </summary>
		public Action<BattlePawn,BattleDamageInfo>				EventPawnTakenDamageListener			;
		public Action<BattlePawn>								EventPawnKilledListener					;
		public Action<BattlePawn,BattlePawn>					EventPawnTargettedListener				;
		public Action<BattlePawn,BattlePawn>					EventPawnUntargettedListener			;

		/// <summary>
		/// The scene state machine treats RELEASE as a release and any other value as a press.
		/// </summary>
		public Action<BattleScreenTapEvent> 					EventScreenTapListener					;

		/// <summary>
		/// Created once per handler instance, so GetGageHitListener returns this same object on
		/// every call.
		/// </summary>
		private HPGaugeRecoveryHitHandler gageHitListener = new HPGaugeRecoveryHitHandler();

		/// <summary>Plays the HP gauge cures of the turn-start traits.</summary>
		public HPGaugeRecoveryHitHandler GetGageHitListener()
		{
			return this.gageHitListener;
		}

		/// <summary>
		/// イベント EventSquadDeploy 
		/// </summary>
		public void EventSquadDeploy(BattlePhaseCommand.SelectParam selectParam)
		{
			// The null check is needed because invoking a null delegate throws
			// NullReferenceException. If one subscriber throws, the later subscribers are skipped
			// and the exception reaches the caller, and the same holds for every Event* method
			// here.
			if(EventSquadDeployListener != null) {
				EventSquadDeployListener(selectParam);
			}
		}

		/// <summary>
		/// イベント EventSquadUndeploy 
		/// </summary>
		public void EventSquadUndeploy(int posIndex, Side side)
		{
			if(EventSquadUndeployListener != null) {
				EventSquadUndeployListener(posIndex, side);
			}
		}

		/// <summary>
		/// イベント EventSquadTakenDamage 
		/// </summary>
		public void EventSquadTakenDamage(BattleSquad victim, BattleDamageInfo damageInfo, int count)
		{
			if(EventSquadTakenDamageListener != null) {
				// count is forwarded as given; this method does not check or change it.
				EventSquadTakenDamageListener(victim, damageInfo,count);
			}
		}

		/// <summary>
		/// イベント EventTakenDamageRear 
		/// </summary>
		public void EventTakenDamageRear(IBattleChara chara,BattleDamageInfo damageInfo)
		{
			if(EventTakenDamageRearListener != null) {
				EventTakenDamageRearListener(chara,damageInfo);
			}
		}

		/// <summary>
		/// イベント EventSquadTakenSkillAura 
		/// </summary>
		public void EventSquadTakenSkillAura(BattleSquad squad)
		{
			if(EventSquadTakenSkillAuraListener != null) {
				EventSquadTakenSkillAuraListener(squad);
			}
		}

		/// <summary>
		/// イベント EventSquadInvokeNormalAttackListener 
		/// </summary>
		public void EventSquadInvokeNormalAttack(SquadActionInfo squadActionInfo, int times)
		{
			if(EventSquadInvokeNormalAttackListener != null) {
				// times is forwarded unchanged alongside the action info.
				EventSquadInvokeNormalAttackListener(squadActionInfo, times);
			}
		}

		/// <summary>
		/// イベント EventSquadInvokeSkill 
		/// </summary>
		public void EventSquadInvokeSkill(SquadActionInfo squadActionInfo)
		{
			if(EventSquadInvokeSkillListener != null) {
				EventSquadInvokeSkillListener(squadActionInfo);
			}
		}

		/// <summary>
		/// イベント EventSquadFinishSkill 
		/// </summary>
		public void EventSquadFinishSkill(SquadActionInfo squadActionInfo)
		{
			if(EventSquadFinishSkillListener != null) {
				EventSquadFinishSkillListener(squadActionInfo);
			}
		}

		/// <summary>
		/// キャラが死亡した通知を受ける
		/// </summary>
		public void EventSquadCompletelyDestroyed(BattleSquad squad){
			// Fires once per call, so the caller decides when a squad counts as wiped out.
			if(EventSquadCompletelyDestroyedListener != null){
				EventSquadCompletelyDestroyedListener(squad);
			}
		}

		/// <summary>
		/// スクワッドがターゲットにされた
		/// </summary>
		public void EventSquadTargetted(BattleSquad victim, BattleSquad instigator){
			if(EventSquadTargettedListener!=null){
				// The instigator is the squad doing the targeting and the victim is the one being
				// targeted.
				EventSquadTargettedListener(victim, instigator);
			}
		}

		/// <summary>
		/// スクワッドがターゲットから外された
		/// </summary>
		public void EventSquadUntargetted(BattleSquad victim, BattleSquad instigator){
			if(EventSquadUntargettedListener!=null){
				EventSquadUntargettedListener(victim, instigator);
			}
		}

		/// <summary>
		/// スクワッドが捕獲処理された際の通知
		/// </summary>
		public void EventCaptureCharaStarted(IBattleChara captured){
			if(EventCaptureCharaStartedListener != null) {
				EventCaptureCharaStartedListener(captured);
			}
		}

		/// <summary>
		/// スクワッドが捕獲処理された際の終了通知
		/// </summary>
		public void EventCaptureCharaFinished(IBattleChara captured){
			if(EventCaptureCharaFinishedListener != null) {
				EventCaptureCharaFinishedListener(captured);
			}
		}

		/// <summary>
		/// Pawnが攻撃を喰らった
		/// </summary>
		public void EventPawnTakenDamage(BattlePawn p, BattleDamageInfo info){
			if(EventPawnTakenDamageListener!=null){
				// Only pawn listeners receive this; squad-level damage listeners are not called.
				EventPawnTakenDamageListener(p,info);
			}
		}


		/// <summary>
		/// Pawnが死亡した
		/// </summary>
		public void EventPawnKilled(BattlePawn p){
			if(EventPawnKilledListener!=null){
				EventPawnKilledListener(p);
			}
		}

		/// <summary>
		/// Pawnがターゲットにされた
		/// </summary>
		public void EventPawnTargetted(BattlePawn targetted, BattlePawn instigator)
		{
			if(EventPawnTargettedListener != null) {
				EventPawnTargettedListener(targetted, instigator);
			}
		}


		/// <summary>
		/// Pawnがターゲットから外された
		/// </summary>
		public void EventPawnUntargetted(BattlePawn untargetted, BattlePawn instigator)
		{
			if(EventPawnUntargettedListener != null) {
				EventPawnUntargettedListener(untargetted, instigator);
			}
		}

		/// <summary>
		/// スクリーンタップイベント
		/// </summary>
		public void EventScreenTap(BattleScreenTapEvent eventID){
			// Both presses and releases arrive here; subscribers tell them apart by the event
			// value.
			if(EventScreenTapListener != null){
				EventScreenTapListener(eventID);
			}
		}
	}
}
