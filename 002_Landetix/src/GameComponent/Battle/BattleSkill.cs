/*
 * Holds one skill's target damage entries and starts the skill's cutscene. Play checks its inputs
 * and then either adds a cutscene player to this GameObject and starts it, or, if the object is
 * inactive, sets a flag so that Start plays it later. IsPlaying and IsCalledGoNext report on that
 * player. Dispose destroys the template's object and this one.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.Battle;


namespace Landetix.GameComponent.Battle
{
	// スキルを発動させ、制御するクラス
	public class BattleSkill : GameBehaviour
	{
		[SerializeField]
		public BattleSkillCutscene cutsceneTemplate;
		BattleSkillCutscenePlayer cutscenePlayer;
		
		[HideInInspector]
		public SquadActionInfo squadActionInfo;
		
		[HideInInspector]
		public BattleActiveSkillParam skillParam;
		
		[HideInInspector]
		public bool bInstigatorIsEnemy;
		
		[HideInInspector]
		public List<BattleDamageInfo> TargetDamageInfos = new List<BattleDamageInfo>();
		
		[HideInInspector]
		public List<BattleDamageRearInfo> TargetDamageRearInfos = new List<BattleDamageRearInfo>();
		
		bool bPlayOnStart;
		
		public BattleSquad Instigator
		{
			get { return squadActionInfo.OwnerSquad; }
		}
		
		public bool IsPlaying
		{
			// This is true while a deferred play waits for Start, not only while the cutscene
			// player is running.
			get { return bPlayOnStart || cutscenePlayer != null && cutscenePlayer.IsPlaying; }
		}
		
		BattlePawn composer;

		// スキルを持つ武将
		public BattlePawn Composer
		{
			get
			{
				// The general is read from the owner squad and cached. A null result is logged and
				// looked up again on the next read.
				if ( composer == null )
				{
					composer = squadActionInfo.OwnerSquad.GeneralPawn;
					if ( composer == null )
					{
						Debug.LogWarning( "skill composer is null." );
					}
				}
				
				return composer;
			}
		}
		
		// 攻撃対象の配列の範囲内にあるかを検査
		public bool IsValidTargetIndex(int targetIndex)
		{
			// Valid indices run from 0 to Count-1, so with three targets, both 3 and -1 are
			// rejected.
			return 0 <= targetIndex && targetIndex < TargetDamageInfos.Count;
		}
		
		// 攻撃対象から与えるダメージの情報を取得
		public BattleDamageInfo GetDamageInfo(int targetIndex)
		{
			if( !IsValidTargetIndex(targetIndex) )
			{
				Debug.LogWarning("Invalid index is specified in GetSquad() :" + targetIndex);
				return null;
			}
			
			BattleDamageInfo info = TargetDamageInfos[targetIndex];
			// The source is written onto the stored info on every call, so each returned entry
			// refers to the current composer. The composer is the Instigator's general, so its
			// squad is the Instigator.
			info.From = Composer;
			info.FromSquad = Instigator;
			return info;
		}
		
		// 指定された攻撃対象部隊を返す
		public BattleSquad GetSquad(int targetIndex)
		{
			if( !IsValidTargetIndex(targetIndex) )
			{
				Debug.LogWarning("Invalid index is specified in GetSquad() :" + targetIndex);
				return null;
			}
			return TargetDamageInfos[targetIndex].TargetSquad;
		}
		
		public void SetExecType( BattleSkillCutscene.ExecutionType execType )
		{
			if ( cutsceneTemplate != null )
			{
				// This writes onto the template that Play hands to the player. With no template
				// set, it does nothing.
				cutsceneTemplate.ExecType = execType;
			}
		}
		
		// スキルを発動させる
		public void Play()
		{
			if ( squadActionInfo == null )
			{
				Debug.LogWarning( "squadActionInfo is null." );
				return;
			}
			
			if ( TargetDamageInfos.Count == 0 )
			{
				Debug.LogWarning( "The number of the target squad is zero." );
				return;
			}
			
			if ( cutsceneTemplate == null )
			{
				Debug.LogWarning( "No cutscene template specified." );
				return;
			}
			
			if ( gameObject.activeSelf )
			{
				// Each call adds another player component and replaces the stored reference.
				cutscenePlayer = gameObject.AddComponent<BattleSkillCutscenePlayer>();
				cutscenePlayer.SkillInfo = this;
				cutscenePlayer.cutsceneTemplate = cutsceneTemplate;
				cutscenePlayer.Play();
			}
			else
			{
				// Start calls Play again when the object first becomes active.
				bPlayOnStart = true;
			}
		}
		
		void Start()
		{
			if ( bPlayOnStart )
			{
				// The flag is cleared before the call so that the second Play does not set it
				// again.
				bPlayOnStart = false;
				Play();
			}
		}
		
		public void Dispose()
		{
			// This expects a template to be set, because it destroys the template's object along
			// with this one.
			GameObject.Destroy( cutsceneTemplate.gameObject );
			GameObject.Destroy( gameObject );
		}
		
		public bool IsCalledGoNext
		{
			get
			{
				if ( cutscenePlayer != null )
				{
					return cutscenePlayer.IsCalledGoNext;
				}
				
				// This reads false until Play has created a player.
				return false;
			}
		}
	}
}
