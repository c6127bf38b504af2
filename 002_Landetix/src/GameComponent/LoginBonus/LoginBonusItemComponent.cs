/*
 * Shows one login bonus item cell and optionally animates its "received" stamp. Initialize spawns
 * an item icon under this object, writes the count label and stores the received status, and
 * setupReceivedIcon switches the frame, shadow and stamp to match that status, or hides the whole
 * cell. PlayAnimation runs the stamp coroutine only for JustReceived; for any other status it
 * calls the callback at once. The coroutine waits for a sound bank, pauses half a second and then
 * plays the stamp clip. SkipAnimation raises a flag that the coroutine polls so it can end early,
 * still calling the callback once. Initialize or InitializeCantReceive has to run before
 * PlayAnimation or SkipAnimation, since both read the stored status.
 */
using System;
using System.Collections;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.Inventory;
using Landetix.Model.LoginBonus;
using UnityEngine;

namespace Landetix.GameComponent.LoginBonus
{

	/// <summary>
	/// 一つのアイテムのログインボーナスを表示するコンポーネント
	/// </summary>
	public class LoginBonusItemComponent : GameBehaviour {
		[SerializeField]
		private GameObject itemIconPrefab;
		
		[SerializeField]
		private GameObject justReceivedFrame;
		
		[SerializeField]
		private GameObject receivedStamp;
		
		[SerializeField]
		private UILabel countLabel;
		
		[SerializeField]
		private Animation stampAnimation;
		
		[SerializeField]
		private GameObject shadow;
		
		private GameObject itemIconGo;
		
		private ReceivedType receivedStatus;
		
		private uint count;
		
		private ItemIcon itemIcon;
		
		/// <summary>
		/// Clip name used to play, poll and fast-forward the stamp, so it must match a clip on
		/// stampAnimation.
		/// </summary>
		private const string stampReceivedIn = "StampReceivedIn";

		/// <summary>
		/// Set only by SkipAnimation and never reset, so once it is raised, any later run of the
		/// coroutine on this component ends at its first skip check.
		/// </summary>
		private bool skipAnimation = false;
	
		/// <summary>
		/// このコンポーネントを生成したときに呼ぶべきメソッド
		/// </summary>
		/// <param name="itemModel">Item model.</param>
		/// <param name="count">Count.</param>
		/// <param name="receivedType">Received status.</param>
		/// <param name="scaleType">Scale type.</param>
		public void Initialize(IItem itemModel, uint count, ReceivedType receivedType, ItemIcon.ScaleType scaleType) {
			//アイテムアイコンの生成
			itemIconGo = NGUITools.AddChild(this.gameObject, itemIconPrefab);
			// The prefab must carry an ItemIcon component, or the calls below fail on null.
			itemIcon = itemIconGo.GetComponent<ItemIcon>();
			//スケールの設定
			itemIcon.SetScale(scaleType);
			itemIcon.Initialize(itemModel, ItemIcon.ShowType.Opend);
			
			//個数の設定
			this.count = count;
			// For example, a count of 3 is shown as "×3".
			this.countLabel.text = String.Format("×{0}", count);
			// Stored so that PlayAnimation and SkipAnimation can later decide whether there is a
			// stamp to animate.
			this.receivedStatus = receivedType;
			
			//受け取り状態に応じたアイコンの設定
			setupReceivedIcon();
		}
		
		/// <summary>
		/// このコンポーネントを生成したときに呼ぶべきメソッド(受け取れないログインボーナスの場合に呼ぶ)
		/// </summary>
		public void InitializeCantReceive() {
			// No icon or count is created here, because the switch below deactivates the whole
			// cell.
			this.receivedStatus = ReceivedType.CantReceive;
			setupReceivedIcon();
		}
		
