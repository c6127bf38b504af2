/*
 * Drives the defeat screen of a PvP battle result. Initialize stores a PvpBattleResultLoseModel
 * and whether replay is offered, and fills the title and description labels. Open then registers
 * the screen with HistoryManager and runs the entrance sequence. The entrance and the exit each
 * hold a TouchGuardManager guard under a fixed key from start to end. Close and Replay share one
 * exit coroutine, which fades the screen out, invokes pushCloseButton or pushReplayButton,
 * unregisters the screen and destroys its GameObject.
 */
using System;
using System.Collections;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.BattleResult
{
	public class PvpBattleResultLoseController : GameBehaviour, IBackKeyAcceptable
	{
		/// <summary>
		/// Set by Initialize; Open does nothing until it is true.
		/// </summary>
		private bool bInitialize = false;

		[SerializeField]
        private GameObject backgroundObject = null;

		[SerializeField]
		private GameObject contentsObject = null;

		[SerializeField]
		private GameObject loseObject = null;

		[SerializeField]
		private GameObject splashObject = null;

		[SerializeField]
		private GameObject panel1Object = null;

		[SerializeField]
		private UILabel titleLabel = null;

		[SerializeField]
		private UILabel descriptionLabel = null;

		[SerializeField]
		private GameObject closeButtonObject = null;

		[SerializeField]
		private GameObject replayButtonObject = null;

		/// <summary>
		/// Seconds to wait after starting the lose letter's offset animation before the splash
		/// fades in.
		/// </summary>
		[SerializeField]
		private float waitFaeinPanel = 0.3f;

		private PvpBattleResultLoseModel loseModel = null;

		private bool replayEnabled = false;

		/// <summary>
		/// Both callbacks default to empty lambdas, so CloseAnimation can invoke them when no
		/// handler has been assigned.
		/// </summary>
		public System.Action pushReplayButton = () => { return; };

		public System.Action pushCloseButton = () => { return; };

		public void Initialize( PvpBattleResultLoseModel loseModel, bool replayEnabled )
		{
			bInitialize = true;
			this.loseModel = loseModel;
			this.replayEnabled = replayEnabled;
			Init();
		}

		/// <summary>
		/// Hides the pieces so that StartAnimation can reveal them in order; contentsObject is left
		/// as it is.
		/// </summary>
		void Awake()
		{
			backgroundObject.SetActive( false );
			loseObject.SetActive( false );
			splashObject.SetActive( false );
			panel1Object.SetActive( false );
			closeButtonObject.SetActive( false );
			replayButtonObject.SetActive( false );
		}

		void Start()
		{
		}

		public void Open()
		{
			if( bInitialize == true )
			{
				HistoryManager.PushBackableElem( this );
				StartCoroutine( StartAnimation() );
			}
		}

		public void Close()
		{
			StartCoroutine( CloseAnimation( pushCloseButton ) );
		}

		public void Replay()
		{
			StartCoroutine( CloseAnimation( pushReplayButton ) );
		}

		private void Init()
		{
			titleLabel.text = this.loseModel.Title;
			descriptionLabel.text = this.loseModel.Description;
		}

		private IEnumerator StartAnimation()
		{
			TouchGuardManager.Guard( "PvpBattleResultLoseController.StartAnimation" );
			Debug.Log( "PvpBattleResultLoseController::StartAnimation...Begin" );

			yield return StartCoroutine( BackAnimation() );

			loseObject.SetActive( true );
			DeALAudio.Instance.Play( "WarField3DSE", "Lose", null );

			yield return StartCoroutine( LoseStartAnimation() );
			// Not awaited, so the offset animation runs alongside the wait and the splash fade.
			StartCoroutine( LoseOffsetAnimation() );
			yield return new WaitForSeconds( this.waitFaeinPanel );

			yield return StartCoroutine( SplashAnimation() );

			// The replay button appears only when Initialize enabled replay, and it finishes
			// fading in before the close button and panel appear.
			if( this.replayEnabled == true )
			{
				this.replayButtonObject.SetActive( true );
				var animReplay = this.replayButtonObject.GetComponent<Animation>();
				animReplay.Play( "Fadein" );
				while( animReplay.isPlaying )
					yield return 0;
			}

			this.closeButtonObject.SetActive( true );
			panel1Object.SetActive( true );
			Animation animPanel1 = panel1Object.GetComponent<Animation>();
			animPanel1.Play( "Fadein" );
			while( animPanel1.isPlaying )
				yield return 0;
			yield return 0;

			// The key must match the one passed to Guard above, or the guard stays in place.
			TouchGuardManager.Unguard( "PvpBattleResultLoseController.StartAnimation" );
			Debug.Log( "PvpBattleResultLoseController::StartAnimation...End" );

			yield return 0;
        }

		private IEnumerator BackAnimation()
		{
			backgroundObject.SetActive( true );
			Animation animBack = backgroundObject.GetComponent<Animation>();
			animBack.Play( "Fadein" );
			while( animBack.isPlaying )
				yield return 0;
		}

		private IEnumerator LoseStartAnimation()
		{
			var loseLetter = loseObject.GetComponent<LoseLetterController>();
			yield return StartCoroutine( loseLetter.StartAnimation() );
		}

		/// <summary>
		/// Steps the letter's enumerator directly, one frame per MoveNext. Whatever it yields is
		/// ignored, so no step lasts longer than a frame.
		/// </summary>
		private IEnumerator LoseOffsetAnimation()
		{
			var loseLetter = loseObject.GetComponent<LoseLetterController>();
			var iter = loseLetter.OffsetAnimation();
			while( iter.MoveNext() )
				yield return 0;
			yield return 0;
		}

		private IEnumerator SplashAnimation()
		{
			splashObject.SetActive( true );
			Animation animBack = splashObject.GetComponent<Animation>();
			animBack.Play( "Fadein" );
			while( animBack.isPlaying )
				yield return 0;
			yield return 0;
		}

		/// <summary>
		/// The callback runs before the guard is released and the screen leaves HistoryManager.
		/// Destroy removes the object only after that.
		/// </summary>
		private IEnumerator CloseAnimation( System.Action callback )
		{
			TouchGuardManager.Guard( "PvpBattleResultLoseController.Close" );
			Debug.Log( "PvpBattleResultLoseController::CloseAnimation...Begin" );

			DeALAudio.Instance.Play( "CommonUISE", "Okay", null );

			closeButtonObject.SetActive( false );

			// contentsObject and the replay button fade out only when replay was enabled;
			// otherwise only the background fades.
			if( this.replayEnabled == true )
			{
				var animReplay = this.replayButtonObject.GetComponent<Animation>();
				animReplay.Play( "Fadeout" );

				var anim = this.contentsObject.GetComponent<Animation>();
				anim.Play( "Fadeout" );

				while( anim.isPlaying || animReplay.isPlaying )
					yield return 0;
			}

			{
				var anim = this.backgroundObject.GetComponent<Animation>();
				anim.Play( "Fadeout" );

				while( anim.isPlaying )
					yield return 0;
			}
			yield return 0;

			callback();

			TouchGuardManager.Unguard( "PvpBattleResultLoseController.Close" );

			HistoryManager.RemoveBackableElem( this );
			Debug.Log( "PvpBattleResultLoseController::CloseAnimation...End" );

			UnityEngine.Object.Destroy( this.gameObject );
			yield return 0;
		}

		/// <summary>
		/// The back key opens the quit-application dialog rather than closing this screen.
		/// </summary>
		public void Back()
		{
			AlertDialog.OpenQuitApplicationDialog();
		}
	}
}
