/*
 * Drives the rank-match battle-boost toggle: the on/off widgets, the button tint, and the three
 * torch fires shown through Rmc3DFacade. The tint is grey or white depending on whether battle
 * power reaches RmcParams.BattlePowerToBoost. Initialize subscribes to the power model and must
 * run first. Setup then stores the boost state and tap callbacks and creates the boost effect.
 * Show redraws the button at once and the torches one frame later. Taps start coroutines that
 * block touches, fly trail effects between torch positions and the button, wait until every trail
 * has landed, and then refresh the display.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch {
	/// <summary>
	/// バトルブーストボタン.
	/// </summary>
	public class RmcBattleBoostButton : GameBehaviour {
		/// <summary>
		/// 一番前に表示させるため、z方向の位置をこの値だけずらす.
		/// </summary>
		private const float OffsetZ = -10f;

		/// <summary>
		/// トーチの火の通常の濃さ.
		/// </summary>
		private const float NormalTorchOpacity = 1f;

		/// <summary>
		/// トーチの火の薄い状態の濃さ.
		/// </summary>
		private const float ThinTorchOpacity = 0.35f;

		[SerializeField]
		private GameObject boostOnWidgetGO = null;

		[SerializeField]
		private GameObject boostOffWidgetGO = null;

		[SerializeField]
		private UIButton setOnButton = null;

		[SerializeField]
		private UISprite setOnButtonBPNumSprite = null;

		/// <summary>
		/// ブースト状態時のボタンのエフェクトPrefab名.
		/// </summary>
		[SerializeField]
		private string boostOnEffectPrefabName = null;

		/// <summary>
		/// トーチの火からボタンへ飛んでいくエフェクトPrefab名.
		/// </summary>
		[SerializeField]
		private string trailEffectPrefabName = null;

		[SerializeField]
		private float trailAnimDuration = 0.2f;

		/// <summary>
		/// トーチの火からボタンへ飛んできたエフェクトを火に触れさせた時のエフェクトPrefab名.
		/// </summary>
		[SerializeField]
		private string landingOnTorchEffectPrefabName = null;

		/// <summary>
		/// トーチの火からボタンへ飛んできたエフェクトをボタンに触れさせた時のエフェクトPrefab名.
		/// </summary>
		[SerializeField]
		private string landingOnButtonEffectPrefabName = null;

		#region 変数

		/// <summary>
		/// Called from OnTapBoostOnButton; only a true result flips isBoostOn and starts the
		/// boost-on animation.
		/// </summary>
		private Func<bool> onTapBoostOnButton = null;
		/// <summary>
		/// Called unconditionally from OnTapBoostOffButton, so Setup must have supplied a non-null
		/// action before that tap, or the call throws.
		/// </summary>
		private Action onTapBoostOffButton = null;
		/// <summary>
		/// Selects which widget and effect RefreshButton shows, and whether RefreshTorch dims fires
		/// by BP.
		/// </summary>
		private bool isBoostOn = false;
		/// <summary>
		/// Created once by SetupBoostOnEffect and reused across later Setup calls. RefreshButton
		/// and HideBoostButtonEffect dereference it, so Setup must run before them.
		/// </summary>
		private GameObject boostOnEffectGo = null;
		private GameObject cachedGO = null;
		/// <summary>
		/// World positions of torches 0 to 2, filled lazily by PrepareEffectPos on the first
		/// animation. Indices returned by GetTorchIndexes point into this array.
		/// </summary>
		private Vector3 [] torchWorldPosArray = null;
		/// <summary>
		/// The button's world position with z replaced by OffsetZ, filled together with the torch
		/// positions.
		/// </summary>
		private Vector3 buttonWorldPos;
		/// <summary>
		/// Battle power last drawn. BattlePowerTick compares against it so the torches and button
		/// redraw only when the value changes.
		/// </summary>
		private int currentBPValue = 0;
		private Model.RankMatch.RmcBattlePowerModel battlePowerModel = null;

		#endregion

		#region プロパティ

		/// <summary>
		/// 遷移可能バトルボタンをタイトルした場合はtrue.
		/// ブーストオンの間にタップした場合、タイトルする前に火を消してしまうとトーチのようすがおかしく見えてしまう.
		/// それを防ぐためにボタンをタップしたかどうかを保持するようにする. デフォルトはfalse.
		/// </summary>
		public bool HasTappedGoToBattleButton { get; set; }

		#endregion

		#region 公開関数

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize( Model.RankMatch.RmcBattlePowerModel battlePowerModel ) {
			this.battlePowerModel = battlePowerModel;
			this.battlePowerModel.BattlePowerTick += this.BattlePowerTick;
			// cachedGO is the parent of every spawned effect and is checked in BattlePowerTick, so
			// Initialize must precede Setup and any tick.
			this.cachedGO = this.gameObject;

			// スプライトの変更.
			int battlePowerToBoost = Model.RankMatch.RmcParams.BattlePowerToBoost;
			// A cost of zero or less clears the number sprite. Any other cost is clamped to 1..9,
			// so cost 2 gives "BPNmb2" and cost 12 gives "BPNmb9".
			if ( battlePowerToBoost <= 0 ) {
				this.setOnButtonBPNumSprite.spriteName = string.Empty;
			} else { // 0以下ならスプライトを削除する. それ以外ならclampしたスプライトを設定する.
				battlePowerToBoost = Mathf.Clamp( battlePowerToBoost, 1, 9 );

				this.setOnButtonBPNumSprite.spriteName = string.Format(
					"BPNmb{0}",
					battlePowerToBoost
				);
			}
		}

		/// <summary>
		/// ブースト状態の設定.
		/// <param name="isBoostOn">ブーストされて始める場合はtrue. ブーストがOFFだったらfalse.</param>
		/// <param name="onTapBoostOnButton">ブーストボタンをタップしたときのコールバック. falseが返ってきた場合ブーストされません.</param>
		/// <param name="onTapBoostOffButton">ブースト解除ボタンをタップしたときのコールバック.</param>
		/// </summary>
		public void Setup( bool isBoostOn, Func<bool> onTapBoostOnButton, Action onTapBoostOffButton ) {
			this.isBoostOn = isBoostOn;
			this.onTapBoostOnButton = onTapBoostOnButton;
			this.onTapBoostOffButton = onTapBoostOffButton;
			// Reset on every Setup, so RefreshTorch dims fires by BP again until the flag is set
			// anew from outside.
			this.HasTappedGoToBattleButton = false;

			// ボタンエフェクトの用意.
			this.SetupBoostOnEffect();
		}

		/// <summary>
		/// ブーストボタンの表示.
		/// </summary>
		public void Show() {
			// Reads the model directly because ticks are ignored while the object is inactive, so
			// the cached value may be stale when the button is shown.
			this.currentBPValue = this.battlePowerModel.Value;

			// ボタンの表示更新.
			this.RefreshButton();

			// 1フレ待ってからトーチの表示更新を行う.
			this.StartCoroutine(
				this.ShowTorchRoutine()
			);
		}

		/// <summary>
		/// 1フレ待ってからトーチの表示更新を行うルーチン.
		/// </summary>
		/// <returns>IEnumerator</returns>
		private IEnumerator ShowTorchRoutine() {
			yield return null;
			this.RefreshTorch();
		}

		/// <summary>
		/// バトルパワーが更新された.
		/// </summary>
		private void BattlePowerTick( Model.BattlePower battlePower ) {
			// Ticks that arrive while the button is inactive in the hierarchy are dropped; Show
			// re-reads the value later.
			if ( !this.cachedGO.activeInHierarchy ) {
				return;
			}

			// Only a changed value causes a redraw, so repeated ticks at the same BP do nothing.
			if ( this.currentBPValue != battlePower.Value ) {
				// 更新.
				this.currentBPValue = battlePower.Value;

				this.RefreshTorch();
				this.RefreshButton();
			}
		}

		/// <summary>
		/// ブーストボタンのエフェクトを非表示にする.
		/// </summary>
		public void HideBoostButtonEffect() {
			this.boostOnEffectGo.SetActive( false );
		}

		/// <summary>
		/// ブーストボタンの表示更新.
		/// </summary>
		public void RefreshButton() {
			// Grey tint when BP is below the boost cost, e.g. BP 1 with cost 2. The number sprite
			// keeps alpha 0.6 in both cases.
			if ( this.currentBPValue < Model.RankMatch.RmcParams.BattlePowerToBoost ) {
				this.setOnButton.defaultColor = new Color( 0.5f, 0.5f, 0.5f );
				this.setOnButtonBPNumSprite.color = new Color( 0.5f, 0.5f, 0.5f, 0.6f );
			} else {
				this.setOnButton.defaultColor = new Color( 1f, 1f, 1f );
				this.setOnButtonBPNumSprite.color = new Color( 1f, 1f, 1f, 0.6f );
			}

			// The on and off widgets are mutually exclusive, and the looping boost effect follows
			// the on widget.
			if ( this.isBoostOn ) {
				this.boostOnWidgetGO.SetActive( true );
				this.boostOffWidgetGO.SetActive( false );
				this.boostOnEffectGo.SetActive( true );
			} else {
				this.boostOnWidgetGO.SetActive( false );
				this.boostOffWidgetGO.SetActive( true );
				this.boostOnEffectGo.SetActive( false );
			}
		}

		/// <summary>
		/// トーチの表示更新.
		/// </summary>
		private void RefreshTorch() {
			// バトルパワー表示の更新.
			Rmc3DFacade.UpdateBattlePowerDisplay( this.currentBPValue );

			// Fires are dimmed by BP only while boost is on and go-to-battle has not been tapped;
			// otherwise all three stay at full opacity. Dimmed fires use 0.35 and full ones use 1.
			if ( this.isBoostOn && !this.HasTappedGoToBattleButton ) {
				// ブーストがON状態なら、現在のBattlePowerによってトーチの火を表示する.
				switch ( this.currentBPValue ) {
				case 0:
				case 1:
					// ≠BP: 火の濃さ
					//  0  :こんもり,こんもり,こんもり
					//  1  :こんもり,こんもり,こんもり
					Rmc3DFacade.SetTorchFireOpacity( 0, 1f );
					Rmc3DFacade.SetTorchFireOpacity( 1, 1f );
					Rmc3DFacade.SetTorchFireOpacity( 2, 1f );

					break;

				case 2:
					// ≠BP: 火の濃さ
					//  2  :ナシ,ナシ,こんもり
					Rmc3DFacade.SetTorchFireOpacity( 0, 0.35f );
					Rmc3DFacade.SetTorchFireOpacity( 1, 0.35f );
					Rmc3DFacade.SetTorchFireOpacity( 2, 1f );

					break;

				case 3:
					// ≠BP: 火の濃さ
					//  3  :こんもり,ナシ,ナシ
					Rmc3DFacade.SetTorchFireOpacity( 0, 1f );
					Rmc3DFacade.SetTorchFireOpacity( 1, 0.35f );
					Rmc3DFacade.SetTorchFireOpacity( 2, 0.35f );

					break;

				case 4:
					// ≠BP: 火の濃さ
					//  4  :こんもり,こんもり,ナシ
					Rmc3DFacade.SetTorchFireOpacity( 0, 1f );
					Rmc3DFacade.SetTorchFireOpacity( 1, 1f );
					Rmc3DFacade.SetTorchFireOpacity( 2, 0.35f );

					break;

				case 5:
					// ≠BP: 火の濃さ
					//  5  :こんもり,こんもり,こんもり
					Rmc3DFacade.SetTorchFireOpacity( 0, 1f );
					Rmc3DFacade.SetTorchFireOpacity( 1, 1f );
					Rmc3DFacade.SetTorchFireOpacity( 2, 1f );

					break;

				// A BP outside 0..5 only logs an error, so the three torches keep whatever
				// opacities they had.
				default:
					Debug.LogError( string.Format( "Unhandled currentBattleValue:{0}!", this.currentBPValue ) );
					break;
				}
			} else {
				Rmc3DFacade.SetTorchFireOpacity( 0, 1f );
				Rmc3DFacade.SetTorchFireOpacity( 1, 1f );
				Rmc3DFacade.SetTorchFireOpacity( 2, 1f );
			}
		}

		/// <summary>
		/// ブーストボタンをタップされた時に呼び出される.
		/// </summary>
		public void OnTapBoostOnButton() {
			// The callback is the gate. State changes and the animation starts only when it
			// returns true, and a null callback makes taps do nothing.
			if ( (this.onTapBoostOnButton != null) && this.onTapBoostOnButton() ) { // ブーストされなかったら何も行わない.
				// Set before the coroutine starts, so the RefreshTorch calls inside it already
				// apply the boost-on dimming for the current BP.
				this.isBoostOn = true;

				this.StartCoroutine(
					this.PlayBoostOnAnim()
				);
			}
		}

		/// <summary>
		/// ブーストOFFボタンをタップされた時に呼び出される.
		/// </summary>
		public void OnTapBoostOffButton() {
			// The callback runs before the state flips and before any animation.
			this.onTapBoostOffButton();
			// Cleared before the coroutine starts, so its RefreshTorch calls take the branch that
			// restores all three fires to full opacity.
			this.isBoostOn = false;

			this.StartCoroutine(
				this.PlayBoostOffAnim()
			);
		}

		#endregion

		#region 非公開関数

		/// <summary>
		/// ブーストON時のボタンエフェクト用の親を用意し、ブーストON時エフェクトをinstantiateして、エフェクトを非表示にしておく.
		/// </summary>
		private void SetupBoostOnEffect() {
			// ない場合のみ生成する.
			if ( this.boostOnEffectGo == null ) {
				// Parented to this button from the UIEffect prefab folder, and placed at OffsetZ
				// in local space.
				this.boostOnEffectGo = Common.Particle.ParticlePrefabManager.AddChild(
					this.cachedGO,
					"Prefabs/Battle/Effects/UIEffect/" + this.boostOnEffectPrefabName
				);

				// Only z is offset, so the effect stays centred on the button.
				this.boostOnEffectGo.transform.localPosition = new Vector3( 0f, 0f, RmcBattleBoostButton.OffsetZ );
			}

			// エフェクトを非表示にする.
			this.boostOnEffectGo.SetActive( false );
		}

		/// <summary>
		/// トレイルエフェクトのinstantiate.
		/// </summary>
		/// <returns>GameObject</returns>
		private GameObject SpawnTrailEffect() {
			// Each call makes a new instance; PlayTrailAnim destroys it when its tween completes.
			return Common.Particle.ParticlePrefabManager.AddChild(
				this.cachedGO,
				"Prefabs/Battle/Effects/UIEffect/" + this.trailEffectPrefabName
			);
		}

		/// <summary>
		/// 着地エフェクトのinstantiate.
		/// </summary>
		/// <returns>GameObject</returns>
		private GameObject SpawnLandingOnTorchEffect() {
			return Common.Particle.ParticlePrefabManager.AddChild(
				this.cachedGO,
				"Prefabs/Battle/Effects/UIEffect/" + this.landingOnTorchEffectPrefabName
			);
		}

		/// <summary>
		/// 着地エフェクトのinstantiate.
		/// </summary>
		/// <returns>GameObject</returns>
		private GameObject SpawnLandingOnButtonEffect() {
			return Common.Particle.ParticlePrefabManager.AddChild(
				this.cachedGO,
				"Prefabs/Battle/Effects/UIEffect/" + this.landingOnButtonEffectPrefabName
			);
		}

		/// <summary>
		/// エフェクトの位置を設定.
		/// </summary>
		private void PrepareEffectPos() {
			// Positions are computed on the first call only and reused on every later animation.
			if ( this.torchWorldPosArray != null ) {
				return;
			}

			this.torchWorldPosArray = new Vector3[ 3 ];

			// Each torch viewport point is raised by 0.02 of viewport height before conversion
			// through the NGUI camera, so trails start slightly above the torch.
			Vector3 OffsetY = new Vector3( 0f, 0.02f, 0f );
			for ( int i = 0; i < this.torchWorldPosArray.Length; i++ ) {
				Vector3 worldPos = Rmc3DFacade.GetViewportPointOfTorchObject( i );
				worldPos += OffsetY;
				Vector3 convertedWorldPos = UICamera.currentCamera.ViewportToWorldPoint( worldPos );
				// z is replaced by OffsetZ so trails share the front plane used by the button
				// effect.
				this.torchWorldPosArray[ i ] = new Vector3( convertedWorldPos.x, convertedWorldPos.y, RmcBattleBoostButton.OffsetZ );
			}

			this.buttonWorldPos = this.transform.position;
			this.buttonWorldPos = new Vector3( this.buttonWorldPos.x, this.buttonWorldPos.y, RmcBattleBoostButton.OffsetZ );
		}

		/// <summary>
		/// ブーストON時のアニメーションを行うルーチン.
		/// </summary>
		/// <returns>IEnumerator</returns>
		private IEnumerator PlayBoostOnAnim() {
			// Touches stay blocked for the whole animation. This guard pairs with the Unguard at
			// the end, which every branch reaches.
			Common.TouchGuardManager.Guard( "RmcBattleBoostButton.PlayBoostOnAnim" );

			this.PrepareEffectPos();

			// BPを抜き出して、それによって処理を分岐.
			this.currentBPValue = this.battlePowerModel.Value;
			// The lookup returns the torches the boost dims at this BP: BP 2 gives {0,1}, BP 3
			// gives {1,2}, and BP 4 or 5 gives {2}.
			int [] torchIndexes = this.GetTorchIndexes( this.currentBPValue );
			// BP 0, 1, negative or above 5 yields null, so the display is redrawn immediately with
			// no trail.
			if ( torchIndexes == null ) { // エラー.
				// 即時値まで更新.
				this.RefreshButton();
				this.RefreshTorch();
			} else if ( torchIndexes.Length == 1 ) {
				// The fire is dimmed first, then trails fly from that torch to the button.
				this.RefreshTorch();

				// 着地完了で何度も呼ばれるのを防ぐため、カウント.
				int waitCount = 0;
				// waitCount is incremented before each trail and decremented in its completion.
				// Because both trails share this callback, the landing effect and the "FireAppear"
				// sound each play twice for a single torch.
				Action onComplete = () => {
					// ボタンに着地したエフェクトを発生させる.
					GameObject landingOnButtonEffectGo = this.SpawnLandingOnButtonEffect();
					landingOnButtonEffectGo.transform.position = this.buttonWorldPos;

					// SEを再生させる.
					Common.Sound.DeALAudio.Instance.Play(
						"EventUISE",
						"FireAppear"
					);

					// 待つカウントを減らす.
					--waitCount;
				};

				int torchIndex = torchIndexes[ 0 ];
				Vector3 torchWorldPos = this.torchWorldPosArray[ torchIndex ];

				++waitCount;
				this.PlayTrailAnim( torchWorldPos, this.buttonWorldPos, onComplete );

				// The second trail from the same torch starts 0.2 seconds after the first.
				yield return new WaitForSeconds( 0.2f );

				++waitCount;
				this.PlayTrailAnim( torchWorldPos, this.buttonWorldPos, onComplete );

				// 待つ.
				while ( waitCount > 0 ) {
					// Polls once per frame until both tween completions have run and waitCount is
					// back to 0.
					yield return null;
				}
			} else if ( torchIndexes.Length == 2 ) {
				this.RefreshTorch();

				// 着地完了で何度も呼ばれるのを防ぐため、カウント.
				int waitCount = 0;
				// With two torches the landing effect plays once per trail, but the sound plays
				// once, after both have landed.
				Action onComplete = () => {
					// ボタンに着地したエフェクトを発生させる.
					GameObject landingOnButtonEffectGo = this.SpawnLandingOnButtonEffect();
					landingOnButtonEffectGo.transform.position = this.buttonWorldPos;

					// 待つカウントを減らす.
					--waitCount;
				};

				int firstTorchIndex = torchIndexes[ 0 ];
				Vector3 firstTorchWorldPos = this.torchWorldPosArray[ firstTorchIndex ];

				++waitCount;
				// Both trails start in the same frame, one from each torch.
				this.PlayTrailAnim( firstTorchWorldPos, this.buttonWorldPos, onComplete );

				int secondTorchIndex = torchIndexes[ 1 ];
				Vector3 secondTorchWorldPos = this.torchWorldPosArray[ secondTorchIndex ];

				++waitCount;
				this.PlayTrailAnim( secondTorchWorldPos, this.buttonWorldPos, onComplete );

				// 待つ.
				while ( waitCount > 0 ) {
					yield return null;
				}

				// SEを再生させる.
				Common.Sound.DeALAudio.Instance.Play(
					"EventUISE",
					"FireAppear"
				);
			}

			// ボタンを即時更新.
			this.RefreshButton();

			// ブーストエフェクトの表示.
			RmcUIController.Instance.UIPrepareCtrl.ShowBoostOnEffect();

			// Touch input is released here after RefreshButton and the boost effect have been
			// shown.
			Common.TouchGuardManager.Unguard( "RmcBattleBoostButton.PlayBoostOnAnim" );
		}

		/// <summary>
		/// ブーストOFF時のアニメーションを行うルーチン.
		/// </summary>
		/// <returns>IEnumerator</returns>
		private IEnumerator PlayBoostOffAnim() {
			// Paired with the Unguard at the end; touches stay blocked while trails fly back.
			Common.TouchGuardManager.Guard( "RmcBattleBoostButton.PlayBoostOffAnim" );

			this.PrepareEffectPos();

			// ブーストエフェクトの消去.
			RmcUIController.Instance.UIPrepareCtrl.HideBoostOnEffect();

			// BPを抜き出して、それによって処理を分岐.
			this.currentBPValue = this.battlePowerModel.Value;
			// Uses the same BP lookup to pick the torches the boost had dimmed, which are the
			// targets of the trails flying back from the button.
			int [] torchIndexes = this.GetTorchIndexes( this.currentBPValue );

			// The "FireDisappear" sound plays before branching, so it also plays in the null case.
			Common.Sound.DeALAudio.Instance.Play(
				"EventUISE",
				"FireDisappear"
			);

			if ( torchIndexes == null ) { // エラー.
				// 即時値まで更新.
				this.RefreshButton();
				this.RefreshTorch();
			} else if ( torchIndexes.Length == 1 ) {
				// BP更新前に、1つ消えることを参照して、ボタンと消えるトーチのさっしを決めておく.
				int torchIndex = torchIndexes[ 0 ];
				// Captured before the trails start, so each landing callback places its effect at
				// this torch.
				Vector3 torchWorldPos = this.torchWorldPosArray[ torchIndex ];

				// ボタン更新は火が消えていくときに行うトレイルエフェクトを再生する前に行う.
				this.RefreshButton();

				// 着地完了で何度も呼ばれるのを防ぐため、カウント.
				int waitCount = 0;
				Action onComplete = () => {
					// 着地完了後着地エフェクトを生成.
					GameObject landingOnTorchEffectGo = this.SpawnLandingOnTorchEffect();
					landingOnTorchEffectGo.transform.position = torchWorldPos;

					// 待つカウントを減らす.
					--waitCount;
				};

				++waitCount;
				// The direction is reversed compared with boost-on: each trail runs from the
				// button to the torch, and the landing effect appears at the torch.
				this.PlayTrailAnim( this.buttonWorldPos, torchWorldPos, onComplete );

				// The second trail to the same torch starts 0.2 seconds after the first.
				yield return new WaitForSeconds( 0.2f );

				++waitCount;
				this.PlayTrailAnim( this.buttonWorldPos, torchWorldPos, onComplete );

				// 待つ.
				while ( waitCount > 0 ) {
					// RefreshTorch waits until both trails have landed, so fires relight only
					// after arrival.
					yield return null;
				}

				// 最後にトーチの即時更新.
				this.RefreshTorch();
			} else if ( torchIndexes.Length == 2 ) {
				// BP更新前に、2つ消えることを参照して、ボタンと消えるトーチのさっしを決めておく.
				int firstTorchIndex = torchIndexes[ 0 ];
				int secondTorchIndex = torchIndexes[ 1 ];
				Vector3 firstTorchWorldPos = this.torchWorldPosArray[ firstTorchIndex ];
				Vector3 secondTorchWorldPos = this.torchWorldPosArray[ secondTorchIndex ];

				// ボタン更新は火が消えていくときに行うトレイルエフェクトを再生する前に行う.
				this.RefreshButton();

				// 着地完了で何度も呼ばれるのを防ぐため、カウント.
				int waitCount = 0;
				// Separate callbacks capture separate torch positions, so each landing effect
				// appears at its own torch.
				Action onCompleteFirstTorchAnim = () => {
					// 着地完了後着地エフェクトを生成.
					GameObject landingOnTorchEffectGo = this.SpawnLandingOnButtonEffect();
					landingOnTorchEffectGo.transform.position = firstTorchWorldPos;

					// 待つカウントを減らす.
					--waitCount;
				};
				Action onCompleteSecondTorchAnim = () => {
					// 着地完了後着地エフェクトを生成.
					GameObject landingOnTorchEffectGo = this.SpawnLandingOnButtonEffect();
					landingOnTorchEffectGo.transform.position = secondTorchWorldPos;

					// 待つカウントを減らす.
					--waitCount;
				};

				++waitCount;
				this.PlayTrailAnim( this.buttonWorldPos, firstTorchWorldPos, onCompleteFirstTorchAnim );

				++waitCount;
				this.PlayTrailAnim( this.buttonWorldPos, secondTorchWorldPos, onCompleteSecondTorchAnim );

				// 待つ.
				while ( waitCount > 0 ) {
					// The final torch refresh runs once both completions have decremented
					// waitCount.
					yield return null;
				}

				// 最後にトーチの即時更新.
				this.RefreshTorch();
			}

			// Reached after every branch, releasing the touch guard.
			Common.TouchGuardManager.Unguard( "RmcBattleBoostButton.PlayBoostOffAnim" );
		}

		/// <summary>
		/// 引数のbpValueから、火が消えていくトーチのindexの配列を取得する. エラーならnull.
		/// </summary>
		/// <returns>int[]</returns>
		/// <param name="bpValue">現在のBP.</param>
		private int[] GetTorchIndexes( int bpValue ) {
			// Returned values index torchWorldPosArray, so they must stay within 0..2.
			switch ( bpValue ) {
			case 0:
			case 1:
				// 起こり得ない場合.
				Debug.LogError( string.Format( "Invalid currentBattlePower:{0}! Need at least 2 battle power to use boost.", bpValue ) );
				return null;
			case 2:
				// ≠BP: 火の濃さ
				//  1  :こんもり,ナシ,ナシ
				//  2  :ナシ,ナシ,こんもり
				return new int[] { 0, 1 };
			case 3:
				// ≠BP: 火の濃さ
				//  2  :ナシ,ナシ,こんもり
				//  3  :こんもり,ナシ,ナシ
				//  4  :こんもり,こんもり,ナシ
				return new int[] { 1, 2 };
			case 4:
				// ≠BP: 火の濃さ
				//  3  :こんもり,ナシ,ナシ
				//  4  :こんもり,こんもり,ナシ
				//  5  :こんもり,こんもり,こんもり
				return new int[] { 2 };
			// BP 5 returns the same single torch as BP 4.
			case 5:
				// ≠BP: 火の濃さ
				//  4  :こんもり,こんもり,ナシ
				//  5  :こんもり,こんもり,こんもり
				// 1つしか消えないので4の場合と結果は一緒.
				return new int[] { 2 };
			// Any other value, negatives included, logs and returns null. Both animations treat
			// null as a plain immediate refresh.
			default:
				Debug.LogError( string.Format( "Unhandled currentBattleValue:{0}!", this.currentBPValue ) );
				return null;
			}
		}

		/// <summary>
		/// トレイルエフェクトを任意のタイミングで再生.
		/// </summary>
		/// <param name="fromWorldPos">始点. ワールド座標.</param>
		/// <param name="toWorldPos">終点. ワールド座標.</param>
		/// <param name="onComplete">終了時に呼ばれるコールバック. </param>
		private void PlayTrailAnim( Vector3 fromWorldPos, Vector3 toWorldPos, Action onComplete = null ) {
			// トレイルエフェクトをinstantiateして、始点に移動.
			GameObject trailGO = this.SpawnTrailEffect();
			// The trail starts at fromWorldPos, and iTween then moves it linearly to toWorldPos
			// over trailAnimDuration seconds.
			trailGO.transform.position = fromWorldPos;

			// 何もしないコールバック.
			if ( onComplete == null ) {
				// A missing callback becomes an empty action so the destroy step can always be
				// appended. Because of delegate combination order, the caller's callback runs
				// before the trail object is destroyed, and the combined action is handed to
				// iTween as its completion handler.
				onComplete = () => {
					// 何もしない.
				};
			}

			// コールバックの後に実行する処理を追加.
			onComplete += () => {
				// そしてGameObjectを削除.
				UnityEngine.Object.Destroy( trailGO );
			};

			// linearで終点へ移動する.
			iTween.MoveTo(
				trailGO,
				iTween.Hash(
					"position", toWorldPos,
					"time", this.trailAnimDuration,
					"easetype", iTween.EaseType.linear,
					"oncomplete", onComplete
				)
			);
		}

		#endregion
	}
}
