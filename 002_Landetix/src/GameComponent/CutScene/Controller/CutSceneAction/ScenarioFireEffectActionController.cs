/*
 * Places a fire effect on the scenario field and starts or stops it together with its flame sound.
 * Initialize moves the object under the background's "Field" child, so the X/Y from the settings
 * are local to that field. Play handles "Show", which moves the effect to that point and starts
 * both the ScenarioFireEffectController and a sound, and "Hide", which stops them; both finish
 * within the same frame. Every sound event started here is kept in seList, so Hide or destruction
 * can stop it.
 */
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.CutScene;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	// カットシーンのアクションコントローラー実装(炎エフェクト)
	public class ScenarioFireEffectActionController : GameBehaviour, ICutSceneActionController
	{
		private ICutSceneAction cutSceneAction;
		/// <summary>
		/// Target local X/Y from the settings; when applied, the current z of the position is kept.
		/// </summary>
		private Vector2 targetVector;
		private List<TeldaRel.DeAL.AudioEvent> seList;

		// 再生状態　未実装のときはfalse
		public bool								IsPlaying { get; private set; }

		/// 初期化
		public void Initialize()
		{
			this.seList = new List<TeldaRel.DeAL.AudioEvent>();

			AddToBackground();
		}

		// 親を変更
		private void AddToBackground()
		{
			// Takes the first ScenarioBackgroundActionController found in the scene; with none,
			// the parent stays as it is.
			ScenarioBackgroundActionController back = FindObjectOfType( typeof(ScenarioBackgroundActionController) ) as ScenarioBackgroundActionController;
			if( back != null )
			{
				this.transform.parent = back.gameObject.transform.FindChild("Field");
			}
		}

		/// 設定初期化
		public void SetupAction( ICutSceneAction cutSceneAction )
		{
			this.cutSceneAction			= cutSceneAction;

			this.IsPlaying				= false;

			// 初期化
			Vector2 v					= Vector2.zero;

			// アクション主体クラスのプロパティ取得
			Dictionary<string,object>	cp			= cutSceneAction.PartSetting;
			// A dictionary that is present must hold both "X" and "Y" as float text, or the
			// indexer or float.Parse throws; Setting, read second, overrides PartSetting.
			if( null != cp )
			{
				v			= new Vector2( float.Parse(cp["X"].ToString()), float.Parse(cp["Y"].ToString()) );
			}

			// ハードコーディングのような、直接設定された内容をシーンデータから取得する（可変長の同梱データなど）
			Dictionary<string,object>	ca			= cutSceneAction.Setting;
			if( null != ca )
			{
				v			= new Vector2( float.Parse(ca["X"].ToString()), float.Parse(ca["Y"].ToString()) );
			}

			// 設定
			this.targetVector		= v;

		}

		public void OnDestroy()
		{
			// Stops any flame sounds still playing when the object goes away.
			this.StopSE();
		}

		/// 再生
		private void PlaySE()
		{		
			AudioEvent ae	= Singleton<DeALAudio>.Instance.Play( "ScenarioOpeningSE", "FlameEffect" );
			this.seList.Add( ae );
		}

		// 停止
		private void StopSE()
		{
			foreach( AudioEvent ae in this.seList )
			{
				// Skips events that are null or no longer available; the list is emptied either
				// way.
				if( null != ae && ae.IsAvailable )
				{	
					ae.Stop();
				}
			}
			this.seList.Clear();
		}

		/// 再生
		public IEnumerator Play()
		{
			// 再生状態に
			this.IsPlaying				= true;

			// アクションタイプによって分岐
			string action				= this.cutSceneAction.Action;
			
			bool completed				= false;
			
			ScenarioFireEffectController controller		= this.GetComponent<ScenarioFireEffectController>();
			if( action == "Show")
			{
				this.transform.localPosition	= new Vector3( this.targetVector.x, this.targetVector.y, this.transform.localPosition.z );
				controller.Play();
				this.PlaySE();
				completed = true;
			}
			else if(action == "Hide")
			{
				controller.Hide();
				this.StopSE();
				completed = true;
			}

			while( !completed )
			{
				yield return null;
			}
		
			// 再生状態　解除
			this.IsPlaying				= false;
			
			yield break;
		}

		/// スキップ
		public IEnumerator Skip()
		{		
			yield break;
		}
	}
}
