/*
 * Keeps a fixed pair of sound banks loaded while a single Rmc3DSound object exists, and unloads
 * them when that object is destroyed. Create returns the existing instance or makes a new
 * GameObject. Its Initialize starts the bank loads and, when a callback is given, checks every
 * frame until all banks report loaded and then calls it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Landetix.GameComponent.RankMatch {

	public class Rmc3DSound : GameBehaviour {

		#region constant

		static readonly string[] LoadBankNames = new string[]{
			"EventUISE",
			"Rankmatch3DSE"
		};

		private static Rmc3DSound instance;
		public static Rmc3DSound Instance {
			get {
				if( instance == null )
					Debug.LogError( "Rmc3DSound instance is null" );
				return instance;
			}
		}

		public static bool DoseExist {
			get { return instance != null; }
		}

		#endregion

		public static Rmc3DSound Create( System.Action finishCallback = null ) {
			// When an instance already exists, it is returned and the finishCallback passed in is
			// not used.
			if( DoseExist )
				return Instance;

			var go = new GameObject( "Rmc3DSound" , typeof(Rmc3DSound) );
			var script = go.GetComponent<Rmc3DSound>();

			script.Initialize( finishCallback );

			return script;
		}


		#region private member
		List<string> loadedBanks = new List<string>();

		#endregion

		#region initialize
		void Initialize( System.Action finishCallback = null ) {

			var bankNames = new List<string>();
			foreach( var bankName in LoadBankNames ){
				bankNames.Add( bankName );
			}
			LoadDeALAudioBank( bankNames );

			StartCoroutine( CheckBankLoaded( finishCallback ) );

			instance = this;
		}

		IEnumerator CheckBankLoaded( System.Action finishCallback ) {
			// Without a callback nobody waits for the result, so no polling is done.
			if( finishCallback == null ) yield break;

			while( true ){
				if( IsLoadedDeALAudioBank() )
					break;
				yield return null;
			}

			finishCallback();
		}


		void OnDestroy() {
			if( instance == this )
				instance = null;

			UnloadDeALAudioBank();
		}

		#endregion

		#region utility

		void LoadDeALAudioBank( List<string> bankNames ) {
			// Unloads the previously recorded banks first, so repeated loads do not leave an old
			// set behind. Empty names are skipped here, in the loaded check and in the unload.
			UnloadDeALAudioBank();

			foreach( var bankName in bankNames ){
				if( string.IsNullOrEmpty( bankName ) )
					continue;
				TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.LoadBank( bankName );
			}

			loadedBanks = bankNames;
		}

		bool IsLoadedDeALAudioBank() {
			// Starts as true, so with no recorded banks the check passes on the first frame.
			bool allLoaded = true;
			foreach( var bankName in loadedBanks ){
				if( string.IsNullOrEmpty( bankName ) )
					continue;
				if( ! TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.IsBankLoaded( bankName ) ){
					allLoaded = false;
					break;
				}
			}
			return allLoaded;
		}

		void UnloadDeALAudioBank() {
			foreach( var bankName in loadedBanks ){
				if( string.IsNullOrEmpty( bankName ) )
					continue;

				// The audio singleton may already be gone during teardown, so each unload first
				// checks that it exists.
				if( TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.IsInstanceExist )
					TeldaRel.Singleton<Landetix.GameComponent.Common.Sound.DeALAudio>.Instance.UnloadBank( bankName );
			}
			loadedBanks.Clear();
		}


		#endregion

	}
}
