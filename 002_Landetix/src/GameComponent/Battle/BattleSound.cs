/*
 * Central entry point for battle audio in the scene. On first access it creates the SE, BGM and
 * voice players, with SE and BGM sharing the BattleAudioBankManager component on the same object,
 * and it drives the players' per-frame updates. PreLoadBanks gathers the BGM bank and every SE
 * bank that BattleSEData says the battle needs, and starts the extra DeALAudio bank loads. A
 * coroutine then calls the finish callback once the manager, all voice players and those DeALAudio
 * banks report ready. ForceNoSound passes its value to all three players and makes loading and
 * updates return early. Per-attribute and per-skill load and unload helpers swap banks during a
 * battle, and UnloadBanks releases everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Battle
{
	[RequireComponent(typeof(BattleAudioBankManager))]
	public class BattleSound : BattleSceneSingletonBase<BattleSound> {

		private BattleAudioBankManager bankManagerCache;
		private BattleSEPlayer seBankCache;
		private BattleBGMPlayer bgmCache;
		private BattleVoicePlayer voiceCache;
		private bool forceNoSound = false;
		private List<string> dealAudioLoadedBank = new List<string>();
		
		/// <summary>
		/// Looked up once on first use; RequireComponent makes sure the component exists on this
		/// object.
		/// </summary>
		private BattleAudioBankManager BankManager
		{
			get
			{
				if( bankManagerCache == null )
				{
					bankManagerCache = GetComponent<BattleAudioBankManager>();
				}
				return bankManagerCache;
			}
		}

		public BattleSEPlayer SE
		{
			get
			{
				if( seBankCache == null )
				{
					seBankCache = new BattleSEPlayer( BankManager );
				}
				return seBankCache;
			}
		}

		public BattleBGMPlayer BGM
		{
			get
			{
				if( bgmCache == null )
				{
					bgmCache = new BattleBGMPlayer( BankManager );
				}
				return bgmCache;
			}
		}

		public BattleVoicePlayer Voice
		{
			get
			{
				if( voiceCache == null )
				{
					voiceCache = new BattleVoicePlayer();
				}
				return voiceCache;
			}
		}

		public bool ForceNoSound
		{
			get
			{
				return forceNoSound;
			}
			set
			{
				// Setting the same value again does nothing; a change is pushed to voice, SE and
				// BGM before the flag itself is stored.
				if(forceNoSound != value)
				{
					Voice.ForceNoVoice = value;
					SE.ForceNoSE = value;
					BGM.ForceNoBGM = value;
					forceNoSound = value;
				}
			}
		}

		public void PreLoadBanks( BattleInitParam initParam, System.Action finishCallback )
		{
			// With sound forced off, no bank is loaded and the callback runs synchronously.
			if( ForceNoSound )
			{
				if( finishCallback != null )
				{
					finishCallback();
				}
				return ;
			}

			List<string> names = new List<string>();
			names.Add( BattleBGMBankData.GetBankName(initParam));
			names.AddRange( BattleSEData.GetSEBankNamesToLoad( initParam ) );
			List<string> notNullNames = new List<string>(names);
			
			notNullNames.RemoveAll( x => string.IsNullOrEmpty( x ) );
			// The DeALAudio loads start here, outside the coroutine, which later only polls them.
			LoadDeALAudioBank();
			
			StartCoroutine( PreLoadBanksInternal( names, initParam, finishCallback ) );
		}

		public void PreloadSEBankByAttr( PawnAttribute attr )
		{
			List<string> bankNames = BattleSEData.GetSEBankNameByAttr( attr );
			foreach( string bankName in bankNames )
			{
				BankManager.LoadNewBank( bankName, null );
			}
		}

		public void UnloadSEBankByAttr( PawnAttribute attr )
		{
			List<string> bankNames = BattleSEData.GetSEBankNameByAttr( attr );
			foreach( string bankName in bankNames )
			{
				BankManager.UnloadBank( bankName );
			}
		}

		public void PreloadSEBankBySkillPrefab( string skillDirectionPrefabPath )
		{
			List<string> bankNames = BattleSEData.GetSEBankNamesBySkill( skillDirectionPrefabPath );
			foreach( string bankName in bankNames )
			{
				BankManager.LoadNewBank( bankName, null );
			}
		}

		public void UnloadSEBankBySkillPrefab( string skillDirectionPrefabPath )
		{
			List<string> bankNames = BattleSEData.GetSEBankNamesBySkill( skillDirectionPrefabPath );
			foreach( string bankName in bankNames )
			{
				BankManager.UnloadBank( bankName );
			}
		}

		private IEnumerator PreLoadBanksInternal( List<string> bankNames, BattleInitParam initParam, System.Action finishCallback )
		{
			Voice.PreloadVoiceBanks( initParam );
			bool isBankLoaded = false;
			BankManager.LoadBank( bankNames, () =>
			{
				isBankLoaded = true;
			});

			// Waits one frame at a time until the manager's load callback has run and every voice
			// player is ready, then waits separately for the DeALAudio banks.
			while( !isBankLoaded || !Voice.IsVoicePlayerAvailableAll() )
			{
				yield return null;
			}
			
			while( !IsLoadedDeALAudioBank() )
			{
				yield return null;
			}
			
			if( finishCallback != null )
			{
				finishCallback();
			}
			yield break;
		}

		public void LoadActiveSkillBank( BattleSkill battleSkill, System.Action finishCallback )
		{
			if( ForceNoSound )
			{
				if( finishCallback != null )
				{
					finishCallback();
				}
				return ;
			}

			// The banks come from the skill's cutscene template; the callback goes to the manager
			// unchanged.
			List<string> bankNames = battleSkill.cutsceneTemplate.SEBankNames;
			BankManager.LoadBank( bankNames, finishCallback );
		}

		public void UnloadBanks()
		{
			UnloadDeALAudioBank();
			BankManager.Unload();
			Voice.UnloadVoiceBankALL();
		}

		void Update()
		{
			// While sound is forced off no player is updated, so the SE delay and replay timers
			// stay frozen.
			if( ForceNoSound )
			{
				return ;
			}

			// Reading SE, Voice and BGM here creates any player that does not exist yet, so these
			// checks always pass.
			if( SE != null )
			{
				SE.UpdatePlayer();
			}

			if( Voice != null )
			{
				Voice.UpdatePlayer();
			}

			if( BGM != null )
			{
				BGM.UpdatePlayer();
			}
		}
		
		private void LoadDeALAudioBank()
		{
			// The extra bank is added to the tracked list before loading, so IsLoadedDeALAudioBank
			// and UnloadDeALAudioBank cover it.
			string stormLightningSE = CheckAddStormLightningSE();
			if(!string.IsNullOrEmpty(stormLightningSE))
			{
				dealAudioLoadedBank.Add( stormLightningSE );
			}
			
			foreach( string bankName in dealAudioLoadedBank )
			{
				TeldaRel.Singleton<DeALAudio>.Instance.LoadBank( bankName );
			}
		}
		
		private bool IsLoadedDeALAudioBank()
		{
			bool isLoaded = true;
			// True when every tracked bank is loaded, and also when no bank is tracked.
			foreach( string bankName in dealAudioLoadedBank )
			{
				if( !TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded( bankName ) )
				{
					isLoaded = false;
					break;
				}
			}
			return isLoaded;
		}
		
		private void UnloadDeALAudioBank()
		{
			foreach( string bankName in dealAudioLoadedBank )
			{
				TeldaRel.Singleton<DeALAudio>.Instance.UnloadBank( bankName );
			}
		}
		

		// 初回チュートリアルの時はゲームインフォが無い
		private string CheckAddStormLightningSE()
		{
			if(BattleGameInfo.Instance == null)
			{
				return string.Empty;
			}

			if(BattleGameInfo.Instance.battle == null)
			{
				return string.Empty;
			}

			if(BattleGameInfo.Instance.battle.currentBattleType != BattleType.RankMatch)
			{
				return string.Empty;
			}

			// Only a rank match in Croudy weather loads the extra bank; any other battle returns
			// string.Empty and adds nothing.
			if(BattleGameInfo.Instance.initParam.WeatherType != WeatherType.Croudy)
			{
				return string.Empty;
			}
			return "Rankmatch3DSE";
		}
	}
}
