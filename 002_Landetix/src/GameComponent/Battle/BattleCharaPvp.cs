/*
 * Draws one character's cell in the PvP battle grid. Initialize sets the name label and the boss
 * icon, and leaves the target mark hidden and disabled. Death first waits for the base death step
 * to finish. It then slides the cell's root 50 units vertically while fading it out over 0.3 s,
 * and only then calls back. During a turn, unselected cells are dimmed to half alpha with particle
 * transparency locked, and every cell is restored afterwards. Each normal attack or skill also
 * pulses the cell's scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.Model.Battle;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattleCharaPvp : BattleCharaGridContent
	{
		[SerializeField] private BattleStatusPartsCharaName charaName = null;
		[SerializeField] private GameObject bossIcon = null;
		[SerializeField] private BattleStatusPartsTargetMark targetMark = null;

		public override void Initialize(IBattleChara chara)
		{
			base.Initialize(chara);
			charaName.SetCharaName(chara);

			SetBossMark(chara);

			if(targetMark != null){
				targetMark.Initialize();
			}
		}		

		private const float deadSlideHeight = 50f;
		private const float deadSlideSec = 0.3f;
		protected override void ApplyDead(Action finishCallback)
		{
			StartCoroutine(DeadAnim(finishCallback));
		}

		/// <summary>
		/// Clears the base's isEnableDeadSlide flag before running the base death step. It then
		/// polls once per frame until that step's callback has fired, and only then starts this
		/// class's own slide and fade.
		/// </summary>
		private IEnumerator DeadAnim(Action finishCallback)
		{
			isEnableDeadSlide = false;
			bool isFinishedSubDeadAnime = false;
			base.ApplyDead(()=>{
				isFinishedSubDeadAnime = true;	
			});

			while(!isFinishedSubDeadAnime){
				yield return null;
			}

			// The slide direction depends on side: side A ends at local (0, -50, 0) and any other
			// side at (0, 50, 0). The fade runs over the same 0.3 s.
			float slideHeight = (GetBattleChara().GetSide() == Side.A ? -1f : 1f) * deadSlideHeight;
			TweenPosition.Begin(_SlideRoot, deadSlideSec, new Vector3(0, slideHeight, 0));
			TweenAlpha.Begin(_SlideRoot, deadSlideSec, 0);
			yield return new WaitForSeconds(deadSlideSec);

			// The caller is notified only after the full 0.3 s wait, so the cell has finished
			// fading by the time the grid deactivates it.
			if(finishCallback != null){
				finishCallback();
			}
		}

		public override void PreProcessOneTurn()
		{
			base.PreProcessOneTurn();
			// Only unselected cells dim, to alpha 0.5 over 0.1 s. The particle lock is set after
			// the particles are made transparent, which keeps them transparent until
			// PostProcessOneTurn.
			if(!IsSelected){
				TweenAlpha.Begin(_SlideRoot, 0.1f, 0.5f);
				SetParticlesTransparent();
				IsLockPartcileTransparency = true;
			}
		}
		public override void PostProcessOneTurn()
		{
			base.PostProcessOneTurn();
			// Every cell returns to full alpha here, whether or not it was dimmed. The lock is
			// released before the particles are reverted.
			TweenAlpha.Begin(_SlideRoot, 0.1f, 1f);
			IsLockPartcileTransparency = false;
			RevertParticlesTransparent();
		}

		public override void OnSquadInvokeNormalAttack(SquadActionInfo squadActionInfo, int times)
		{
			ScaleOnce();
			base.OnSquadInvokeNormalAttack(squadActionInfo, times);
		}
		public override void OnSquadInvokeSkill(SquadActionInfo squadActionInfo)
		{
			ScaleOnce();
			base.OnSquadInvokeSkill(squadActionInfo);
		}

		private void ScaleOnce()
		{
			// Scales up to 1.2 over 0.1 s. ScaleRevert is then called by name through Invoke 0.6 s
			// later, so renaming that method silently breaks the revert.
			TweenScale.Begin(this.gameObject, 0.1f, new Vector3(1.2f, 1.2f, 1));
			this.Invoke("ScaleRevert", 0.6f);
		}
		private void ScaleRevert()
		{
			TweenScale.Begin(this.gameObject, 0.1f, Vector3.one);
		}

		private void SetBossMark( IBattleChara chara )
		{
			if(this.bossIcon != null)
			{
				if (CheckBoss(chara))
				{
					this.bossIcon.SetActive(true);
				}
				else
				{
					this.bossIcon.SetActive(false);
				}
			}
		}

		/// <summary>
		/// NPCEvent battles mark a boss only when EnemyIndex is 3 and the character is the side B
		/// leader. Every other battle type marks the side B leader only when
		/// initParam.IsMainUnitBattle is set.
		/// </summary>
		private bool CheckBoss(IBattleChara chara)
		{
			if(BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.currentBattleType == BattleType.NPCEvent){
				if(BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.EnemyIndex == 3 && chara.IsLeader() && chara.GetSide() == Side.B ){
					return true;
				}
			}
			else
			{
				if(BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.IsMainUnitBattle && chara.IsLeader() && chara.GetSide() == Side.B ){
					return true;
				}
			}
		
			return false;
		}

		public void UpdateTargetMark(bool isShow)
		{
			// Without a target mark assigned, this call and SetEnableTargetMark do nothing.
			if(targetMark != null){
				if(isShow){
					targetMark.Show();
				}else{
					targetMark.Hide();
				}
			}
		}

		public void SetEnableTargetMark(bool isEnable)
		{
			if(targetMark != null){
				targetMark.SetEnable( isEnable );
			}
		}
	}
}
