/*
 * Scene transition that plays a versus prologue between scenes. On start it captures the current
 * screen. During scene-out it builds a normal or boss versus presentation from the battle init
 * parameters, sets the capture as its background and plays the presentation's out animation.
 * During scene-in it plays the in animation and destroys the presentation. For the "Battle"
 * target, scene-in also waits for the BattleGameInfo singleton and sets its prologue-finished
 * flag. Loading counts as finished for "Battle" only once that singleton exists and reports
 * completed loading, and for any other target at once.
 */
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.GameComponent.Battle.Prologue;
using Landetix.Library;
using Landetix.Model.Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルにおけるバトル前のプロローグ演出用シーントランジション
	/// </summary>
	public class BattlePrologueSceneTransition : TeldaRel.Scene.SceneTransition
	{
		
		/// <summary>
		/// Versus presentation prefab used for non-boss battles; the other prefab is used when
		/// IsMainUnitBattle is true.
		/// </summary>
		[SerializeField]
		public GameObject vsSceneNormalPrefab;

		[SerializeField]
		public GameObject vsSceneBossPrefab;

		/// <summary>
		/// Presentation instance created in SetParameter and destroyed at the end of SceneIn.
		/// </summary>
		GameObject vsSceneObject;

		IBattlePrologueController battlePrologueController;

		Texture tex;

		/// <summary>
		/// Chosen per target scene in OnTransitionStart; IsLoadTransitionFinished calls it.
		/// </summary>
		Func<bool> isLoadTransitionFinishedFunc;

		#region シーン遷移速度

		/// <summary>
		/// Serialized out and in durations (default 0.2 seconds), given to subclasses read-only.
		/// </summary>
		[SerializeField]
		float outDuration = 0.2f;
		[SerializeField]
		float inDuration = 0.2f;
		
		protected float OutDuration {
			get {
				return outDuration;
			}
		}

		protected float InDuration {
			get {
				return inDuration;
			}
		}

		#endregion

		/// <summary>
		/// ロードが終わっているかどうか
		/// </summary>
		protected override bool IsLoadTransitionFinished {
			get {
				return isLoadTransitionFinishedFunc();
			}
		}

		/// <summary>
		/// 処理開始
		/// </summary>
		/// <param name="sourceSceneName"></param>
		/// <param name="targetSceneName"></param>
		/// <param name="parameter"></param>
		protected override void OnTransitionStart( string sourceSceneName, string targetSceneName, object parameter )
		{
			// Battle用
			if (targetSceneName == "Battle") {
				// The singleton does not exist until the battle scene has started, so a missing
				// instance counts as not loaded.
				isLoadTransitionFinishedFunc = () => {
					if (BattleSceneSingletonBase<BattleGameInfo>.Instance == null) return false;
					return BattleSceneSingletonBase<BattleGameInfo>.Instance.IsLoadingCompleted;
				};
			} else {
				isLoadTransitionFinishedFunc = () => { return true; };
			}

			// The base call comes after the load check is set, so the check is ready if the base
			// asks for it.
			base.OnTransitionStart( sourceSceneName, targetSceneName, parameter );

			// スクリーンショット撮影
			StartCoroutine(ScreenCapture());

			// 遷移開始時点でSceneRootが有効になってしまわないように、呼び出す
			SceneRoot.SceneRoot[] sceneRoots = FindObjectsOfType<SceneRoot.SceneRoot>();
			// Tells every SceneRoot that unloading has begun, so none becomes active at the start
			// of the transition.
			foreach (var sceneRoot in sceneRoots) {
				sceneRoot.SceneUnloadStarted();
			}
		}

		/// <summary>
		/// Yields frame by frame until ScreenCapture has stored the texture, so SetParameter can
		/// hand the capture to the controller as background.
		/// </summary>
		IEnumerator InitializeIter()
		{
			while( tex == null ) {
				yield return 0;
			}

			SetParameter();

			yield return 0;
		}

		void SetParameter()
		{
			// パラメータの取得
			var battleInitParam = this.GetBattleInitParam();

			// A null result means none of the four heap entries was found, and no presentation is
			// created.
			if(battleInitParam != null) {
				// VSシーンのプレハブをインスタンシエート

				var ifA = battleInitParam.PlayerAInterface;
				var ifB = battleInitParam.PlayerBInterface;

				if (ifA == null || ifB == null) {
					return;
				}

				Side firstSide = battleInitParam.FirstAttackingSide;

				// 先攻がプレイヤー側かどうか
				bool isPlayerSide = false;
				// The first attacker is the player when its side matches player A's side.
				if( firstSide == ifA.GetSide() ) {
					isPlayerSide = true;
				}

				IBattleChara leaderChara = null;

				// 影討ちなら仮のユニットを作る
				if( battleInitParam.ReplacingLeaderImageCharacterData != null ) {
					// Builds a temporary character from the replacement data to stand in as A's
					// leader image.
					leaderChara = BattleCharaBuilder.BuildByCharacterData( battleInitParam.ReplacingLeaderImageCharacterData );
				} else {
					leaderChara = ifA.GetUnitIF().GetLeaderCharaIF();
				}
				bool isNpcWarFieldBattle = IsNpcWarFieldBattle( battleInitParam );
				// Side B's leader may come from the NPC three-unit data instead of player B.
				IBattleChara vsLeaderChara = GetSideBLeaderChara( battleInitParam );

				// IsMainUnitBattle picks the boss prefab; everything else uses the normal prefab,
				// which also receives the NPC flag.
				if (battleInitParam.IsMainUnitBattle) {
					// ボスバトル

					GameObject g = NGUITools.AddChild(this.gameObject, this.vsSceneBossPrefab);
					var controller = g.GetComponent<BattlePrologueBossController>();

					// パラメータ初期化
					controller.Initialize(leaderChara, vsLeaderChara, isPlayerSide);

					controller.SetBackTexture(this.GetBackTexture());

					battlePrologueController = controller;

					this.vsSceneObject = g;
				}else{
					// 通常

					GameObject g = NGUITools.AddChild(this.gameObject, this.vsSceneNormalPrefab);
					var controller = g.GetComponent<BattlePrologueNormalController>();

					// パラメータ初期化
					controller.Initialize(leaderChara, vsLeaderChara, isPlayerSide, isNpcWarFieldBattle);

					controller.SetBackTexture(this.GetBackTexture());

					battlePrologueController = controller;

					this.vsSceneObject = g;
				}
			}
		}

		/// <summary>
		/// True exactly when the init param has enemy three-unit data.
		/// </summary>
		bool IsNpcWarFieldBattle( global::Landetix.Model.Battle.BattleInitParam initParam ) {
			var enemyUnits = initParam.GetEnemyThreeUnitDatas();
			return enemyUnits != null;
		}

		IBattleChara GetSideBLeaderChara( global::Landetix.Model.Battle.BattleInitParam initParam )
		{
			// With three-unit data, take the unit whose Index is 3, then its character in the main
			// slot. Any miss falls back to player B's leader.
			var threeUnitDatas = initParam.GetEnemyThreeUnitDatas();
			if( threeUnitDatas != null ) {
				var bossUnit = threeUnitDatas.Find( x => x.Index == 3 );
				if( bossUnit != null ) {
					var bossChara = bossUnit.UnitData.UnitCharacters.Find( x=>x.SlotID == bossUnit.UnitData.UnitMainCharacterSlotID );
					if( bossChara != null ) {
						return BattleCharaBuilder.BuildByCharacterData( bossChara );
					}
				}
			}
			return initParam.PlayerB.GetUnit().GetLeaderChara();
		}

		global::Landetix.Model.Battle.BattleInitParam GetBattleInitParam()
		{
			// Keys are checked in this order and the first non-null entry wins, so if more than
			// one is set, the earlier key decides.
			List<string> transactionNames = new List<string>();
			transactionNames.Add( "WarField.BattleInitParam" );
			transactionNames.Add( "NPCWarField.BattleInitParam" );
			transactionNames.Add( "Pvp.BattleInitParam" );
			transactionNames.Add( "RankMatch.BattleInitParam" );

			object param = null;
			foreach( string transActionName in transactionNames ) {
				param = HeapManager.Get( transActionName );
				if( param != null ) {
					return (global::Landetix.Model.Battle.BattleInitParam)param;
				}
			}
			return null;
		}

		Texture GetBackTexture()
		{
			return this.tex;
		}

		/// <summary>
		/// シーンアウト処理
		/// </summary>
		/// <param name="sourceSceneName"></param>
		/// <param name="targetSceneName"></param>
		/// <returns></returns>
		protected override IEnumerator SceneOut( string sourceSceneName, string targetSceneName )
		{
			// Steps InitializeIter by hand, yielding one frame per step, until the capture exists
			// and the presentation is built.
			var iter = InitializeIter();
			while( iter.MoveNext() ) {
				yield return 0;
			}

			// プロローグシーンアウト開始
			yield return StartCoroutine( battlePrologueController.StartSceneOut() );

			yield return 0;
		}


		/// <summary>
		/// 次のシーンに入りきる処理
		/// </summary>
		/// <param name="sourceSceneName"></param>
		/// <param name="targetSceneName"></param>
		/// <returns></returns>
		protected override IEnumerator SceneIn( string sourceSceneName, string targetSceneName )
		{
			// 戦闘シーンのプロローグ遷移
			if( targetSceneName == "Battle" ) {
				// BattleGameInfoシングルトンがまだ立ち上がってなければ待つ
				while( BattleSceneSingletonBase<BattleGameInfo>.Instance == null ) {
					// The in animation needs the battle scene's BattleGameInfo, so wait until it
					// exists.
					yield return 0;
				}

				// プロローグシーンインの開始
				yield return StartCoroutine( battlePrologueController.StartSceneIn() );

				// インサートが完了してもまた処理が止まるので、BattleGameInfoがインスタンシエートされるのを待つ
				while( BattleSceneSingletonBase<BattleGameInfo>.Instance == null ) {
					// Waits again after the in animation, so the flag below is set on a live
					// instance.
					yield return 0;
				}

				// プロローグシーン関連オブジェクトを削除
				if( vsSceneObject ) {
					GameObject.Destroy( vsSceneObject );
				}

				if( BattleSceneSingletonBase<BattleGameInfo>.Instance != null ) {
					// 次のシーンのロードが終わっていることを通知
					BattleSceneSingletonBase<BattleGameInfo>.Instance.IsFinishedPrologueTransition = true;
				}

			} else { // 戦闘シーン以外のプロローグ遷移

				// プロローグシーンインの開始
				yield return StartCoroutine( battlePrologueController.StartSceneIn() );

				// プロローグシーン関連オブジェクトを削除
				if( vsSceneObject ) {
					GameObject.Destroy( vsSceneObject );
				}
			}
			yield return null;
		}

		/// <summary>
		/// Waits for end of frame so every camera has rendered. Then it reads the whole screen into
		/// a new RGB24 texture without mipmaps and stores it in tex, which InitializeIter waits
		/// for.
		/// </summary>
		IEnumerator ScreenCapture() {
			//すべてのカメラが終了する時を待つ
			yield return new WaitForEndOfFrame();
			
			//キャプチャする
			int width = Screen.width;
			int height = Screen.height;
			Texture2D texure = new Texture2D(width, height, TextureFormat.RGB24, false);
			texure.ReadPixels(new Rect(0f, 0f, (float)width, (float)height), 0, 0);
			texure.Apply();

			tex = texure;
			yield return 0;
		}

		/// <summary>
		/// Drops references to the capture and the presentation object.
		/// </summary>
		protected override void OnDestroy(){
			tex = null;
			vsSceneObject = null;
		}
	}
}
