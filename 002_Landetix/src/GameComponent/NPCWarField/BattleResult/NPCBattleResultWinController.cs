/*
 * Plays the victory result screen of an NPC war field battle and then closes it. Initialize stores
 * an NPCBattleResultWinModel, hands it to both reward panels and picks the flow from IsRangeClear;
 * Open (or Start, when Initialize was never called) then runs the start coroutine. A plain area
 * clear runs one sequence ending at the close button. A range clear stops after the first reward
 * panel at a Next button and waits for OnNextPhase, which runs the second half with the rank-up
 * panel. Close fades everything out, raises pushCloseButton and destroys the object, while touch
 * and back-key guards keyed by the two constants are raised and released across these coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using Landetix.Model.Item;
using System.Collections.Generic;
using Landetix.Model;

using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;
using TeldaRel.Transaction;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.NPCWarField;

using Landetix.Model.NPCWarField;

namespace Landetix.GameComponent.NPCWarField.BattleResult{
	
	public class NPCBattleResultWinController : GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
	{
	    /// <summary>
	    /// Back-key guard key: raised in Open or Start and released only at the end of
	    /// StartAnimationSingle or StartAnimationDoubleB, so in the range-clear flow the back key
	    /// stays guarded while the Next button waits.
	    /// </summary>
	    private const string TouchGuardBackKey = "NPCBattleResultWinController.BackKey"; 
	    /// <summary>
	    /// Touch guard key shared by all three start phases; each phase raises it first and
	    /// releases it at its end, so the pair must stay balanced when steps are added.
	    /// </summary>
	    private const string TouchGuardKey = "NPCBattleResultWinController.StartAnimation";

	    /// <summary>
	    /// Seconds to wait after the WIN flash before the first reward panel fades in.
	    /// </summary>
	    [SerializeField] private float waitFaeinPanel = 0.3f;
	    /// <summary>
	    /// Seconds between starting splash A's fade-out and spawning the effect in the second
	    /// phase.
	    /// </summary>
	    [SerializeField] private float splashDeltaTime = 0.1f;
		/// <summary>
		/// Picks the two-phase flow; Init overwrites it from IsRangeClear, so the serialized value
		/// only matters when Start plays without Initialize.
		/// </summary>
		[SerializeField] private bool isDouble = true;	
		
		/// <summary>
		/// Set by Initialize; decides whether Start plays on its own (false) or Open is needed
		/// (true).
		/// </summary>
		private bool bInitialize = false;
		
		[SerializeField] private GameObject backgroundObject;
		[SerializeField] private GameObject contentsObject;
		[SerializeField] private GameObject winObject;
		[SerializeField] private GameObject splashAObject;
		[SerializeField] private GameObject splashBObject;
		[SerializeField] private GameObject panelAObject;
		[SerializeField] private GameObject panelBObject;
		[SerializeField] private GameObject nextButtonsObject;
		[SerializeField] private GameObject closeButtonsObject;
		[SerializeField] private GameObject effectOffsetObject;

		private NPCBattleResultWinModel winModel;
 		/// <summary>
 		/// Raised near the end of CloseAnimation, just before the object is destroyed; the empty
 		/// default lets it be invoked with no subscribers.
 		/// </summary>
 		public event Action pushCloseButton = () => { };
 		
        /// <summary>
        /// Calling this before Start runs keeps Start from playing automatically, so the screen
        /// waits for Open.
        /// </summary>
        public void Initialize(NPCBattleResultWinModel winModel)
        {
			bInitialize = true;
			
            this.winModel = winModel;
            
            Init();
        }
        	
		/// <summary>
		/// Hides every staged part so the start coroutines can reveal them one by one;
		/// contentsObject and effectOffsetObject are left as they are.
		/// </summary>
		private void Awake()
		{
			//最初は非表示にしておく
			backgroundObject.SetActive(false);
			winObject.SetActive(false);
			splashAObject.SetActive(false);
			splashBObject.SetActive(false);
			panelAObject.SetActive(false);
			panelBObject.SetActive(false);
			nextButtonsObject.SetActive(false);
			closeButtonsObject.SetActive(false);
		}
		
		private void Start()
		{
			// Without Initialize, no model is bound and the animation plays at once with the
			// serialized isDouble; unlike Open, this path does not push onto the back-key history.
			if(!bInitialize){
				TouchGuardManager.GuardBackKey(TouchGuardBackKey);
				StartCoroutine(StartAnimation());
			}
		}
		
		public void Open(){
			if(bInitialize){
				TouchGuardManager.GuardBackKey(TouchGuardBackKey);
				
				// Registers this screen so the back key reaches Back while it is open; Close pops
				// it again.
				TeldaRel.Scene.HistoryManager.PushBackableElem(this);
				StartCoroutine(StartAnimation());
			}
		}
		
		public void Close(){
			TeldaRel.Scene.HistoryManager.PopBackableElem();		
			StartCoroutine(CloseAnimation());
		}
		
		/// <summary>
		/// Back-key handler for IBackKeyAcceptable: opens the quit-application dialog rather than
		/// closing this screen.
		/// </summary>
		public void Back(){
			AlertDialog.OpenQuitApplicationDialog();
		}
		
		//初期化
		private void Init()
		{
			UISprite background = backgroundObject.GetComponent<UISprite>();
			// Starts nearly transparent before BackAnimation plays its Fadein clip.
			background.alpha = 0.01f;
			
			FirstRewardPanelController PanelA = panelAObject.GetComponent<FirstRewardPanelController>();
			SecondRewardPanelController PanelB = panelBObject.GetComponent<SecondRewardPanelController>();
			
			// Both panels are filled here, before either is shown, so the later animations only
			// reveal prepared content.
			PanelA.Initialize(winModel);
			PanelB.Initialize(winModel);
			
			isDouble  = winModel.IsRangeClear;	//ダブル
		}
		
		//スタートアニメーション
		private IEnumerator StartAnimation()
		{
            if(isDouble){
				yield return StartCoroutine(StartAnimationDoubleA());
			}
			else{
				yield return StartCoroutine(StartAnimationSingle());
			}
		}
		
		/// <summary>
		/// Second half of the range-clear flow; hides the Next button first so it is not pressed
		/// again while StartAnimationDoubleB runs.
		/// </summary>
		public void OnNextPhase()
		{
			nextButtonsObject.SetActive(false);
			StartCoroutine(StartAnimationDoubleB());	
		}
		
		
		//スタートアニメーション(単体クリア)
		private IEnumerator StartAnimationSingle()
		{
			TouchGuardManager.Guard(TouchGuardKey);			
			
			Debug.Log ("NPCBattleResultWinController::StartAnimation...Begin");			
			//リワードの表示
			panelAObject.SetActive(true);
			FirstRewardPanelController PanelA = panelAObject.GetComponent<FirstRewardPanelController>();
			
			//黒背景のフェードイン
			backgroundObject.SetActive(true);
			yield return StartCoroutine(BackAnimation());		
			
			//WINの表示
			winObject.SetActive(true);
			Landetix.GameComponent.Common.Sound.DeALAudio.Instance.Play("WarField3DSE", "Win");
			yield return StartCoroutine(WinStartAnimation());		
			
			//WINを書き込んだ感じのフラッシュ
			yield return StartCoroutine(Splash_A_Animation());		
			// Started without waiting, so the WIN offset motion overlaps the pause and the panel
			// fade-in.
			StartCoroutine(WinOffsetAnimation());
			
			yield return new WaitForSeconds(waitFaeinPanel);
			
			//リワード内容のフェードイン
			StartCoroutine(PanelA.StartAnimation());	
			
			//獲得報酬
			closeButtonsObject.SetActive(true);

			// Both guards are released here, though the panel fade-in started above may still be
			// running.
			TouchGuardManager.Unguard(TouchGuardKey);
 			TouchGuardManager.UnguardBackKey(TouchGuardBackKey); 
 			
            Debug.Log ("NPCBattleResultWinController::StartAnimation...End");
			yield return 0;
		}

		
		
		//スタートアニメーション(ダブルクリア)
		private IEnumerator StartAnimationDoubleA()
		{
			TouchGuardManager.Guard(TouchGuardKey);
			
			Debug.Log ("NPCBattleResultWinController::StartAnimationDoubleA...Begin");			
			//リワードの表示
			panelAObject.SetActive(true);
			FirstRewardPanelController PanelA = panelAObject.GetComponent<FirstRewardPanelController>();
			
			//黒背景のフェードイン
			backgroundObject.SetActive(true);
			yield return StartCoroutine(BackAnimation());		
			
			//WINの表示
			winObject.SetActive(true);
			Landetix.GameComponent.Common.Sound.DeALAudio.Instance.Play("WarField3DSE", "Win");
			yield return StartCoroutine(WinStartAnimation());		
			
			//WINを書き込んだ感じのフラッシュ
			yield return StartCoroutine(Splash_A_Animation());		
			StartCoroutine(WinOffsetAnimation());
			
			yield return new WaitForSeconds(waitFaeinPanel);
			
			//リワード内容のフェードイン
			yield return StartCoroutine(PanelA.StartAnimation());		
			
			nextButtonsObject.SetActive(true);	//「次」ボタンを表示	
			
			yield return 0;
			Debug.Log ("NPCBattleResultWinController::StartAnimationDoubleA...End");
			
			// Only the touch guard is released, so the Next button can be pressed; the back-key
			// guard stays until StartAnimationDoubleB ends.
			TouchGuardManager.Unguard(TouchGuardKey);
			
			yield return 0;
		}
		
		//スタートアニメーション(ダブルクリア)
		private IEnumerator StartAnimationDoubleB()
		{
			TouchGuardManager.Guard(TouchGuardKey);			
			
			Debug.Log ("NPCBattleResultWinController::StartAnimationDoubleB...Begin");	
			
			//パネルA,Bを用意
			FirstRewardPanelController  PanelA = panelAObject.GetComponent<FirstRewardPanelController>();
			SecondRewardPanelController PanelB = panelBObject.GetComponent<SecondRewardPanelController>();
			
			//A画面のクローズ
			Landetix.GameComponent.Common.Sound.DeALAudio.Instance.Play("CommonUISE", "Okay");
            // Waits for panel A to close fully before splash A starts fading out.
            yield return StartCoroutine(PanelA.CloseAnimation());


			//フラッシュを書き込んで「RANK UP！」を表示
			Animation anim1 = splashAObject.GetComponent<Animation>();
			// The fade-out is not awaited; after splashDeltaTime the effect and splash B overlap
			// it.
			anim1.Play("Fadeout");
			yield return new WaitForSeconds(splashDeltaTime);
			
			//エフェクト生成
			StartCoroutine(SpawnEffect());

			//RANK UP前後文字の表示
			panelBObject.SetActive(true);
			yield return StartCoroutine(Splash_B_Animation());		
			
			//リワードの表示
			StartCoroutine(PlaySE("CommonEffortSE", "RankUp", 5));	//5フレーム後に鳴らす
			
			// Started without waiting, like the rank-up sound, so the close button appears while
			// panel B still animates.
			StartCoroutine(PanelB.StartAnimation());		
	
			//獲得報酬
			closeButtonsObject.SetActive(true);
			
			Debug.Log ("NPCBattleResultWinController::StartAnimationDoubleB...End");
			
			TouchGuardManager.Unguard(TouchGuardKey);
			
			TouchGuardManager.UnguardBackKey(TouchGuardBackKey);
			
			yield return 0;
		}

		/// <summary>
		/// Plays the clip and resumes one frame at a time until the Animation stops reporting
		/// isPlaying; Splash_A_Animation and Splash_B_Animation poll the same way.
		/// </summary>
		private IEnumerator BackAnimation()
		{
			//黒背景のフェードイン
			Animation animBack = backgroundObject.GetComponent<Animation>();
			animBack.Play("Fadein");
			while(animBack.isPlaying)
			{
				yield return 0;
			}
		}
		
		private IEnumerator WinStartAnimation()
		{
			//WINの口上
			WinLetterController winLetter = winObject.GetComponent<WinLetterController>();
			// Steps the letter coroutine by hand, one MoveNext per frame, instead of handing it to
			// StartCoroutine, and finishes one frame after it is exhausted.
			IEnumerator iter = winLetter.StartAnimation();
			while(iter.MoveNext()){
				yield return 0;
			}	
			yield return 0;
		}

		private IEnumerator WinOffsetAnimation()
		{
			//WINの口上
			WinLetterController winLetter = winObject.GetComponent<WinLetterController>();
			// Same manual stepping as WinStartAnimation, applied to the offset clip.
			IEnumerator iter = winLetter.OffsetAnimation();
			while(iter.MoveNext()){
				yield return 0;
			}	
			yield return 0;
		}
		
		private IEnumerator Splash_A_Animation()
		{	
			//WINを書き込んだ感じ演出
			splashAObject.SetActive(true);
			Animation animBack = splashAObject.GetComponent<Animation>();
			animBack.Play("Fadein");
			while(animBack.isPlaying)
			{
				yield return 0;
			}
		}
		
		private IEnumerator Splash_B_Animation()
		{
			//WINから木札に変わった感じの演出
			splashBObject.SetActive(true);
			Animation animBack = splashBObject.GetComponent<Animation>();
			animBack.Play("Fadein");
			while(animBack.isPlaying)
			{
				yield return 0;
			}
		}

		private IEnumerator SpawnEffect()
		{
			// Loads the victory effect prefab and adds an instance under effectOffsetObject, so it
			// is placed relative to that anchor.
			GameObject prefabEffect = ParticlePrefabManager.LoadPrefab("Prefabs/Battle/Effects/UIEffect/fx_event_gold_victory01");
			NGUITools.AddChild(effectOffsetObject, prefabEffect);
			yield return 0;
		}
		
		//クローズアニメーション
		private IEnumerator CloseAnimation()
		{
			// Uses its own guard key, so it does not clash with the start-phase key.
			TouchGuardManager.Guard("NPCBattleResultWinController.Close");
			
			Debug.Log ("NPCBattleResultWinController::CloseAnimation...Begin");			
			
			Landetix.GameComponent.Common.Sound.DeALAudio.Instance.Play("CommonUISE", "Okay");
			//獲得報酬
			closeButtonsObject.SetActive(false);
			
			//各オブジェクトのフェードアウト
			{
				// Contents fade first and the background second; each step waits for its clip to
				// finish.
				Animation anim = contentsObject.GetComponent<Animation>();
				anim.Play("Fadeout");
				while(anim.isPlaying)
				{
					yield return 0;
				}
			}
			
			{
				Animation anim = backgroundObject.GetComponent<Animation>();
				anim.Play("Fadeout");
				while(anim.isPlaying)
				{
					yield return 0;
				}
			}
			
			yield return 0;

			//クローズボタンが押されたのでイベント通知する			
			pushCloseButton();
			
			// Unguarded before Destroy, so the close guard is not left raised once the object is
			// gone.
			TouchGuardManager.Unguard("NPCBattleResultWinController.Close");
			
            Debug.Log ("NPCBattleResultWinController::CloseAnimation...End");
			
			//オブジェクト削除
			Destroy(gameObject);
			yield return 0;
		}
		
		//指定フレーム遅らせて再生
		private IEnumerator PlaySE(string bankName, string key, int delayedFrames)
		{
			//指定フレーム後に鳴らす
			for(int i=0; i<delayedFrames; i++){
				yield return (null);
			}
			Landetix.GameComponent.Common.Sound.DeALAudio.Instance.Play(bankName, key);
		}	
	}
}