		/// <summary>
		/// 受け取り状態に応じたアイコンのセットアップを行います
		/// </summary>
		private void setupReceivedIcon() {
			switch (receivedStatus) {
			//今日の受け取り時
			case ReceivedType.JustReceived:
				// The stamp stays hidden for today's item so that the stamp animation can reveal
				// it.
				justReceivedFrame.SetActive(true);
				shadow.SetActive(true);
				receivedStamp.SetActive(false);
				break;
			//受け取り済み
			case ReceivedType.Received:
				justReceivedFrame.SetActive(false);
				shadow.SetActive(true);
				receivedStamp.SetActive(true);
				break;
			//未受領
			case ReceivedType.UnReceived:
				justReceivedFrame.SetActive(false);
				shadow.SetActive(false);
				receivedStamp.SetActive(false);
				break;
			//受け取れない
			case ReceivedType.CantReceive:
				// The whole cell is hidden instead of toggling its parts.
				this.gameObject.SetActive(false);
				break;
				
			//不正なパターンだった時は、未受領時と同様の状態にする
			default:
				justReceivedFrame.SetActive(false);
				shadow.SetActive(false);
				receivedStamp.SetActive(false);
				break;
			}
		}

		/// <summary>
		/// スタンプの捺印アニメーションを再生する。
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// アニメーション再生後に呼ぶコールバック
		public void PlayAnimation(Action callback) {
			//スタンプの捺印アニメーションを再生する状態以外はそのまま終了させます。
			if (receivedStatus != ReceivedType.JustReceived) {
				// Fired even with no animation so that callers that chain items still move on.
				if (callback != null) {
					callback();
				}
				return;
			}
			StartCoroutine(PlayAnimationEnumerator(callback));
		}
		
		/// <summary>
		/// スタンプの捺印アニメーションを再生するコルーチン
		/// </summary>
		/// <returns>The animation enumerator.</returns>
		/// <param name="callback">Callback.</param>
		/// アニメーション再生後に呼ぶコールバック
		private IEnumerator PlayAnimationEnumerator(Action callback) {

		// Timing starts only after the bank reports loaded, and the skip flag is not checked while
		// waiting for it.
		DeALAudio.Instance.LoadBank("Common3DSE");
		while (!DeALAudio.Instance.IsBankLoaded("Common3DSE")) {
			yield return 0;
		}

		// The wait is stepped by hand so the skip flag can be checked, but that check happens
		// once, before the 0.5 s WaitForSeconds is handed to Unity. A skip during the wait is
		// noticed in the playback loop below.
		IEnumerator waitForSeconds = WaitForSecondsEnumerator(0.5f);

		while(waitForSeconds.MoveNext()){
			if (skipAnimation) {
				if (callback != null) {
					callback();
				}
				yield break;		
			}
			yield return waitForSeconds.Current;
		}


		// The stamp becomes visible just before its clip starts.
		receivedStamp.SetActive(true);
		stampAnimation.Play(stampReceivedIn);
		
		// Polled once per frame; on a skip the callback fires here and the coroutine ends, so the
		// final callback below is not reached.
		while(stampAnimation.IsPlaying(stampReceivedIn)){
			if (skipAnimation) {
				if (callback != null) {
					callback();
				}
				yield break;
			}
			yield return null;			
		}
		if (callback != null) {
			callback();
		}		
		yield break;		
		}
		
		/// <summary>
		/// 指定した秒数待つコルーチンを作る
		/// </summary>
		/// <returns>待機後に再生されるコルーチン</returns>
		/// <param name="seconds">秒数。</param>
		private IEnumerator WaitForSecondsEnumerator(float seconds) {
			yield return new WaitForSeconds(seconds);
			yield break;
		}
		
		/// <summary>
		/// このアイテムのアニメーションをスキップする
		/// </summary>
		public void SkipAnimation() {
			// Other statuses have no stamp animation, so the call is ignored.
			if (receivedStatus != ReceivedType.JustReceived) {
				return;
			}
		
			skipAnimation = true;
			receivedStamp.SetActive(true);
			// Setting the clip time to its length jumps the animation to its last frame, so the
			// stamp shows its final pose.
			stampAnimation[stampReceivedIn].time = stampAnimation.GetClip(stampReceivedIn).length;
		}
	}
}
