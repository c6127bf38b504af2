/*
 * Runs the NPC battle scene's UI layer: the Initialize coroutine finds the dimmer, unit-status and
 * area-icon roots under this object, then starts the unit-status and HUD sub-controllers with the
 * battle controller it receives. Initialize must finish before the other methods run, because they
 * read the fields it fills. Input locking keeps two separate flags. The general lock also
 * registers touch, NGUI and back-key guards with TouchGuardManager under one shared key; the
 * displacement lock raises CancelDisplacementInput. The footer and dimmer methods start coroutines
 * on this behaviour and call their callbacks only after the work they wait on completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// NPC対戦シーン用UIルートコントローラクラス
	/// </summary>
	public class UIRootController : GameBehaviour
	{
		#region List Event

		/// <summary>
		/// Starts with an empty delegate so OnDestroy can invoke it with no null check even when
		/// nothing has subscribed.
		/// </summary>
		private event Action destroy = delegate () { };

		#endregion



		/// <summary>
		/// 表示・非表示切り替え用のダイマー
		/// </summary>
		private UIWidget dimmerWidget;

		/// <summary>
		/// 対戦シーン用コントローラ
		/// </summary>
		private WarFieldController warFieldController;

		/// <summary>
		/// ユニットステータスルート
		/// </summary>
		private GameObject unitStatusRoot;

		/// <summary>
		/// エリアタイプアイコンルート
		/// </summary>
		private GameObject areaTypeIconRoot;

		/// <summary>
		/// ユニットステータスコントローラ
		/// </summary>
		public NPCUnitStatusController NPCUnitStatusController { get; private set; }

		/// <summary>
		/// ユニット表示スライド状態
		/// </summary>
		public bool IsFooterVisible { get; private set; }

		/// <summary>
		/// HUDコントローラー
		/// </summary>
		public NPCHudController NPCHudController { get; private set; }


		/// <summary>
		/// 入力ロック状態
		/// </summary>
		private bool isInputLocked;

		/// <summary>
		/// 移動確定待ちかどうかのフラグ
		/// </summary>
		private bool isDisplacementInputLocked;

		/// <summary>
		/// 移動確定待ち状態かどうかを取得
		/// </summary>
		public bool IsDisplacementInputLocked
		{
			get { return isDisplacementInputLocked; }
		}

		/// <summary>
		/// 何らかの入力ロック状態かどうかを取得
		/// </summary>
		public bool IsInputLocked
		{
			// Either flag alone makes this true; for example, after UnlockInput it stays true
			// while a displacement lock is still held.
			get { return isInputLocked || isDisplacementInputLocked; }
		}

		/// <summary>
		/// 初期化済みか
		/// </summary>
		private bool initialized;

		/// <summary>
		/// 移動確定キャンセル処理
		/// </summary>
		public event Action CancelDisplacementInput = delegate () { };

		/// <summary>
		/// デストロイ
		/// </summary>
		void OnDestroy()
		{
			destroy();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="warFieldController">戦闘シーンの対戦管理コントローラ</param>
		public IEnumerator Initialize(WarFieldController warFieldController)
		{
			// The flag is set only after the last yield, so a second call that starts while the
			// first is still running also gets past this check.
			if(initialized)
			{
				yield break;
			}

			IsFooterVisible = false;

			// ダイマー取得
			dimmerWidget = transform.FindChild("DimmerRoot").GetComponent<UIWidget>();
			// 表示を非表示に
			TweenAlpha.Begin(dimmerWidget.gameObject, 0f, 0f);

			// ユニットステータスルート・エリアタイプアイコンルート取得
			unitStatusRoot = transform.FindChild("UnitStatusRoot").gameObject;
			// Transform.FindChild returns null for a missing child, so a missing root makes the
			// .gameObject access throw and ends the coroutine before initialized is set.
			areaTypeIconRoot = transform.FindChild("AreaTypeIconRoot").gameObject;

			this.warFieldController = warFieldController;

			// ユニット情報を辞書化
			Model.IPlayer player = this.warFieldController.WarField.GetPlayerBySide(Model.WarFieldSide.User);
			List<Model.IUnit> units = player.Deck.Units;
			Dictionary<byte, Model.IUnit> unitByUnitID = new Dictionary<byte, Model.IUnit>();
			units.ForEach(unit => unitByUnitID.Add(unit.UnitID, unit));

			//ユニットステータスビュー
			yield return null;
			// Runs one frame after the yield above. GetComponentInChildren skips inactive objects
			// by default, so the status controller must be active here; otherwise it returns null
			// and the next line throws.
			this.NPCUnitStatusController = this.GetComponentInChildren<NPCUnitStatusController>();
			this.NPCUnitStatusController.Initialize(warFieldController);

            //HUD
            this.NPCHudController = this.GetComponentInChildren<NPCHudController>();
            // The HUD controller is set up in the same frame as the status controller, with the
            // same battle controller.
            this.NPCHudController.Initalize(warFieldController);

			yield return null;
			// Deactivated one frame after both sub-controllers are initialized, so the status view
			// starts hidden.
			this.NPCUnitStatusController.gameObject.SetActive(false);

			// 初期化済み
			initialized = true;
			yield break;
		}

		/// <summary>
		/// 入力ロック
		/// </summary>
		public void LockInput()
		{
			// The flag is set before the guards are registered, so IsInputLocked reports true at
			// once.
			isInputLocked = true;

			// UnlockInput passes this same literal, so the two strings must stay identical or the
			// guards added here are never released.
			string uniqueKey = "WarFieldUI";

			// Each Guard call runs only when its key is not yet registered, so calling LockInput
			// twice still registers each guard once.
			if(!Common.TouchGuardManager.ContainsNGUIKey(uniqueKey))
			{
				Common.TouchGuardManager.GuardNGUI(uniqueKey);
			}
			if(!Common.TouchGuardManager.ContainsBackKeyKey(uniqueKey))
			{
				Common.TouchGuardManager.GuardBackKey(uniqueKey);
			}
			if(!Common.TouchGuardManager.ContainsTouchManagerKey(uniqueKey))
			{
				Common.TouchGuardManager.GuardTouchManager(uniqueKey);
			}
		}

		/// <summary>
		/// 入力ロック解除
		/// </summary>
		public void UnlockInput()
		{
			// Clears only the general lock; a pending displacement lock still makes IsInputLocked
			// true.
			isInputLocked = false;

			// パネルが幾つかUnguardするかしないかを見極めたProcessは
			// TouchGuardManagerの中におく
			Common.TouchGuardManager.UnguardAllIfNecessary("WarFieldUI");
		}

		/// <summary>
		/// 移動確定待ち
		/// </summary>
		public void LockDisplacementInput()
		{
			isDisplacementInputLocked = true;
			// Subscribers run synchronously after the flag is set, so they see
			// IsDisplacementInputLocked and IsInputLocked as true.
			this.CancelDisplacementInput();
		}

		/// <summary>
		/// 移動確定待ち解除
		/// </summary>
		public void UnlockDisplacementInput()
		{
			// Changes no guards and raises no event; only the flag is cleared.
			isDisplacementInputLocked = false;
		}

		/// <summary>
		/// UI表示
		/// </summary>
		public void ShowHud(Action callback = null)
		{
			// Unity stops coroutines started here when this object is destroyed or deactivated.
			StartCoroutine(this.ShowHudRoutine(callback));
		}

		/// <summary>
		/// UI表示コルーチン
		/// </summary>
		private IEnumerator ShowHudRoutine(Action callback)
		{
			if(callback != null)
			{
				// StartCoroutine runs the routine up to its first yield at once, so this callback
				// fires before ShowHud returns.
				callback();
			}

			yield return null;
		}

		/// <summary>
		/// UI非表示
		/// </summary>
		public void HideHud(Action callback = null)
		{
			// The routine has no yield before calling back, so the callback runs before HideHud
			// returns.
			StartCoroutine(this.HideHudRoutine(callback));
		}

		/// <summary>
		/// UI非表示コルーチン
		/// </summary>
		private IEnumerator HideHudRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// フッター（出撃・AUTO・AUTOキャンセルボタン領域）を表示
		/// </summary>
		public void ShowButtons(Action callback = null)
		{
			// The routine finishes within this StartCoroutine call, so the footer and HUD show
			// requests are made before the atlas swap below.
			StartCoroutine(this.ShowButtonsRoutine(callback));
            var cityInformationBar = Hud.HudManager.Footer.gameObject.GetComponentInChildren<Landetix.GameComponent.Hud.CityInformationBar> ();
            // The swap is skipped when no active CityInformationBar is under the footer or the HUD
            // has no main atlas.
            if (cityInformationBar != null && this.NPCHudController.MainAtlas != null)
            {
                cityInformationBar.ChangeBackgroundAtlas(this.NPCHudController.MainAtlas);
            }
		}

		/// <summary>
		/// フッター（出撃・AUTO・AUTOキャンセルボタン領域）を表示コルーチン
		/// </summary>
		private IEnumerator ShowButtonsRoutine(Action callback)
		{
            Hud.HudManager.ShowFooter(Hud.HudMode.NPCWarField, false);

            // Passes no callback, so nothing here waits for the HUD show to complete.
            this.NPCHudController.ShowHud(null);

			// Runs right after both show requests, without waiting for them to report completion,
			// unlike HideButtonsRoutine.
			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// フッター（出撃・AUTO・AUTOキャンセルボタン領域）を非表示
		/// </summary>
		public void HideButtons(Action callback = null)
		{
			StartCoroutine(this.HideButtonsRoutine(callback));
		}

		/// <summary>
		/// フッター（出撃・AUTO・AUTOキャンセルボタン領域）を非表示コルーチン
		/// </summary>
		private IEnumerator HideButtonsRoutine(Action callback)
		{
            // Counts outstanding hides. Each increment comes before its call, so a callback that
            // fires synchronously cannot bring the count to zero early. Trace: 0→1, HideFooter;
            // 1→2, HideHud; each completion subtracts 1, and the loop exits at 0.
            var waitCount = 0;
			waitCount++;
            Hud.HudManager.HideFooter(() =>
			{
                waitCount--;
            }, false);
			waitCount++;
            this.NPCHudController.HideHud(() => {
                waitCount--;
            });
        
            // Checked once per frame. If either completion callback never fires, the loop never
            // ends and the callback below never runs.
            while(waitCount > 0)
			{
				yield return null;
			}

			if(callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// ボタン有効化
		/// </summary>
		public void EnableButtons()
		{
		}

		/// <summary>
		/// ボタン非活性化
		/// </summary>
		public void DisableButtons()
		{
		}

		/// <summary>
		/// AUTO許可ボタン（OFF)を表示
		/// </summary>
		public void ShowAutoOnButton(Action callback = null)
		{
			StartCoroutine(this.ShowAutoOnButtonRoutine(callback));
		}

		/// <summary>
		/// AUTO許可ボタン（OFF）を表示
		/// </summary>
		private IEnumerator ShowAutoOnButtonRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// AUTO許可ボタン（OFF）を非表示
		/// </summary>
		public void HideAutoOnButton(Action callback)
		{
			// Unlike the Show variant, callback has no default value, so callers must pass an
			// argument, though the routine still accepts null.
			StartCoroutine(this.HideAutoOnButtonRoutine(callback));
		}

		/// <summary>
		/// AUTO許可ボタン（OFF）を非表示コルーチン
		/// </summary>
		private IEnumerator HideAutoOnButtonRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}
		/// <summary>
		/// AUTO禁止ボタンを表示
		/// </summary>
		public void ShowAutoOffButton(Action callback = null)
		{
			StartCoroutine(this.ShowAutoOffButtonRoutine(callback));
		}

		/// <summary>
		/// AUTO禁止ボタンを表示
		/// </summary>
		private IEnumerator ShowAutoOffButtonRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// AUTO禁止ボタンを非表示
		/// </summary>
		public void HideAutoOffButton(Action callback)
		{
			StartCoroutine(this.HideAutoOffButtonRoutine(callback));
		}

		/// <summary>
		/// AUTO禁止ボタンを非表示コルーチン
		/// </summary>
		private IEnumerator HideAutoOffButtonRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}
		/// <summary>
		/// AUTO許可ボタン（OFF）を有効化
		/// </summary>
		public void EnableAutoOnButton()
		{
		}

		/// <summary>
		/// AUTO許可ボタン（OFF）を無効化
		/// </summary>
		public void DisableAutoOnButton()
		{
		}

		/// <summary>
		/// AUTO禁止ボタンを有効化
		/// </summary>
		public void EnableAutoOffButton()
		{
		}

		/// <summary>
		/// AUTO禁止ボタンを無効化
		/// </summary>
		public void DisableAutoOffButton()
		{
		}

		/// <summary>
		/// ユニットボタンを表示
		/// </summary>
		public void ShowUnitButtons(Action callback)
		{
			// The callback parameter is required here too, but null is accepted and skipped.
			StartCoroutine(this.ShowUnitButtonsRoutine(callback));
		}

		/// <summary>
		/// ユニットボタンを非表示
		/// </summary>
		public void HideUnitButtons(Action callback)
		{
			StartCoroutine(this.HideUnitButtonsRoutine(callback));
		}

		/// <summary>
		/// ユニットボタンを表示コルーチン
		/// </summary>
		private IEnumerator ShowUnitButtonsRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// ユニットボタンを非表示コルーチン
		/// </summary>
		private IEnumerator HideUnitButtonsRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// ユニット回復ボタンの入れ替え
		/// </summary>
		/// <param name="unit">新しいユニット</param>
		/// <param name="callback">コールバック</param>
		public void ChangeCurrentUnit(Model.IUnit unit, Action callback)
		{
            StartCoroutine(ChangeCurrentUnitRoutine(unit, callback));
		}

		/// <summary>
		/// ユニット回復ボタンの入れ替え
		/// </summary>
		/// <param name="unit">新しいユニット</param>
		/// <param name="callback">コールバック</param>
		private IEnumerator ChangeCurrentUnitRoutine(Model.IUnit unit, Action callback)
		{
            if(callback != null)
            {
                callback();
            }
			yield break;
		}

		/// <summary>
		/// 回復再挑戦メニュー表示
		/// </summary>
		/// <param name="unit">対象表示ユニット</param>
		/// <param name="callback">コールバック</param>
		public void ShowRecoverEmptyLife(Model.IUnit unit, Action callback)
		{
            // Runs the callback directly on the calling stack with no coroutine, so it does not
            // depend on this object being active.
            if(callback != null)
            {
                callback();
            }
        }

		/// <summary>
		/// 回復再挑戦メニュー非表示
		/// </summary>
		/// <param name="unit">対象表示ユニット</param>
		/// <param name="callback">コールバック</param>
		public void HideRecoverEmptyLife(Model.IUnit unit, Action callback)
		{
            if(callback != null)
            {
                callback();
            }
        }

		/// <summary>
		/// ダイマー表示
		/// </summary>
		public void ShowDimmer(Action callback = null)
		{
			StartCoroutine(this.ShowDimmerRoutine(callback));
		}

		/// <summary>
		/// ダイマー表示コルーチン
		/// </summary>
		private IEnumerator ShowDimmerRoutine(Action callback)
		{
			float duration = 0.2f;
			int waitCount = 1;
			// Fades from the widget's current alpha to 1 over 0.2 seconds, eased out.
			TweenAlpha tweenAlpha = TweenAlpha.Begin(dimmerWidget.gameObject, duration, 1f);
			tweenAlpha.method = UITweener.Method.EaseOut;
			// The handler is added alongside any earlier ones on this tweener and runs once.
			// Only this routine's counter is decremented.
			EventDelegate.Add(tweenAlpha.onFinished, () => {
				waitCount--;
			}, true);
			// Polled once per frame until the one-shot onFinished handler brings the count to 0.
			while(waitCount > 0)
			{
				yield return null;
			}

			if(callback != null)
			{
				callback();
			}
			
			// The callback has already run; this yield only delays the coroutine's end by a frame.
			yield return null;
		}

		/// <summary>
		/// ダイマー非表示
		/// </summary>
		public void HideDimmer(Action callback = null)
		{
			StartCoroutine(this.HideDimmerRoutine(callback));
		}

		/// <summary>
		/// ダイマー非表示コルーチン
		/// </summary>
		private IEnumerator HideDimmerRoutine(Action callback)
		{
			float duration = 0.133333337f;
			int waitCount = 1;
			// Fades to alpha 0 over a shorter time than the show fade, eased in.
			TweenAlpha tweenAlpha = TweenAlpha.Begin(dimmerWidget.gameObject, duration, 0f);
			tweenAlpha.method = UITweener.Method.EaseIn;
			// If a show fade is still running on the same tweener, both routines' one-shot
			// handlers fire at the next finish, so both callbacks may run after this hide
			// completes.
			EventDelegate.Add(tweenAlpha.onFinished, () =>
			{
				waitCount--;
			}, true);
			while(waitCount > 0)
			{
				yield return null;
			}

			if(callback != null)
			{
				callback();
			}

			yield return null;
		}

		/// <summary>
		/// ユニットステータスビューを表示
		/// </summary>
		public void ShowUnitStatusView()
		{
			// unitStatusRoot is set by Initialize; calling this before Initialize has passed that
			// point throws a NullReferenceException.
			unitStatusRoot.SetActive(true);
		}

		/// <summary>
		/// ユニットステータスビューを非表示
		/// </summary>
		public void HideUnitStatusView()
		{
			unitStatusRoot.SetActive(false);
		}

		/// <summary>
		/// エリアフラグを表示
		/// </summary>
		public void ShowAreaFlags()
		{
			// Like the status view, this uses the root that Initialize found and fails the same
			// way if called before it.
			areaTypeIconRoot.SetActive(true);
		}

		/// <summary>
		/// エリアフラグを非表示
		/// </summary>
		public void HideAreaFlags()
		{
			areaTypeIconRoot.SetActive(false);
		}
    }
}
