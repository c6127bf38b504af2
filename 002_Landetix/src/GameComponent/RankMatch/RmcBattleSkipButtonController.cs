using System;
using UnityEngine;
using Landetix.Library;
using Landetix.Model.RankMatch;

namespace Landetix.GameComponent.RankMatch {
	/// <summary>
	/// バトル画面でのスキップボタン管理コントローラ.
	/// </summary>
	public class RmcBattleSkipButtonController : GameBehaviour {
		/// <summary>
		/// スキップ状態を表示しているWidget.
		/// </summary>
		[SerializeField]
		private GameObject skipButtonWidgetGO = null;

		/// <summary>
		/// マニュアル状態を表示しているWidget.
		/// </summary>
		[SerializeField]
		private GameObject manualButtonWidgetGO = null;

		/// <summary>
		/// スキップボタンのButton.
		/// </summary>
		[SerializeField]
		private UIButton skipButton = null;

		/// <summary>
		/// マニュアルボタンのButton.
		/// </summary>
		[SerializeField]
		private UIButton manualButton = null;

		/// <summary>
		/// アニメーションの管理.
		/// </summary>
		[SerializeField]
		private Animation anim = null;

		/// <summary>
		/// セットアップ.
		/// </summary>
		public void Setup() {
			// サンプリングのため、両方のWidgetを表示する.
			this.skipButtonWidgetGO.SetActive( true );
			// Both widgets are turned on during sampling so every animation can write its pose.
			this.manualButtonWidgetGO.SetActive( true );

			// サンプリング.
			this.anim.SampleBegin( "BtnSkipIn" );
			// Samples the start pose of each state animation while both widgets are active.
			this.anim.SampleBegin( "BtnSkipOn" );
			this.anim.SampleBegin( "BtnSkipOff" );

			// スキップ状態、マニュアル状態ではないようにする.
			this.skipButtonWidgetGO.SetActive( false );
			// Both are left hidden until Show or a mode change picks one.
			this.manualButtonWidgetGO.SetActive( false );
		}

		/// <summary>
		/// ボタンのアニメーションを更新して最新の値にする.
		/// </summary>
		private void RefreshWidgets() {
			// Both are turned on before Stop so the stopped animation leaves them in a known
			// state; the mode flag then hides one of them.
			this.skipButtonWidgetGO.SetActive( true );
			this.manualButtonWidgetGO.SetActive( true );

			// アニメーションを止める. スキップ状態の場合はスキップのみを、マニュアル状態の場合はマニュアルのみにする.
			this.anim.Stop();
			// The mode comes from session state, not from this component, so it stays the same
			// across screens.
			if ( RmcSessionAPI.IsSkipBattle ) { // スキップ状態.
				this.manualButtonWidgetGO.SetActive( false );
			} else { // マニュアル状態.
				this.skipButtonWidgetGO.SetActive( false );
			}
		}

		/// <summary>
		/// 表示する.
		/// </summary>
		/// <param name="onFinish">終了したら実行するコールバック.</param>
		public void Show( Action onFinish = null ) {
			this.RefreshWidgets();

			// アニメーション再生.
			this.StartCoroutine(
				this.anim.PlayWithCallback( "BtnSkipIn", onFinish )
			);
		}

		/// <summary>
		/// 非表示にする.
		/// </summary>
		/// <param name="onFinish">終了したら実行するコールバック.</param>
		public void Hide( Action onFinish = null ) {
			this.RefreshWidgets();

			// アニメーション再生.
			this.StartCoroutine(
				this.anim.PlayWithCallback( "BtnSkipOut", onFinish )
			);
		}

		/// <summary>
		/// スキップ状態になります.
		/// </summary>
		public void SetSkipMode() {
			// The session flag is set before refreshing, because RefreshWidgets reads it.
			RmcSessionAPI.IsSkipBattle = true;

			// ボタンの更新.
			this.RefreshWidgets();

			// スキップ状態のアニメーションを再生する.
			this.anim.Play( "BtnSkipOn" );
		}

		/// <summary>
		/// マニュアル状態になります.
		/// </summary>
		public void SetManualMode() {
			RmcSessionAPI.IsSkipBattle = false;

			// ボタンの更新.
			this.RefreshWidgets();

			// マニュアル状態のアニメーションを再生する.
			this.anim.Play( "BtnSkipOff" );
		}
	}
}
