/*
 * Shows the title of a war field during a cut scene by playing a named animation. Initialize
 * stretches the title's anchor widget over the parent. SetupAction takes the ID from the settings,
 * looks up that entry in the WarFieldMaster data held by HeapManager, and passes its Title to
 * ScenarioTitleController. Play runs the clip named by the action and waits until it stops.
 */
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Model.CutScene;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	// カットシーンのアクションコントローラー実装(タイトル表示)
	public class ScenarioTitleActionController : GameBehaviour, ICutSceneActionController
	{
		private ICutSceneAction cutSceneAction;

		private UnityEngine.Animation			anim;
		private ScenarioTitleController			scenarioTitleController;

		// 再生状態　未実装のときはfalse
		public bool								IsPlaying { get; private set; }

		/// 初期化
		public void Initialize()
		{
			this.scenarioTitleController	= this.GetComponent<ScenarioTitleController>();
			this.anim					= this.GetComponent<UnityEngine.Animation>();
			
			// アンカー設定
			UIWidget widget				= this.scenarioTitleController.GetAncherWidget();
			widget.SetAnchor( this.transform.parent );
			// Relative 0 and 1 with zero offsets make the widget fill the parent.
			widget.leftAnchor.Set	( 0.0f, 0.0f );
			widget.rightAnchor.Set	( 1.0f, 0.0f );
			widget.bottomAnchor.Set	( 0.0f, 0.0f );
			widget.topAnchor.Set	( 1.0f, 0.0f );
		}

		/// 設定初期化
		public void SetupAction( ICutSceneAction cutSceneAction )
		{
			this.cutSceneAction			= cutSceneAction;

			this.IsPlaying				= false;

			// 初期化
			uint ID						= 0;

			// アクション主体クラスのプロパティ取得
			Dictionary<string,object>	cp			= cutSceneAction.PartSetting;
			if( null != cp && cp.ContainsKey( "ID" ) ){		ID	= uint.Parse( cp["ID"].ToString() );	}

			// ハードコーディングのような、直接設定された内容をシーンデータから取得する（可変長の同梱データなど）
			Dictionary<string,object>	ca			= cutSceneAction.Setting;
			// Setting is read after PartSetting, so its ID wins.
			if( null != ca && ca.ContainsKey( "ID" ) ){		ID	= uint.Parse( ca["ID"].ToString() );	}
			
			// 条件データの取得
			WarFieldMaster			warFieldMaster			= (WarFieldMaster)HeapManager.Get( typeof(WarFieldMaster).ToString() );
			WarFieldMasterEntry		warFieldMasterEntry		= (WarFieldMasterEntry)warFieldMaster.GetEntry( ID.ToString() );

			// データ
			string title							= warFieldMasterEntry.Title;

			// 設定
			this.scenarioTitleController.SetTitle( title );
		}

		/// 再生
		public IEnumerator Play()
		{
			// 再生状態に
			this.IsPlaying				= true;
			
			// アニメーション開始
			anim.Play( this.cutSceneAction.Action );

			// アニメーション終了まで待機
			while( anim.isPlaying )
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
