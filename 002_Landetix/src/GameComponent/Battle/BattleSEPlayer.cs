/*
 * Plays battle sound effects through a BattleAudioBankManager, either at once or after a delay,
 * and stops the same bank/event pair from restarting within SameSEPlayInterval seconds. The public
 * Play* methods turn a squad, state or skill into bank and event names via BattleSEData. They pass
 * these to PlaySEOrAddDelaySE, which either queues into delaySEList or calls Play, and Play
 * records each sound it starts in playedSEList. UpdatePlayer must be called each frame: it counts
 * down both lists by Time.deltaTime, drops expired play records and fires delayed sounds that are
 * due. While ForceNoSE is set, nothing plays and both countdowns stop.
 */
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.Battle
{
	public class BattleSEPlayer
	{
		private bool forceNoSE = false;
		/// <summary>
		/// A queued sound; delayTime counts down in seconds on each update until the sound fires.
		/// </summary>
		private class DelaySE
		{
			public string bankName;
			public string eventName;
			public float delayTime;
		}
		/// <summary>
		/// A record of a recent play; playTime starts at SameSEPlayInterval, and until it reaches
		/// zero the record blocks replays of the same pair.
		/// </summary>
		private class PlayedSE
		{
			public string bankName;
			public string eventName;
			public float playTime;
		}
		private BattleAudioBankManager bankManager;
		private List<DelaySE> delaySEList = new List<DelaySE>();
		private List<PlayedSE> playedSEList = new List<PlayedSE>();
		
		// 同じSEを最低何秒間第パにするか　同じSEの上書きで聞こえなくなるのを防ぐ
		private readonly float SameSEPlayInterval = 0.1f;
		
		public BattleSEPlayer(BattleAudioBankManager bankManager)
		{
			this.bankManager = bankManager;
		}

		/// <summary>True while a delayed SE is still waiting to play.</summary>
		public bool IsWaitingDelaySE
		{
			get { return !ForceNoSE && delaySEList.Count > 0; }
		}

		//強制SEなし設定
		public bool ForceNoSE
		{
			get
			{
				return this.forceNoSE;
			}
			set
			{
				this.forceNoSE = value;
			}
		}

		// なるべく呼び出し順から変更しないこと
		public void UpdatePlayer()
		{
			if( !ForceNoSE )
			{
				// Play records expire before delayed sounds fire. A delayed sound whose duplicate
				// record runs out this frame can therefore still play; swapping the two calls
				// would drop it.
				UpdatePlayedSE();
				UpdateDelaySE();
			}
		}

		public void Play( string bankName, string eventName )
		{
			if( ForceNoSE )
			{
				return;
			}

			if( string.IsNullOrEmpty(eventName) )
			{
				return;
			}

			if( IsPlaySameTime( bankName, eventName ) )
			{
				// 同タイミングで持続秒数が少しのSE鳴らすと音消えるので
				return;
			}

			// If the bank is not loaded, the sound is dropped rather than queued: a load is
			// requested and nothing records the event, so a later call can play it once the bank
			// is in.
			BattleAudioBank playBank = bankManager.GetBank( bankName );
			if( playBank != null )
			{
				playBank.Play( eventName, 0.0f );
				PlayedSE playedSE = new PlayedSE();
				playedSE.bankName = bankName;
				playedSE.eventName = eventName;
				// E.g. two calls for the same pair 0.05 s apart: the second finds this record with
				// 0.05 s left and returns without playing.
				playedSE.playTime = SameSEPlayInterval;
				playedSEList.Add(playedSE);
			}
			else
			{
				// SE再生動作時には基本BankがLoadし終わってるはずだが…
				bankManager.LoadNewBank(bankName, null);
			}
		}

		private bool IsPlaySameTime( string bankName, string eventName )
		{
			// Matches on both bank and event name, so the same event name in another bank is not
			// blocked.
			PlayedSE finded = playedSEList.Find( x => x.bankName == bankName && x.eventName == eventName );
			return (finded != null );
		}

		private void UpdatePlayedSE()
		{
			List<PlayedSE> removeList = new List<PlayedSE>();
			foreach( PlayedSE playedSE in playedSEList )
			{
				playedSE.playTime -= UnityEngine.Time.deltaTime;
				if( playedSE.playTime <= 0.0f )
				{
					removeList.Add(playedSE);
				}
			}

			foreach( PlayedSE playedSE in removeList )
			{
				playedSEList.Remove(playedSE);
			}
		}

		private void UpdateDelaySE()
		{
			// 再生条件を満たしたものは再生しちゃって
			List<DelaySE> removeList = new List<DelaySE>();
			// Each entry loses the frame's scaled delta time; e.g. a 0.3 s delay at 0.1 s per
			// frame fires on the third update.
			foreach( DelaySE delaySE in delaySEList )
			{
				delaySE.delayTime -= UnityEngine.Time.deltaTime;
				if( delaySE.delayTime <= 0.0f )
				{
					removeList.Add(delaySE);
				}
			}

			foreach( DelaySE delaySE in removeList )
			{
				// Firing goes through Play, so the duplicate guard and missing-bank handling
				// apply; a delayed sound blocked there is still removed and never retried.
				Play( delaySE.bankName, delaySE.eventName );
				delaySEList.Remove(delaySE);
			}
		}

		// 通常攻撃SE
		public void PlayNormalDamageHit( BattlePawn victim, BattleDamageInfo damageInfo )
		{
			// The hit sound follows the pawn type carried in the damage info.
			string eventName = BattleSEData.GetHitSEName( damageInfo.PawnType );
			Play( "BattleActionHitSE", eventName );
		}

		public void PlayFinishDamageHit( BattlePawn victim, BattleDamageInfo damageInfo )
		{
			string eventName = BattleSEData.GetFinishHitSEName( damageInfo.PawnType );
			Play( "BattleActionHitSE", eventName );
		}

		// 指定されたSEと、今すぐ演奏or後で演奏するかの処理をまとめたもの
		private void PlaySEOrAddDelaySE( string seName, string bankName, float delay )
		{
			if( ForceNoSE )
			{
				return ;
			}

			// Empty event or bank names are skipped without notice. These come from attributes
			// with blank table entries or from an unknown skill SE type.
			if( !string.IsNullOrEmpty( seName ) && !string.IsNullOrEmpty( bankName ) )
			{
				// A delay of zero or less plays the sound at once.
				if( delay > 0.0f )
				{
					AddDelaySE( bankName, seName, delay );
				}
				else
				{
					Play( bankName, seName );
				}
			}
		}

		// delay待って鳴らす予約をするやつ
		private void AddDelaySE( string bankName, string seName, float delay )
		{
			DelaySE added = new DelaySE();
			added.bankName = bankName; 
			added.eventName = seName; 
			added.delayTime = delay;
			delaySEList.Add(added);
		}

		public void PlaySquadAppear( BattleSquad squad, float delay = 0.0f )
		{
			PawnAttribute attr = squad.GetPawnAttribute();
			string eventName = BattleSEData.GetSquadAppearSEName( attr, squad.PawnCount );
			string bankName = BattleSEData.GetSquadSEBankName( attr );
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlaySquadAttackMove( BattleSquad squad, float delay = 0.0f )
		{
			PawnAttribute attr = squad.GetPawnAttribute();
			string eventName = BattleSEData.GetSquadAttackMoveSEName( attr, squad.PawnCount );
			string bankName = BattleSEData.GetSquadSEBankName( attr );
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlaySquadAttack( BattleSquad squad, float delay = 0.0f )
		{
			PawnAttribute attr = squad.GetPawnAttribute();
			string eventName = BattleSEData.GetSquadAttackSEName( attr, squad.PawnCount );
			string bankName = BattleSEData.GetSquadSEBankName( attr );
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlaySquadDisapper( BattleSquad squad, float delay = 0.0f )
		{
			PawnAttribute attr = squad.GetPawnAttribute();
			string eventName = BattleSEData.GetSquadDisappearSEName( attr, squad.PawnCount );
			// Disappear and down events live in the human/horse bank, not in the squad bank used
			// by the appear and attack sounds.
			string bankName = BattleSEData.GetSquadSEHumanHorseBankName( attr );
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlaySquadDown( BattleSquad squad, float delay = 0.0f )
		{
			PawnAttribute attr = squad.GetPawnAttribute();
			// Sized by the pawns about to die rather than by the whole squad.
			string eventName = BattleSEData.GetSquadDownSEName( attr, squad.WillBeDeadPawnCount );
			string bankName = BattleSEData.GetSquadSEHumanHorseBankName( attr );
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlayAbnormalStateResist( float delay = 0.0f )
		{
			string eventName = "SkillResist";
			string bankName = "BattleSkillStatusSE";
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlayAbnormalStateAdd( AbnormalStateID stateID, float delay = 0.0f )
		{
			string eventName = BattleSEData.GetAbnormalStateAdd( stateID );
			string bankName = "BattleSkillStatusSE";
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlayBufAdd( BufID bufID, float delay = 0.0f )
		{
			string eventName = BattleSEData.GetBufAdd( bufID );
			string bankName = "BattleSkillStatusSE";
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}
		
		public void PlaySkillAttackSE( BattleSquad attackSquad, SkillSEParam seParam, float delay = 0.0f )
		{
			// Nothing plays when there is no squad or no param, or when the param opts out through
			// isUseThisSE.
			if(attackSquad == null || seParam == null || !seParam.isUseThisSE )
			{
				return ;
			}

			string eventName = string.Empty;
			string bankName = string.Empty;
			switch(seParam.seType )
			{
				case SkillSEParam.Type.UseAttribute:
				{
					// Attribute mode uses the attacker's per-attribute skill sound from the common
					// skill bank; name mode takes the bank and event straight from the param.
					eventName = BattleSEData.GetSkillAttack( attackSquad.GetPawnAttribute() );
					bankName = "BattleSkillCommonSE";
					break ;
				}
				case SkillSEParam.Type.UseSEName:
				{
					eventName = seParam.seName;
					bankName = seParam.bankName;
					break ;
				}
				default:
					// After the error is logged both names stay empty, so PlaySEOrAddDelaySE skips
					// the call.
					global::Debug.LogError( "unknown enum type : " + seParam.seType ) ;
					break ;
			}
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlaySkillHitSE( BattleSquad attackSquad, SkillSEParam seParam, float delay = 0.0f )
		{
			if(attackSquad == null || seParam == null || !seParam.isUseThisSE )
			{
				return ;
			}

			string eventName = string.Empty;
			string bankName = string.Empty;
			switch(seParam.seType )
			{
				case SkillSEParam.Type.UseAttribute:
				{
					eventName = BattleSEData.GetSkillHit( attackSquad.GetPawnAttribute() );
					bankName = "BattleSkillCommonSE";
					break ;
				}
				case SkillSEParam.Type.UseSEName:
				{
					eventName = seParam.seName;
					bankName = seParam.bankName;
					break ;
				}
				default:
					global::Debug.LogError( "unknown enum type : " + seParam.seType ) ;
					break ;
			}
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlayHelperAppearanceCutin( float delay = 0.0f )
		{
			string eventName = "FriendJoinCutin";
			string bankName = "BattleUISE";
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}

		public void PlayHelperCardSet( float delay = 0.0f )
		{
			string eventName = "SetFriendCard";
			string bankName = "BattleUISE";
			PlaySEOrAddDelaySE( eventName, bankName, delay );
		}
	}
}
