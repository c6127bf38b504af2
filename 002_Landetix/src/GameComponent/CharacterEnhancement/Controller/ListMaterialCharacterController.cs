/*
 * Runs one numbered material slot on the enhancement screen. It shares its GameObject with a
 * ListUserCharacterController. In Awake it subscribes to that controller's set, initialized and
 * view-updated events, and answers them by replaying an animation take and refreshing the
 * background and frame sprites. GetInitializer supplies the slot index, level and TimeLine, which
 * the label and blink timing read. Input calls are re-raised as this class's events with the slot
 * as sender. A material luck value shows a blinking label whose phase is aligned to the shared
 * TimeLine base time, so that several lit cards blink in step.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.CharacterEnhancement.Controller;
using System;
using Landetix.Model.Animation;
using Landetix.GameComponent.Common.UI;
using Landetix.Library;
using MateAnimatorExt;
using Landetix.GameComponent.Character.Controller;
using Landetix.Model.Character;

namespace Landetix.GameComponent.CharacterEnhancement.Controller
{
	/// <summary>
	/// Unity adds a ListUserCharacterController alongside this component, so the GetComponent call
	/// in Awake finds one.
	/// </summary>
	[RequireComponent(typeof(ListUserCharacterController))]
	public class ListMaterialCharacterController : GameBehaviour {
		#region Inspector Settings

		[SerializeField]
		private UILabel levelLabel;

		[SerializeField]
		private UISprite notSelectedSprite;
		
		[SerializeField]
		private UISprite backgroundSprite;

		[SerializeField]
		private UISprite frameSprite;

		[SerializeField]
		private GameObject materialLuckGameObject;
		
		[SerializeField]
		private UILabel materialLuckLabel;
		
		[SerializeField]
		private string materialLuckBlinkAnimationName = "MaterialLuckBlink";
		
		[SerializeField]
		private AnimatorData mainAnimation;
		
		#endregion
		
		/// <summary>
		/// Supplies BaseTime, the common anchor for the blink phase. It is assigned only in
		/// GetInitializer.
		/// </summary>
		private TimeLine timeLine;
		
		/// <summary>
		/// Backing field for MaterialLuck. Null hides the luck display.
		/// </summary>
		private uint? materialLuck;
		private ListUserCharacterController listCharacterController;
		/// <summary>
		/// The character last handled by OnUserCharacterSet, compared by InstanceID so the same
		/// card does not replay its animation.
		/// </summary>
		private IUserCharacter lastSetUserCharacter;
		
		// ===================================== //
		// 独自プロパティ //

		/// <summary>
		/// 素材カードの位置．左から0，1，2でIndexが設定される．
		/// </summary>
		/// <value>The material index.</value>
		public byte MaterialIndex {
			get;
			private set;
		}

		/// <summary>
		/// 素材を選択しているとき，素材カードの下に表示されるカード自体の情報
		/// </summary>
		public uint? Level {
			get;
			private set;
		}


		/// <summary>
		/// 合成運
		/// </summary>
		public uint? MaterialLuck {
			get { return materialLuck; }
			// Every assignment refreshes the display, even with an unchanged value. That restarts
			// the blink and re-syncs its phase.
			set {
				this.materialLuck = value;
				UpdateMaterialLuck();
			}
		}
		
		// ===================================== //
		// イベント
		
		public event Action<ListMaterialCharacterController, bool> Press = (a, b) => {};
		/// <summary>
		/// Like Press above, each event starts with an empty handler, so the On* methods can raise
		/// it without a null check.
		/// </summary>
		public event Action<ListMaterialCharacterController> Tapped = a => {};
		public event Action<ListMaterialCharacterController> LongTapped = a => {};
		public event Action<ListMaterialCharacterController> BeginSwipe = a => {};
		public event Action<ListMaterialCharacterController, Vector2> Dragging = (a, b) => {};

		// ===================================== //
		// MonoBehaviourのオーバーライド関数 //
		void Awake() {
			listCharacterController = gameObject.GetComponent<ListUserCharacterController>();
			listCharacterController.UserCharacterSet += OnUserCharacterSet;
			listCharacterController.Initialized    += OnInitialized;
			listCharacterController.ViewUpdated    += OnViewUpdated;
		}
		
		// ===================================== //
		// 初期化 //

		/// <summary>
		/// ゲームが開始する前に呼ばれるメソッド．何も設定されていないので，こちらで設定する．
		/// </summary>
		/// <param name="level">The level of character. Null if this card is nothing.</param>
		/// <param name="materialIndex">The index of the fodder list : 0 to 2.</param>
		public IEnumerator GetInitializer(byte materialIndex, uint? level, TimeLine timeLine) {
			// セット
			this.MaterialIndex = materialIndex;
			this.Level = level;
			this.timeLine = timeLine;

			// Brings the labels and sprites in line with the values just stored. The luck display
			// is shown or hidden per the current MaterialLuck.
			UpdateLevelLabel();
			UpdateBackgroundSprite();
			UpdateFrameSprite();
			UpdateMaterialLuck();
			
			// Nothing is yielded, so the first MoveNext runs the whole initializer.
			yield break;
		}
		
		// ===================================== //
		// イベント関数 //
		
		public void OnTap() {
			Tapped(this);
		}
		
		public void OnLongTap() {
			LongTapped(this);
		}
		
		public void OnBeginSwipe() {
			BeginSwipe(this);
		}
		
		public void OnDragging(Vector2 delta) {
			Dragging(this, delta);
		}
		
		public void OnPress(bool isDown) {
			Press(this, isDown);
		}

		// メインアニメーション //
		
		private enum MainAnimationTake {
			/// <summary>
			/// Take names reach the animator through ToString(), so each member name must match a
			/// take name in mainAnimation.
			/// </summary>
			Original,
			CharacterSelectedFromNone,
		}
		
		private void PlayMainAnimation(MainAnimationTake take) {
			if (mainAnimation == null) {
				return;
			}
			
			// Stopping first and then playing from time 0 restarts the take from its beginning,
			// even if it is already running.
			mainAnimation.Stop();
			mainAnimation.PlayAtTime(take.ToString(), 0f, false);
		}

		// ===================================== //
		// イベント

		void OnInitialized() {
			// Handles initialization as a character set with the current character, so the first
			// card goes through the same animation and background path.
			OnUserCharacterSet(listCharacterController.UserCharacter);
		}

		void OnViewUpdated() {
			UpdateBackgroundSprite();
			UpdateFrameSprite();
		}
		
		
		/// <summary>
		/// こいつを再設定（よばれる順番は setInitializer の後）
		/// </summary>
		/// <param name="userCharacter">User character.</param>
		void OnUserCharacterSet(IUserCharacter userCharacter) {
			// When the InstanceID matches, no animation replays and the background is not
			// refreshed. Null followed by null fails the first check and replays Original each
			// time.
			if (lastSetUserCharacter != null && userCharacter != null && lastSetUserCharacter.InstanceID == userCharacter.InstanceID) {
				// 前回の値と同じなので何もする必要が無い。
				// 素材選択画面→戻るボタン及びエンハンス結果での素材セット時に前回の値と同じになるため。
				return;
			}
			
			lastSetUserCharacter = userCharacter;

			if (userCharacter == null) {
				PlayMainAnimation(MainAnimationTake.Original);
			} else {
				PlayMainAnimation(MainAnimationTake.CharacterSelectedFromNone);
			}

			// 背景を更新する
			UpdateBackgroundSprite();
		}

		// ===================================== //
		// 更新 //

		private void UpdateLevelLabel() {
			// For example, Level 12 gives "Lv.12", and a null Level gives an empty label.
			levelLabel.text = Level.HasValue ?
				string.Format("Lv.{0}", Level.Value) :
					string.Empty;
		}
		
		private void UpdateBackgroundSprite() {
			backgroundSprite.spriteName = GetBackgroundSpriteName();
		}

		private void UpdateFrameSprite() {
			frameSprite.spriteName = GetFrameSpriteName();
		}

		string GetBackgroundSpriteName() {
			// The background depends on whether the underlying controller holds a character, not
			// on Level.
			if (listCharacterController.UserCharacter == null) {
				// 選択していない
				return "CharacterBackgroundSNotSelected";
			} else {
				// 選択している
				return "CharacterBackgroundS";
			}
		}

		string GetFrameSpriteName() {
			// The same frame name is used in every state.
			return "CharacterFrameS2";
		}

		private void UpdateMaterialLuck() {
			if (MaterialLuck.HasValue) {
				// とりあえず発光させている
				NGUITools.SetActive(materialLuckGameObject, true);
				materialLuckLabel.text = string.Format("{0}", MaterialLuck.Value);
				// PingPong makes the clip run forward then backward continuously, giving a steady
				// blink.
				materialLuckGameObject.GetComponent<Animation>()[materialLuckBlinkAnimationName].wrapMode = WrapMode.PingPong;
				materialLuckGameObject.GetComponent<Animation>().Play(materialLuckBlinkAnimationName);
				// StartCoroutine needs an active GameObject. An inactive card skips the phase sync
				// and keeps the phase Play gave it.
				if (gameObject.activeInHierarchy) {
					StartCoroutine(GetSyncBlinkAnimationRoutine());
				}
			} else {
				// 無効にする
				NGUITools.SetActive(materialLuckGameObject, false);
			}
		}

		/// <summary>
		/// 二つ以上の光っているカードタイルを合わせるのに使われる
		/// </summary>
		/// <returns>The blink animation time.</returns>
		private float GetBlinkAnimationTime() {
			// Worked example: Time.time 10.5, BaseTime 2.0 and clip length 1.5 give 8.5 % 1.5 =
			// 1.0. Every card using the same BaseTime lands on the same point of the clip.
			return (Time.time - timeLine.BaseTime) % materialLuckGameObject.GetComponent<Animation>()[materialLuckBlinkAnimationName].length;
		}

		/// <summary>
		/// 二つ以上の光っているカードタイルを合わせるのに使われる Coroutine。
		/// </summary>
		/// <returns>The blink animation sync routine.</returns>
		private IEnumerator GetSyncBlinkAnimationRoutine() {
			// Waits until the end of the current frame, then overrides the clip time that Play
			// set.
			yield return new WaitForEndOfFrame();
			materialLuckGameObject.GetComponent<Animation>()[materialLuckBlinkAnimationName].time = GetBlinkAnimationTime();
		}
		
	}
}
