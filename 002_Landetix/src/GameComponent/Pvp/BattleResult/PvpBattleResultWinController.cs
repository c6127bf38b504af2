/*
 * Drives the PvP victory screen as a chain of coroutines. Initialize hands over the win model and
 * sets up both reward panels. Open registers the screen for the back key and plays the entry
 * sequence. Close or Replay fade the screen out, run the matching delegate and destroy the object.
 * When the model reports a range clear, the entry stops after the first reward panel and shows a
 * next button, and OnNextPhase then swaps in the second panel. Each sequence holds a touch guard
 * while it runs and lifts it at its end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Item;
using UnityEngine;
using TeldaRel.Scene;
using TeldaRel;

namespace Landetix.GameComponent.Pvp.BattleResult {
	public class PvpBattleResultWinController : GameBehaviour, IBackKeyAcceptable
	{
		/// <summary>
		/// Guard key shared by the three entry sequences; closing uses a separate key, so the two
		/// guards are released independently.
		/// </summary>
		private const string TouchGuardKey = "PvpBattleResultWinController.StartAnimation";
		/// <summary>
		/// Set only by Initialize; it decides whether Start plays the entry by itself or leaves
		/// that to Open.
		/// </summary>
		private bool bInitialize = false;
		[SerializeField]
		private GameObject backgroundObject;
		[SerializeField]
		private GameObject contentsObject;
		[SerializeField]
		private GameObject winObject;
		[SerializeField]
		private GameObject splashAObject;
		[SerializeField]
		private GameObject splashBObject;
		[SerializeField]
		private GameObject panelAObject;
		[SerializeField]
		private GameObject panelBObject;
		[SerializeField]
		private GameObject nextButtonsObject;
		[SerializeField]
		private GameObject closeButtonsObject;
		[SerializeField]
		private GameObject replayButtonsObject;
		[SerializeField]
		private GameObject effectOffsetObject;
		/// <summary>
		/// Seconds between starting the looping WIN offset and starting the first reward panel.
		/// </summary>
		[SerializeField]
		private float waitFaeinPanel = 0.3f;
		/// <summary>
		/// Seconds between splash A starting its fade-out and the fireworks, panel B and splash B
		/// coming in.
		/// </summary>
		[SerializeField]
		private float splashDeltaTime = 0.1f;
		/// <summary>
		/// Chooses the two-step sequence. Init overwrites it from the model, so the serialized
		/// value matters only when Initialize is never called.
		/// </summary>
		[SerializeField]
		private bool isDouble = true;

		/// <summary>
		/// CloseAnimation invokes these without a null check, so they default to no-op delegates
		/// rather than null.
		/// </summary>
		public Action pushReplayButton =  () => {};
		public Action pushCloseButton =  () => {};

		private PvpBattleResultWinModel winModel;
		private bool replayEnabled;

		public void Initialize(PvpBattleResultWinModel winModel, bool replayEnabled)
		{
			this.bInitialize = true;
			this.winModel = winModel;
			this.replayEnabled = replayEnabled;
			Init();
		}

		/// <summary>
		/// Hides every part so that each sequence can switch the pieces on one by one.
		/// </summary>
		private void Awake()
		{
			this.backgroundObject.SetActive(false);
			this.winObject.SetActive(false);
			this.splashAObject.SetActive(false);
			this.splashBObject.SetActive(false);
			this.panelAObject.SetActive(false);
			this.panelBObject.SetActive(false);
			this.nextButtonsObject.SetActive(false);
			this.closeButtonsObject.SetActive(false);
			this.replayButtonsObject.SetActive(false);
		}

		private void Start()
		{
			// If nothing called Initialize before Unity's first Start, the screen animates on its
			// own with no callback; otherwise it waits for Open.
			if(!bInitialize){
				StartCoroutine(StartAnimation(null));
			}
		}

		public void Open(Action onOpened)
		{
			// Open does nothing before Initialize, so a caller must initialize first or the screen
			// stays hidden.
			if(bInitialize){
				HistoryManager.PushBackableElem(this as IBackKeyAcceptable);
				StartCoroutine(StartAnimation(onOpened));
			}
		}

		public void Close()
		{
			StartCoroutine(CloseAnimation(this.pushCloseButton));
		}

		public void Replay()
		{
			StartCoroutine(CloseAnimation(this.pushReplayButton));
		}

		//---------------------------------------------------------------------

		private void Init()
		{
			UISprite back = this.backgroundObject.GetComponent<UISprite>();
			// The background starts nearly transparent before its Fadein clip plays in
			// BackAnimation.
			back.alpha = 0.01f;

			FirstRewardPanelController panelA = this.panelAObject.GetComponent<FirstRewardPanelController>();
			SecondRewardPanelController panelB = this.panelBObject.GetComponent<SecondRewardPanelController>();
			panelA.Initialize(winModel);
			panelB.Initialize(winModel);

			// A range clear selects the two-step path in StartAnimation.
			this.isDouble = this.winModel.IsRangeClear;
		}

		//---------------------------------------------------
		//Win Anim
		//---------------------------------------------------

		private IEnumerator StartAnimation(Action callback)
		{
			if(isDouble){
				yield return StartCoroutine(this.StartAnimationDoubleA(callback));
			}else{
				yield return StartCoroutine(this.StartAnimationSingle(callback));
			}

		}

		/// <summary>
		/// Second half of the range-clear path. StartAnimationDoubleA ends with the next buttons
		/// shown; this hides them and then runs phase B.
		/// </summary>
		public void OnNextPhase()
		{
			nextButtonsObject.SetActive(false);
			StartCoroutine(this.StartAnimationDoubleB());
		}

		/// 連勝で1→2が埋まらないとき
		private IEnumerator StartAnimationSingle(Action callback)
		{
			TouchGuardManager.Guard(TouchGuardKey);
			Debug.Log("PvpBattleResultWinController::StartAnimation...Begin");
			//----------------------------

			panelAObject.SetActive(true);
			FirstRewardPanelController panelA = this.panelAObject.GetComponent<FirstRewardPanelController>();

			//背景を表示
			backgroundObject.SetActive(true);
			yield return StartCoroutine(BackAnimation());
			//勝利の文字を表示
			winObject.SetActive(true);

			DeALAudio.Instance.Play("WarField3DSE", "Win");
			yield return StartCoroutine(WinStartAnimation());
			yield return StartCoroutine(Splash_A_Animation());

			// Started without waiting, so the WIN letters keep offsetting while the panel comes
			// in.
			StartCoroutine(WinOffsetAnimation());

			yield return new WaitForSeconds(waitFaeinPanel);

			// Not awaited, so the replay and close buttons appear while panel A is still
			// animating.
			StartCoroutine(panelA.StartAnimation());

			if(replayEnabled){
				//ここでリプレイボタンを出してあげる。
				replayButtonsObject.SetActive(true);
				Animation animReplay = replayButtonsObject.GetComponent<Animation>();
				animReplay.Play("Fadein");
				while(animReplay.isPlaying){
					yield return 0;
				}
			}

			closeButtonsObject.SetActive(true);
			// Touch returns only once the close button, and the replay button if enabled, is
			// showing; the callback runs after that.
			TouchGuardManager.Unguard(TouchGuardKey);

			//----------------------------
			Debug.Log("PvpBattleResultWinController::StartAnimation...End");
			if(callback != null){
				callback();
			}
			yield return 0;
		}

		/// 連勝で1→2が埋まるとき
		private IEnumerator StartAnimationDoubleA(Action callback)
		{
			TouchGuardManager.Guard(TouchGuardKey);
			Debug.Log("PvpBattleResultWinController::StartAnimationDoubleA...Begin");
			//----------------------------

			panelAObject.SetActive(true);
			FirstRewardPanelController panelA = this.panelAObject.GetComponent<FirstRewardPanelController>();

			//背景を表示
			backgroundObject.SetActive(true);
			yield return StartCoroutine(BackAnimation());
			//勝利の文字を表示
			winObject.SetActive(true);
			DeALAudio.Instance.Play("WarField3DSE", "Win");

			yield return StartCoroutine(WinStartAnimation());
			yield return StartCoroutine(Splash_A_Animation());

			StartCoroutine(WinOffsetAnimation());


			yield return new WaitForSeconds(waitFaeinPanel);

			// Unlike the single path, panel A is awaited here, so the next buttons appear only
			// after it finishes.
			yield return StartCoroutine(panelA.StartAnimation());
			nextButtonsObject.SetActive(true);
			yield return 0;
			//----------------------------
			Debug.Log("PvpBattleResultWinController::StartAnimationDoubleA...End");

			TouchGuardManager.Unguard(TouchGuardKey);

			// The Open callback fires at the end of phase A; StartAnimationDoubleB takes no
			// callback.
			if(callback != null){
				callback();
			}
			yield return 0;
		}

		private IEnumerator StartAnimationDoubleB()
		{
			TouchGuardManager.Guard(TouchGuardKey);
			Debug.Log("PvpBattleResultWinController::StartAnimationDoubleB...Begin");
			//----------------------------

			FirstRewardPanelController panelA = this.panelAObject.GetComponent<FirstRewardPanelController>();

			SecondRewardPanelController panelB = this.panelBObject.GetComponent<SecondRewardPanelController>();

			//panelA演出開始
			DeALAudio.Instance.Play("CommonUISE", "Okay");
			// Panel A closes first, then splash A fades out. After splashDeltaTime the fireworks,
			// panel B and splash B come in together.
			yield return StartCoroutine(panelA.CloseAnimation());

			Animation anim1 = splashAObject.GetComponent<Animation>();
			anim1.Play("Fadeout");

			yield return new WaitForSeconds(splashDeltaTime);
			StartCoroutine(SpawnEffect());
			panelBObject.SetActive(true);
			yield return StartCoroutine(Splash_B_Animation());

			//同時に動かす必要無し
			StartCoroutine(PlaySE("CommonEffortSE", "RankUp", 5));
			// Not awaited, so the replay and close buttons below can appear while panel B still
			// animates.
			StartCoroutine(panelB.StartAnimation());

			if(replayEnabled){
				//ここでリプレイボタンを出してあげる。
				replayButtonsObject.SetActive(true);
				Animation animReplay = replayButtonsObject.GetComponent<Animation>();
				animReplay.Play("Fadein");
				while(animReplay.isPlaying){
					yield return 0;
				}
			}

			closeButtonsObject.SetActive(true);
			//----------------------------
			Debug.Log("PvpBattleResultWinController::StartAnimationDoubleB...End");

			TouchGuardManager.Unguard(TouchGuardKey);
			yield return 0;
		}

		//---------------------------------------------------
		//Common Animation
		//---------------------------------------------------
		//背景表示スタート
		private IEnumerator BackAnimation()
		{
			Animation animBack = backgroundObject.GetComponent<Animation>();
			animBack.Play("Fadein");
			while(animBack.isPlaying){
				yield return 0;
			}
		}

		//WIN文字を表示スタート
		private IEnumerator WinStartAnimation()
		{
			WinLetterController winLetter = winObject.GetComponent<WinLetterController>();

			// The letter routine is stepped by hand. Each value it yields, its WaitForSeconds
			// included, becomes a one-frame wait here, so its timed pause lasts a single frame.
			var iter = winLetter.StartAnimation();

			while(iter.MoveNext()){
				yield return 0;
			}

			yield return 0;
		}

		//WIN表示ループ
		private IEnumerator WinOffsetAnimation()
		{
			WinLetterController winLetter = winObject.GetComponent<WinLetterController>();

			var iter = winLetter.OffsetAnimation();

			while(iter.MoveNext()){
				yield return 0;
			}

			yield return 0;
		}

		//スプラッシュスタート(スプラッシュA)
		private IEnumerator Splash_A_Animation()
		{
			splashAObject.SetActive(true);
			Animation animBack = splashAObject.GetComponent<Animation>();
			animBack.Play("Fadein");
			while(animBack.isPlaying){
				yield return 0;
			}
		}

		//スプラッシュスタート(スプラッシュB)
		private IEnumerator Splash_B_Animation()
		{
			splashBObject.SetActive(true);
			Animation animBack = splashBObject.GetComponent<Animation>();
			animBack.Play("Fadein");
			while(animBack.isPlaying){
				yield return 0;
			}
		}

		//花火エフェクトを打ち上げる
		private IEnumerator SpawnEffect()
		{
			GameObject prefabEffect =
				ParticlePrefabManager.LoadPrefab("Prefabs/Battle/Effects/UIEffect/" + "fx_event_gold_victory02");
			// Loads the prefab on every call and adds a new instance under effectOffsetObject.
			NGUITools.AddChild(effectOffsetObject, prefabEffect);
			yield return 0;
		}

		//終了

		private IEnumerator CloseAnimation(Action callback)
		{
			// Uses its own guard key, so closing while an entry sequence holds TouchGuardKey does
			// not release that guard.
			TouchGuardManager.Guard("PvpBattleResultWinController.Close");
			Debug.Log("PvpBattleResultWinController::CloseAnimation...Begin");
			//----------------------------

			DeALAudio.Instance.Play("CommonUISE", "Okay");

			//パネルを非アクティブにして
			closeButtonsObject.SetActive(false);

			// Without replay, contentsObject gets no Fadeout here, and only the background is
			// faded below.
			if(replayEnabled){
				//リプレイボタンがあると、contentsObjectは自分でフェードしてくれないので。
				//リプレイボタン周辺だけ、Replayボタンが押されたor閉じるボタンが押されたら消すように
				Animation animReplay = replayButtonsObject.GetComponent<Animation>();
				animReplay.Play("Fadeout");

				Animation anim = contentsObject.GetComponent<Animation>();
				anim.Play("Fadeout");
				while(anim.isPlaying || animReplay.isPlaying){
					yield return 0;
				}
			}

			{
				//フェードアウト
				Animation anim = backgroundObject.GetComponent<Animation>();
				anim.Play("Fadeout");
				while(anim.isPlaying){
					yield return 0;
				}
			}
			yield return 0;

			// The delegate runs before the guard is lifted, the back-key entry is removed and the
			// object is destroyed, so it still sees this screen alive.
			callback();

			TouchGuardManager.Unguard("PvpBattleResultWinController.Close");
			//----------------------------
			HistoryManager.RemoveBackableElem(this);
			Debug.Log("PvpBattleResultWinController::CloseAnimation...End");

			Destroy(this.gameObject);
			yield return 0;
		}

		//指定フレーム後にサウンドを再生する
		private IEnumerator PlaySE(string bankName, string key, int delayedFrames)
		{
			// Waits exactly delayedFrames frames; zero or a negative count plays at once. With 5,
			// the sound starts five frames after the call.
			int i = 0;
			while(i < delayedFrames)
			{
				yield return null;
				i++;
			}
			DeALAudio.Instance.Play(bankName, key);
		}

		/// <summary>
		/// The back key, registered through the entry pushed in Open, opens the quit-application
		/// dialog instead of closing this screen.
		/// </summary>
		public void Back()
		{
			AlertDialog.OpenQuitApplicationDialog();
		}

	}
}
