/*
 * Shows a balloon icon over one special area of the war field and animates it through opening,
 * shrinking, growing and closing. Initialize hides every variant, places the icon above the area's
 * screen position and finds the shared SpecialAreaIconSyncController in a parent. TurnOn then
 * activates the variant that matches the area's SpecialAreaType and plays the open clip, then the
 * stay clip, then the loop clip. DecreaseIcon and IncreaseIcon shrink and restore the icon, and
 * TurnOff restores it if it is shrunk, plays the close clip and hides the variants. The loop and
 * blink clips take their phase from the sync controller, which also plays the throttled sound
 * effects, and each public call runs its callback when its animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.WarField;
using Landetix.Library;

namespace Landetix.GameComponent.WarField.Controller {

	public class SpecialAreaIconController : GameBehaviour {

		[SerializeField] GameObject positiveForUserGameObject;
		/// <summary>
		/// Each balloon variant has an M and an S AnimatedAlpha, and the Show methods set M to 1
		/// and S to 0.
		/// </summary>
		[SerializeField] AnimatedAlpha positiveForUserMAnimatedAlpha;
		[SerializeField] AnimatedAlpha positiveForUserSAnimatedAlpha;
		[SerializeField] GameObject positiveOrNegativeGameObject;
		[SerializeField] GameObject positiveOrNegativeShadowGameObject;
		[SerializeField] AnimatedAlpha positiveOrNegativeMAnimatedAlpha;
		[SerializeField] AnimatedAlpha positiveOrNegativeSAnimatedAlpha;
		[SerializeField] GameObject positiveGameObject;
		[SerializeField] Animation starIcon1Animation;
		[SerializeField] Animation starIcon2Animation;
		[SerializeField] Animation starIcon3Animation;
		/// <summary>
		/// For PositiveAtLeastAnyOne, DecreaseIcon and IncreaseIcon swap which of these two blink
		/// objects is active, and PlayTurnOffSE treats either one being active as that type.
		/// </summary>
		[SerializeField] GameObject blinkMGameObject;
		[SerializeField] GameObject blinkSGameObject;
		[SerializeField] GameObject blinkShadowGameObject;
		[SerializeField] Animation blinkAnimation;
		[SerializeField] Animation iconAnimation;//アニメーションコンポーネント

		private IArea area;
		private Transform areaTransform;
		private Camera uiCamera;
		private float iconScreenZOffset = 1.0f;//表示させたいワールド座標のz値をUIカメラから近いか方向にオフセットした値をスクリーン座標にしてきれいに表示させる。画面を縮めるとずれて見えるから
		private SpecialAreaIconSyncController specialAreaIconSyncController;
		/// <summary>
		/// The flag is set as soon as DecreaseIcon or IncreaseIcon is called, not when its
		/// animation ends, and TurnOffRoutine reads it to decide whether to enlarge the icon first.
		/// </summary>
		private bool isSmall;//縮小中かどうか


		//呼ばれるタイミング（バトル壁紙のDirectorが読まれた≒演出などが予約される、フェイズが始まる）
		public void Initialize(IArea area, Transform areaTransform, Camera uiCamera){
			// Every variant and shadow starts hidden, so after TurnOn only the objects of the
			// area's own type are shown.
			this.positiveForUserGameObject.SetActive(false);
			this.positiveOrNegativeGameObject.SetActive(false);
			this.positiveGameObject.SetActive(false);
			this.blinkMGameObject.SetActive(false);
			this.blinkSGameObject.SetActive(false);

			this.positiveOrNegativeShadowGameObject.SetActive(false);
			this.blinkShadowGameObject.SetActive(false);

			this.area = area;
			this.areaTransform = areaTransform;
			this.uiCamera = uiCamera;

			// The position is computed only here, so it uses the camera positions at
			// initialization.
			UpdateIconPosition();

			// Sibling icons share this parent controller, which keeps their loop and blink phases
			// equal.
			this.specialAreaIconSyncController = GetComponentInParent<SpecialAreaIconSyncController>();
			isSmall = false;

		}

		//呼ばれるタイミング（エリアの所有者が召喚される演出がflushされたタイミング）
		public void TurnOn(System.Action callback){
			StartCoroutine(TurnOnRoutine(callback));
		}

		//呼ばれるタイミング（エリアの所有者が入れ替わる、ターンを迎えたキャラクターがスキンをまといだすフェイズ、ターン終了フェイズ、味方リーダーのMyPhaseStartフェイズ（解除用））
		public void TurnOff(System.Action callback){
			StartCoroutine(TurnOffRoutine(callback));
		}

		public void DecreaseIcon(System.Action callback){
			StartCoroutine(DecreaseIconRoutine(callback));
			// The flag changes right away, so a TurnOff called while the shrink clip is still
			// playing already sees the icon as small.
			if(!this.isSmall){
				this.isSmall = true;
			}
			//自軍
			if(area.SpecialAreaType == SpecialAreaType.PositiveAtLeastAnyOne){
				this.blinkMGameObject.SetActive(false);
				this.blinkSGameObject.SetActive(true);
			}
		}

		public void IncreaseIcon(System.Action callback){
			StartCoroutine(IncreaseIconRoutine(callback));
			if(this.isSmall){
				this.isSmall = false;
			}
			//自軍
			if(area.SpecialAreaType == SpecialAreaType.PositiveAtLeastAnyOne){
				this.blinkMGameObject.SetActive(true);
				this.blinkSGameObject.SetActive(false);
			}
		}




		//デフォルト表示
		IEnumerator TurnOnRoutine(System.Action callback){

			//ここでIDに応じて必要なものだけ表示させるメソッドを呼ぶ
			var specialAreaType = (uint)area.SpecialAreaType;
			// Keys are the type cast to uint. A type that is not in the map shows no variant, but
			// the SE and the open animation still play.
			var specialAreaMapping = new Dictionary<uint, System.Action>{
				{(uint)SpecialAreaType.PositiveForUser, ShowPositiveForUser },
				{(uint)SpecialAreaType.PositiveOrNegative, ShowPositiveOrNegative },
				{(uint)SpecialAreaType.Positive, ShowPositive },
				{(uint)SpecialAreaType.PositiveAtLeastAnyOne, ShowPositiveAtLeastAnyOne}
			};

			if(specialAreaMapping.ContainsKey(specialAreaType)){
				specialAreaMapping[specialAreaType].Invoke();
			}

			// The sync controller drops repeats of this SE that fall within its interval, so icons
			// turning on together play it once.
			specialAreaIconSyncController.PlaySE("GachaTopSE","Portal");
				
			bool isDone = false;
			// The callback only sets a flag, and the loop below yields one frame at a time until
			// the open clip has finished.
			StartCoroutine(PlayOpenAnimationRoutine(() => {
				isDone = true;
			}));

			//YIELD WHILE
			while(!isDone){
				yield return null;
			}

			// StartLoopAnimation cross-fades from the stay clip into the loop clip over the stay
			// clip's length.
			PlayStayAnimation();
			StartLoopAnimation();

			if(callback != null){
				callback();
			}
		}

		void ShowPositiveForUser(){

			positiveForUserGameObject.SetActive(true);

			positiveForUserMAnimatedAlpha.alpha = 1.0f;
			positiveForUserSAnimatedAlpha.alpha = 0.0f;

			//decreaseはされない
			//blinkはされない
		}

		void ShowPositiveOrNegative(){

			positiveOrNegativeGameObject.SetActive(true);
			positiveOrNegativeShadowGameObject.SetActive(true);

			positiveOrNegativeMAnimatedAlpha.alpha = 1.0f;
			positiveOrNegativeSAnimatedAlpha.alpha = 0.0f;

			//decreaseはされない
			//blinkはされない
		}

		/// <summary>
		/// Each star gets a random starting phase, so the three stars do not twinkle in step.
		/// </summary>
		void ShowPositive(){
			
			positiveGameObject.SetActive(true);
			
			StartStarAnimation(starIcon1Animation);
			StartStarAnimation(starIcon2Animation);
			StartStarAnimation(starIcon3Animation);

		}

		/// <summary>
		/// This type reuses the PositiveOrNegative balloon and adds the blink objects, and
		/// PlayTurnOffSE tells the two types apart by those blink objects.
		/// </summary>
		void ShowPositiveAtLeastAnyOne(){
			
			positiveOrNegativeGameObject.SetActive(true);
			blinkMGameObject.SetActive(true);

			blinkShadowGameObject.SetActive(true);

			positiveOrNegativeMAnimatedAlpha.alpha = 1.0f;
			positiveOrNegativeSAnimatedAlpha.alpha = 0.0f;

			StartBlinkAnimation();
		}







		//デフォルト表示をしまう
		IEnumerator TurnOffRoutine(System.Action callback){

			// IncreaseIcon also restarts the loop clip at the shared phase before the close clip
			// begins.
			if(this.isSmall){
				//最大にしてからしまう
				bool isDoneIncreasing = false;
				IncreaseIcon(() => {
					isDoneIncreasing = true;
				});
				//YIELD WHILE
				while(!isDoneIncreasing){
					yield return null;
				}
			}

			// The SE is chosen before the variants are hidden, because PlayTurnOffSE decides by
			// which variant objects are still active.
			PlayTurnOffSE();

			bool isDone = false;
			StartCoroutine(PlayCloseAnimationRoutine(() => {
				isDone = true;
			}));

			//YIELD WHILE
			while(!isDone){
				yield return null;
			}

			positiveOrNegativeGameObject.SetActive(false);
			positiveForUserGameObject.SetActive(false);
			positiveGameObject.SetActive(false);
			// This lets the sync controller stop its shared tweens once the last icon has turned
			// off.
			specialAreaIconSyncController.OnAreaTypeIconTurnedOff();

			if(callback != null){
				callback();
			}
		}






		//小さくする
		IEnumerator DecreaseIconRoutine(System.Action callback){

			bool isDone = false;
			StartCoroutine(PlaySmallAnimationRoutine(() => {
				isDone = true;
			}));
			
			//YIELD WHILE
			while(!isDone){
				yield return null;
			}

			if(callback != null){
				callback();
			}
		}





		//大きくする
		IEnumerator IncreaseIconRoutine(System.Action callback){
			bool isDone = false;
			StartCoroutine(PlayBigAnimationRoutine(() => {
				isDone = true;
			}));
			
			//YIELD WHILE
			while(!isDone){
				yield return null;
			}

			// After the big clip the loop restarts at the shared ReferenceTime, so this icon
			// matches its siblings again.
			StartLoopAnimation();

			if(callback != null){
				callback();
			}
		}
		
		//アイコンの中心のx,y
		void UpdateIconPosition(){

			//表示させたいワールド座標のz値をUIカメラから近いか方向にオフセットした値をスクリーン座標にしてきれいに表示させる。画面を縮めるとずれて見えるから
			Vector3 tmp = areaTransform.position;
			// The area's world position is projected to screen pixels by the main camera. Its
			// depth is then replaced with iconScreenZOffset, and uiCamera turns it back into a
			// world point at that fixed distance. For example, an area at pixel (400, 300) gives
			// the UI-world point under that pixel 1 unit in front of the UI camera. The icon is
			// then raised 30 units in local space.
			tmp = Camera.main.WorldToScreenPoint(tmp);
			tmp.z = iconScreenZOffset;
			tmp = uiCamera.ScreenToWorldPoint(tmp);

			this.transform.position = tmp;

			Vector3 tmp2 = this.transform.localPosition;

			tmp2.y += 30f;

			this.transform.localPosition = tmp2;
		}

		void StartLoopAnimation(){
			var clipName = "BalloonIconLoop";

			// Only the first call starts the shared tween, and later calls only add to its
			// counter.
			specialAreaIconSyncController.StartAnimation(
				iconAnimation[clipName].length
			);

			// Starting at the shared ReferenceTime puts a newly opened icon in phase with the
			// icons that are already looping.
			iconAnimation[clipName].normalizedTime = specialAreaIconSyncController.ReferenceTime;
			iconAnimation.CrossFade(clipName,iconAnimation["BalloonIconStay"].length);
		}

		void StartStarAnimation(Animation starIconAnimation){
			var clipName = "Star";

			// This returns a float from 0 to 1 inclusive, which is used as the normalized start
			// point of the Star clip.
			var randomTime = Random.Range(0.0f,1.0f);
			starIconAnimation[clipName].normalizedTime = randomTime;
			starIconAnimation.Play(clipName);
		}

		void StartBlinkAnimation(){
			var clipName = "BalloonIconBlink";

			// Layer 1 gives the blink clip priority over layer-0 clips on the same Animation
			// component.
			blinkAnimation[clipName].layer = 1;

			specialAreaIconSyncController.StartBlinkAnimation(
				blinkAnimation[clipName].length
			);

			// Starting at the shared ReferenceBlinkTime keeps this icon's blink in step with the
			// others.
			blinkAnimation[clipName].normalizedTime = specialAreaIconSyncController.ReferenceBlinkTime;
			blinkAnimation.Play(clipName);
		}



		IEnumerator PlayOpenAnimationRoutine(System.Action callback){
			var clipName = "BalloonIconOpen";
			iconAnimation.Play(clipName);
			// The wait also ends if the Animation component is disabled, so the callback still
			// runs in that case.
			while(iconAnimation.enabled && iconAnimation.IsPlaying(clipName)){
				yield return null;
			}

			callback();
		}

		IEnumerator PlayCloseAnimationRoutine(System.Action callback){
			var clipName = "BalloonIconClose";
			// A cross-fade is used here, so the close clip blends in from whatever clip is playing
			// instead of cutting.
			iconAnimation.CrossFade(clipName,0.13333334f);
			while(iconAnimation.enabled && iconAnimation.IsPlaying(clipName)){
				yield return null;
			}

			callback();
		}


		IEnumerator PlaySmallAnimationRoutine(System.Action callback){

			var clipName = "BalloonIconSmall";

			iconAnimation.Play(clipName);

			while(iconAnimation.enabled && iconAnimation.IsPlaying(clipName)){
				yield return null;
			}

			iconAnimation.SampleEnd(clipName);

			callback();

		}

		IEnumerator PlayBigAnimationRoutine(System.Action callback){

			var clipName = "BalloonIconBig";

			iconAnimation.Play(clipName);
			
			while(iconAnimation.enabled && iconAnimation.IsPlaying(clipName)){
				yield return null;
			}

			callback();

		}

		void PlayStayAnimation(){
			var clipName = "BalloonIconStay";
			iconAnimation.Play(clipName);
		}


		void LateUpdate(){
			// The loop clip's phase is overwritten every frame with the shared value, so all icons
			// stay in sync even across phase changes.
			iconAnimation["BalloonIconLoop"].normalizedTime = specialAreaIconSyncController.ReferenceTime;
		}

		void PlayTurnOffSE(){
			string seBank, seEvent;

			var isPositiveForUser = this.positiveForUserGameObject.activeSelf;
			var isPositiveOrNegative = this.positiveOrNegativeGameObject.activeSelf;
			var isPositive = this.positiveGameObject.activeSelf;
			var isPositiveAtLeastAnyOne = this.blinkMGameObject.activeSelf || blinkSGameObject.activeSelf;

			// The checks run in order: PositiveForUser first, then PositiveOrNegative without
			// blink, then Positive, then PositiveOrNegative with blink. For example,
			// PositiveAtLeastAnyOne has both the balloon and blinkM active, so it fails the second
			// check and reaches the fourth, RareCharacterAppear. With nothing active, no SE plays.
			if(isPositiveForUser){
				seBank = "CommonUISE";
				seEvent = "Select_Important";
			}else if(isPositiveOrNegative && !isPositiveAtLeastAnyOne){
				seBank = "GachaCutSE";
				seEvent = "NormalCharacterAppear";
			}else if(isPositive){
				seBank = "CharacterReinforceSE";
				seEvent = "ReinforceSuccess_Normal";
			}else if(isPositiveOrNegative && isPositiveAtLeastAnyOne){
				seBank = "GachaCutSE";
				seEvent = "RareCharacterAppear";
			}else{
				return;
			}

			specialAreaIconSyncController.PlaySE(seBank,seEvent);
		}
	}
}
