/*
 * Plays timed narration for one scenario ending. Initialize loads the master entries for the ID
 * and reads special entries "_TotalTime" and "_ScrollSpeed", treating all others as pending
 * narration. It then loads each distinct sound bank. Play is given a progress fraction, scales it
 * by totalTime, and fires the first pending entry whose start and end window covers that time, at
 * most once per entry. Stop halts every event started so far.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model;
using Landetix.Dao.MasterData;
using Sakasho.JSON;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.ScenarioEnding
{
	using MiniJSON = Sakasho.JSON.MiniJSON;
	public class NarrationController : GameBehaviour
	{
		uint							ScenarioEndingID;

		HashSet<string>					bankNames;

		/// <summary>
		/// Entries not yet triggered. Play moves an entry from here to doneEntries.
		/// </summary>
		HashSet<ScenarioEndingNarrationMasterEntry>		startEntries					= new HashSet<ScenarioEndingNarrationMasterEntry>();
		HashSet<ScenarioEndingNarrationMasterEntry>		doneEntries						= new HashSet<ScenarioEndingNarrationMasterEntry>();
		List<AudioEvent>								aeList							= new List<AudioEvent>();

		/// <summary>
		/// Scales Play's progress fraction into the entries' time range, and a "_TotalTime" entry
		/// overrides it.
		/// </summary>
		float							totalTime						= 73;

		/// <summary>
		/// Set by Stop, and it makes the next triggered entry be consumed silently.
		/// </summary>
		bool							isStoped						= false;

		public void Initialize( uint ScenarioEndingID )
		{
			this.ScenarioEndingID = ScenarioEndingID;
			LoadData();
			isStoped = false; 
		}

		void LoadData()
		{
			List<ScenarioEndingNarrationMasterEntry> entries  = GetNarrationEntries();

			startEntries = new HashSet<ScenarioEndingNarrationMasterEntry>();
			doneEntries = new HashSet<ScenarioEndingNarrationMasterEntry>();

			if( entries != null )
			{
				foreach( ScenarioEndingNarrationMasterEntry entry in  entries )
				{
					// For special entries only StartTime is read. "_ScrollSpeed" writes it to the
					// deltaY of the first ScrollPanelController found in the scene.
					if( entry.EventName == "_TotalTime" )
					{
						totalTime = entry.StartTime;
					}
					else if( entry.EventName == "_ScrollSpeed" )
					{
						FindObjectOfType<ScrollPanelController>().deltaY = entry.StartTime;
					}
					else
					{
						startEntries.Add( entry );
					}
				}
			}
			LoadBank();
		}

		public void Play( float t )
		{
			// With totalTime 73, t = 0.5 gives time 36.5, which matches an entry whose window is
			// 30 to 40.
			float time = t * totalTime;
			ScenarioEndingNarrationMasterEntry entry = FindEntry( time );
			if( entry != null && !doneEntries.Contains( entry ) )
			{
				doneEntries.Add( entry );
				startEntries.Remove( entry );

				// After a Stop, the next matching entry is marked done without sound, and the flag
				// is then cleared so later entries play again.
				if( !isStoped )
				{
					PlaySound(entry.BankName, entry.EventName);
				}

				isStoped = false;
			}
		}

		public void Stop()
		{
			// The list is swapped for a fresh one before the old events are stopped and cleared.
			var previousEvents = aeList;
			aeList = new List<AudioEvent>();
			foreach( var ae in previousEvents )
			{
				if( ae != null)
				{
					ae.Pause();
					ae.Stop();
				}
			}
			previousEvents.Clear();
			isStoped = true;
		}

		void PlaySound( string bankName, string eventName )
		{
			AudioEvent ae = TeldaRel.Singleton<DeALAudio>.Instance.Play( bankName, eventName, null );
			if( ae != null )
			{
				aeList.Add( ae );
			}
		}

		ScenarioEndingNarrationMasterEntry FindEntry( float time )
		{
			// Overlapping windows resolve to whichever entry the HashSet yields first.
			foreach( ScenarioEndingNarrationMasterEntry entry in startEntries )
			{
				if( entry.StartTime <= time && time <= entry.EndTime )
				{
					return entry;
				}
			}
			return null;
		}


		List<ScenarioEndingNarrationMasterEntry> GetNarrationEntries()
		{
			ScenarioEndingNarrationMaster masterData = DaoFacade.GetDao<ScenarioEndingNarrationMaster>();
			return masterData.FindFromScenarioEndingID( ScenarioEndingID );
		}

		/// <summary>
		/// Reads a JSON TextAsset, disposes it from the cache after copying its text, and returns
		/// the MiniJSON result. It returns null when the asset is missing or empty.
		/// </summary>
		object ReadJson( string fileName )
		{
			object frameList = null;
			TextAsset json = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<TextAsset>( fileName );

			if( json != null )
			{
				string jsonString = json.text;
				TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.DisposeResource( fileName );
				if( jsonString != string.Empty )
				{
					frameList = MiniJSON.jsonDecode( jsonString );
				}
			}
			return frameList;
		}

		public void LoadBank()
		{
			bankNames = new HashSet<string>();

			// Banks are collected into a set, so each bank loads once even when several entries
			// share it.
			foreach( var entry in startEntries )
			{
				bankNames.Add( entry.BankName );
			}

			foreach( var bankName in bankNames )
			{
				TeldaRel.Singleton<DeALAudio>.Instance.LoadBank( bankName );
			}
		}
		public void UnLoadBank()
		{
			if( bankNames != null )
			{
				foreach( var bankName in bankNames )
				{
					TeldaRel.Singleton<DeALAudio>.Instance.UnloadBank( bankName );
				}
			}
		}

		public IEnumerator WaitLoadBank()
		{
			// bankNames is created in LoadBank, so Initialize must run first. Each bank is awaited
			// in turn, one frame at a time, until it reports loaded.
			foreach( var bankName in bankNames )
			{
				while( !TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded( bankName ) )
				{
					yield return 0;
				}
			}
		}
	}
}
