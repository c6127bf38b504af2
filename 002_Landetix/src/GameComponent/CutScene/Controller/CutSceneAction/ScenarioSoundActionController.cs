/*
 * Runs audio commands from the cut-scene data through the DeALAudio singleton: it loads sound
 * banks and plays or stops narration, sound effects and background music. SetupAction picks a bank
 * and event name; the built-in defaults are replaced by PartSetting and then by Setting. Play
 * carries out the command named by the action, tracks each started event in one of three lists by
 * kind, and records each loaded bank in bankList. Destroying the object stops all tracked events
 * and unloads the banks loaded here.
 */
using System.Collections.Generic;
using System.Collections;
using TeldaRel;
using Landetix.Model.CutScene;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class ScenarioSoundActionController : GameBehaviour, ICutSceneActionController
	{
		private ICutSceneAction	cutSceneAction;
		private string bankName;
		private string eventName;
		/// <summary>
		/// Banks loaded by this controller, one entry per load, so OnDestroy unloads each one.
		/// </summary>
		private List<string> bankList;
		/// <summary>
		/// Started events by kind (narration, sound effects, music); each kind is stopped through
		/// its own list.
		/// </summary>
		private List<TeldaRel.DeAL.AudioEvent> naList;
		private List<TeldaRel.DeAL.AudioEvent> seList;
		private List<TeldaRel.DeAL.AudioEvent> bgmList;

		// 再生状態　未実装のときはfalse
		public bool IsPlaying { get; private set; }
		
		/// 初期化
		public void Initialize()
		{
			bankList = new List<string>();
			naList		= new List<TeldaRel.DeAL.AudioEvent>();
			seList		= new List<TeldaRel.DeAL.AudioEvent>();
			bgmList		= new List<TeldaRel.DeAL.AudioEvent>();
		}
		
		/// 設定初期化
		public void SetupAction( ICutSceneAction cutSceneAction )
		{
			this.cutSceneAction	= cutSceneAction;

			this.IsPlaying = false;

			// 初期化
			string bankName = "NA_PRO_001";
			string eventName = "NA_PRO_001_1";

			// アクション主体クラスのプロパティ取得
			Dictionary<string,object>	cp			= cutSceneAction.PartSetting;
			if( null != cp )
			{
				object buf;
				// A key that is missing or holds null leaves the current name unchanged.
				if( null != ( buf = (cp.ContainsKey( "Bank" ) ? cp[ "Bank" ] : null) ) )
				{
					bankName	= buf.ToString();
				}
				if( null != ( buf = (cp.ContainsKey( "Event" ) ? cp[ "Event" ] : null) ) )
				{
					eventName	= buf.ToString();
				}
			}

			// ハードコーディングのような、直接設定された内容をシーンデータから取得する（可変長の同梱データなど）
			Dictionary<string,object>	ca			= cutSceneAction.Setting;
			// Setting is read after PartSetting, so its values win.
			if( null != ca )
			{
				object buf;
				if( null != ( buf = (ca.ContainsKey( "Bank" ) ? ca[ "Bank" ] : null) ) )
				{
					bankName	= buf.ToString();
				}
				if( null != ( buf = (ca.ContainsKey( "Event" ) ? ca[ "Event" ] : null) ) )
				{
					eventName	= buf.ToString();
				}
			}

			// 設定
			this.bankName	= bankName;
			this.eventName	= eventName;
		}
		
		/// 再生
		public IEnumerator Play()
		{
			this.IsPlaying = true;

			// アクションタイプによって分岐
			string action = this.cutSceneAction.Action;

			if( action == "Load"){

				string bankName = this.bankName;

				UnityEngine.Debug.Log("Load Bank..."+bankName);
				Singleton<DeALAudio>.Instance.LoadBank( bankName );
				// Play does not finish until the bank reports loaded, so later actions can rely on
				// it; there is no time limit.
				while( !Singleton<DeALAudio>.Instance.IsBankLoaded( bankName ) )
				{
					yield return null;
				}
				
				this.bankList.Add( bankName );

			}else if( action == "LoadSync"){

				string bankName = this.bankName;

				UnityEngine.Debug.Log("Load Bank..."+bankName);
				Singleton<DeALAudio>.Instance.LoadBank( bankName );
				while( !Singleton<DeALAudio>.Instance.IsBankLoaded( bankName ) )
				{
					yield return null;
				}
				
				this.bankList.Add( bankName );

			}else if( action == "PlayNA"){

				// Earlier narration is stopped first, so only the newest narration is tracked.
				this.StopNA();

				string bankName = this.bankName;
				string eventName = this.eventName;

				UnityEngine.Debug.Log("PlayNA..."+bankName+":"+eventName);
				TeldaRel.DeAL.AudioEvent ae = Singleton<DeALAudio>.Instance.Play( 
					bankName, 
					eventName
				);
				this.naList.Add(ae);

			}else if( action == "PlaySE"){

				string bankName = this.bankName;
				string eventName = this.eventName;

				UnityEngine.Debug.Log("PlaySE..."+bankName+":"+eventName);
				TeldaRel.DeAL.AudioEvent ae = Singleton<DeALAudio>.Instance.Play( 
					bankName, 
					eventName 
				);
				// Only non-null events are stored, so the StopSE branch can read their names
				// without a null check.
				if(ae != null)
					this.seList.Add(ae);

			}else if( action == "PlayBGM"){

				// Music started here replaces any music this controller started before.
				this.StopBGM();

				string bankName = this.bankName;
				string eventName = this.eventName;

				UnityEngine.Debug.Log("PlayBGM..."+bankName+":"+eventName);
				TeldaRel.DeAL.AudioEvent ae = Singleton<DeALAudio>.Instance.Play( 
					bankName, 
					eventName 
				);
				this.bgmList.Add(ae);

			}else if( action == "StopNA"){

				this.StopNA();

			}else if( action == "StopSE"){

				string bankName = this.bankName;
				string eventName = this.eventName;

				UnityEngine.Debug.Log("StopSE..."+bankName+":"+eventName);
				List<TeldaRel.DeAL.AudioEvent> seListNew = new List<TeldaRel.DeAL.AudioEvent>();
				// Stops each tracked effect that matches both bank and event, and keeps the others
				// only while they are still available, so finished ones are also dropped.
				foreach(TeldaRel.DeAL.AudioEvent ae in this.seList){
					if(ae.BankName == bankName && ae.EventName == eventName){
						ae.Stop();
					}else if(ae.IsAvailable){
						seListNew.Add(ae);
					}
				}
				this.seList = seListNew;

			}else if( action == "StopBGM"){

				this.StopBGM();

			}

			this.IsPlaying = false;
		}

		private void OnDestroy(){

			// Events are stopped before their banks are unloaded.
			this.Stop();
			
			foreach( string bankName in this.bankList )
			{
				Singleton<DeALAudio>.Instance.UnloadBank( bankName );
			}
			this.bankList.Clear();

		}

		private void StopNA(){

			UnityEngine.Debug.Log("StopNA...");
			foreach(TeldaRel.DeAL.AudioEvent ae in this.naList){
				if(ae != null){
					ae.Stop();
				}
			}
			this.naList.Clear();

		}

		private void StopSE(){

			UnityEngine.Debug.Log("StopSE...");
			foreach(TeldaRel.DeAL.AudioEvent ae in this.seList){
				if(ae != null){
					ae.Stop();
				}
			}
			this.seList.Clear();

		}

		private void StopBGM(){

			UnityEngine.Debug.Log("StopBGM...");
			foreach(TeldaRel.DeAL.AudioEvent ae in this.bgmList){
				if(ae != null){
					ae.Stop();
				}
			}
			this.bgmList.Clear();

		}

		/// <summary>
		/// Silences all three kinds at once; OnDestroy also uses it.
		/// </summary>
		public void Stop(){

			this.StopNA();
			this.StopSE();
			this.StopBGM();

		}
		
		/// スキップ
		public IEnumerator Skip()
		{			
			yield break;
		}
	}
}
