/*
 * Controls one torch: a copy of its mesh material with rim lighting zeroed and a fixed tint, a
 * particle player for the fire effects, and a sound player for the ignite and extinguish sounds.
 * Initialize must run first, because the properties use the renderer and the players it creates.
 * Setting Firing switches between catching fire, burning out and smoldering, and only one effect
 * coroutine runs at a time. Active suspends or resumes the particles. Opacity fades the mesh,
 * while SetFireOpacity fades the particles.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Battle;

namespace Landetix.GameComponent.RankMatch {

	public class Rmc3DTorch : GameBehaviour {

		#region constant

		static readonly string ShaderName = "Landetix/RankMatch/Rmc3D/RankMatch3DObject";
		static readonly Color32 MaterialColor = new Color32( 192, 192, 192, 128 );

		static readonly string EffectBasePath = "Prefabs/V6.0/Effects/";
		static readonly string EffectLayerName = "Default";

		static readonly string FireSEBankName = "EventUISE";
		static readonly string FireSEStart = "FireAppear";
		static readonly string FireSEStop = "FireDisappear";

		static readonly Vector3 TorchLocalRotation = new Vector3( 0f, 45f, 0f );

		#endregion

		public string StartParticle = "fx_event_fire_start03";
		public string ExtremeParticle = "fx_event_fire_extreme03";
		public string SmolderParticle = "fx_event_fire_smolder03";


		#region properties
		bool _active = true;
		public bool Active {
			get{ return _active; }
			set {
				if( _active != value ){
					_active = value;
					// If no effect has played yet, reactivating sets Firing to false; with firing
					// already false and particleNothing true, that plays Smolder.
					if( value ){
						particlePlayer.Resume();
						if( particleNothing ){
							Firing = false;
						}
					}else{
						particlePlayer.Suspend();
					}
				}
			}
		}

		bool firing;
		public bool Firing {
			get { return firing; }
			set { SetFiringState( value ); }
		}


		/// <summary>
		/// True until the first SetFiringState call; it makes an initial "not firing" request show
		/// the smoldering effect instead of nothing.
		/// </summary>
		bool particleNothing = true;

		float opacity = 1.0f;
		public float Opacity {
			get {
				return opacity;
			}

			set {
				// Clamps the input to 0..1 and writes _Alpha only when the clamped value changes.
				// Visibility uses the unclamped value, so -0.5 hides the renderer and 2 shows it
				// at alpha 1.
				var clampedOpacity = Mathf.Clamp01( value );
				if( opacity != clampedOpacity ){
					_renderer.material.SetFloat( "_Alpha", clampedOpacity );
					opacity = clampedOpacity;
				}
				if( value <= 0f ){
					_renderer.enabled = false;
				}else if( value > 0f ){
					_renderer.enabled = true;
				}
			}
		}

		#endregion


		public void Initialize() {

			InitMaterial();
			InitParticlPlayer();
			InitSEPlayer();

			transform.localRotation = Quaternion.Euler( TorchLocalRotation );
		}


		void InitMaterial() {

			var renderer = GetComponentInChildren<Renderer>();


			// A new material per torch keeps _Alpha and color changes off the shared material; it
			// copies the original's properties but uses the named shader.
			var mat = new Material( Shader.Find( ShaderName) );
			mat.CopyPropertiesFromMaterial( renderer.sharedMaterial );
			renderer.material = mat;

			renderer.material.SetFloat( "_RimIntensity", 0f );
			renderer.material.SetFloat( "_RimPower", 1f );
			renderer.material.SetColor( "_RimColor", new Color( 0f, 0f, 0f, 0f ) );

			renderer.material.SetColor( "_TintColor", MaterialColor );

			_renderer = renderer;
		}

		void InitParticlPlayer() {
			var player = gameObject.AddComponent<BattleUIParticlePlayer>();
			player.EffectBasePath = EffectBasePath;
			player.LayerName = EffectLayerName;

			particlePlayer = player;
			particlePlayer.ChangeAlphaSmoothly = true;
			particleNothing = true;
		}

		void InitSEPlayer() {
			var player = gameObject.AddComponent<DeALAudioPlayer>();
			player.SoundEventName = string.Empty;
			player.BankName = FireSEBankName;
			player.playOnStart = false;
			sePlayer = player;
		}

		#region private menber
		DeALAudioPlayer sePlayer;
		Renderer _renderer;
		public BattleUIParticlePlayer particlePlayer {
			get;
			private set;
		}

		IEnumerator firingAnime;
		#endregion




		/// <summary>
		/// Going from off to on plays CatchFire with the start sound, and from on to off plays
		/// BurnOut with the stop sound. Off to off plays Smolder only before any effect has been
		/// shown, and on to on does nothing.
		/// </summary>
		void SetFiringState( bool isFiring ) {
			if( isFiring ){
				if( ! firing ){
					PlayFiring( CatchFire( true ) );
				}
			}else{
				if( firing ){
					PlayFiring( BurnOut( true ) );
				}else if( particleNothing ){
					PlayFiring( Smolder() );
				}		
			}
			firing = isFiring;
			particleNothing = false;
		}

		/// <summary>
		/// Restarts the current state's effect without sound: the start particle when firing,
		/// otherwise smoldering.
		/// </summary>
		public void ReplayParticle(){
			if( firing ){
				PlayFiring( CatchFire( false ) );
			}else{
				PlayFiring( Smolder() );
			}
		}


		/// <summary>
		/// Stops the previous sequence so only one runs at a time; a BurnOut stopped this way
		/// before it switches to smoldering never shows the smolder particle.
		/// </summary>
		void PlayFiring( IEnumerator playAnime ) {
			if( firingAnime != null ){
				StopCoroutine( firingAnime );
				firingAnime = null;
			}
			firingAnime = playAnime;
			StartCoroutine( firingAnime );
		}

		IEnumerator CatchFire( bool withSE = false ) {
			particlePlayer.Hide( 0.0f );
			particlePlayer.Show( StartParticle );

			if( withSE ){
				sePlayer.SoundEventName = FireSEStart;
				sePlayer.Play();
			}
			
			yield break;
		}
		IEnumerator BurnOut( bool withSE = false ) {
			particlePlayer.Hide( 0.0f );
			particlePlayer.Show( ExtremeParticle );
			if( withSE ){
				sePlayer.SoundEventName = FireSEStop;
				sePlayer.Play();
			}
			// Waits each frame until the extreme particle stops showing, then switches to the
			// smoldering effect.
			while( true ){
				if( ! particlePlayer.IsShowing() )
					break;
				
				yield return null;
			}
			particlePlayer.Show( SmolderParticle );

			yield break;
		}


		IEnumerator Smolder(){
			particlePlayer.Hide( 0.0f );
			particlePlayer.Show( SmolderParticle );
			yield break;
		}




		/// <summary>
		/// Sets the particles' alpha through ExternalAlpha, independent of Opacity, which drives
		/// the mesh material.
		/// </summary>
		public void SetFireOpacity( float opacity ) {
			particlePlayer.ExternalAlpha = opacity;
		}

	}
}
