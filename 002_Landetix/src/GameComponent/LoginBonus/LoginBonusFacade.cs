/*
 * Drives the login bonus flow. Show skips everything when a bonus was already shown today.
 * Otherwise it stores the time, guards touch, shows a loading indicator with tips and requests the
 * current bonuses. The response handler keeps only bonuses received today, sorted by descending
 * SortOrder. It builds one dialog per bonus and opens them one at a time, and each close opens the
 * next. The callback given to Show runs when nothing remains to show or on error, and is then
 * cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.LoginBonus;
using UnityEngine;

namespace Landetix.GameComponent.LoginBonus
{
	/// <summary>
	/// ログインボーナスの初期化、描画等を行うクラス
	/// </summary>
	[RequireComponent(typeof (LoginBonusRequest))] 
	public class LoginBonusFacade : GameBehaviour
	{
		[SerializeField] private GameObject parentPanel;

		/** リピート形式の場合に使われるプレハブ */ [SerializeField] private
		GameObject repeatableLoginBonusPrefab;

		/** 通常形式の場合に使われるプレハブ */ [SerializeField] private GameObject limitedLoginBonusPrefab;

		[SerializeField] private GameObject loadingIndicatorTipsPrefab;

		private LoginBonusRequest loginBonusRequest;
		private System.Action beforeOpenDialogAction;
		private System.Action afterCloseDialogAction;
		private System.Action callback;
		private List<ILoginBonusComponent> loginBonusComponents;
		private LoadingIndicator loadingIndicator;
		private GameObject tipsGO;

		/// <summary>
		/// The same key guards touch in Show and is released in both the success and error
		/// handlers.
		/// </summary>
		private string touchGuardKey = "LoginBonusFacade.Show";

		private void Awake()
		{
			loginBonusRequest = GetComponent<LoginBonusRequest>();
			loginBonusRequest.Initialize(OnGettingLoginBonusModel, OnError);
			loginBonusComponents = new List<ILoginBonusComponent>();
		}

		/// <summary>
		/// ログインボーナスを表示するために必要な情報を引数で受けとり、リクエストの開始等を行う
		/// </summary>
		/// <param name="beforeOpenDialogAction">ログインボーナスの表示直前に呼び出される処理</param>
		/// <param name="afterCloseDialogAction">ログインボーナスを閉じてた直後に呼び出される処理</param>
		/// <param name="callback">ログインボーナスがないときに呼び出されるコールバック</param>
		public void Show(System.Action beforeOpenDialogAction, System.Action afterCloseDialogAction, System.Action callback)
		{
			this.beforeOpenDialogAction = beforeOpenDialogAction;
			this.afterCloseDialogAction = afterCloseDialogAction;
			this.callback = callback;

			long now = DateUtil.UnixTimeAsSecs();
			if (LoginBonusUtil.IsShownToday(ModelFacade.Get<UserModel>().LastLoginBonusTime, now))
			{
				this.callback();
				this.callback = null;
				return;
			}
			
			// The time is stored before the request is sent, so a later Show compares against it
			// even if this request fails.
			ModelFacade.Get<UserModel>().LastLoginBonusTime = now;
			TouchGuardManager.Guard(this.touchGuardKey);
			ShowLoadingIndicator();
			loginBonusRequest.GetCurrentLoginBonusModel();
		}

		/// <summary>
		/// ローディングインジケーター(曜日表示付き処理中)を表示
		/// 呼出前に前回開いたローディングインジケータが残ってる場合は、強制閉じフラグを立てる
		/// </summary>
		private void ShowLoadingIndicator()
		{
			// A second call while an indicator is still open only interrupts it.
			// beforeOpenDialogAction and the tips panel are not repeated.
			if (loadingIndicator != null)
			{
				loadingIndicator.InterruptClose();
			}
			else
			{
				beforeOpenDialogAction();
				loadingIndicator = LoadingIndicator.OpenBottomLeftCommunicatingDialog();

				tipsGO = parentPanel.AddChild(loadingIndicatorTipsPrefab);
				tipsGO.GetComponent<LoadingIndicatorTips>().Initialize();
				tipsGO.GetComponent<LoadingIndicatorTips>().Open();
			}
		}

		/// <summary>
		/// リクエスト結果を元にログインボーナスダイアログの大本となるオブジェクトを生成する
		/// </summary>
		/// <param name="loginBonusModels">本日受取ったログインボーナス情報</param>
		private void OnGettingLoginBonusModel(List<LoginBonusModel> loginBonusModels)
		{
			//イベント・プレゼント機能同様にローディングインジケーター閉じた後、各種ボーナスダイアログを表示する
			loadingIndicator.Close();
			Destroy(tipsGO);

			// Pairs with the beforeOpenDialogAction call made when the indicator opened; OnError
			// performs the same teardown.
			this.afterCloseDialogAction();
			TouchGuardManager.Unguard(this.touchGuardKey);

			if (loginBonusModels == null)
			{
				if (this.callback != null)
				{
					this.callback();
					this.callback = null;
				}

				return;
			}

			var todaysReceivedBonusLists = FilterToReceivedTodayList(loginBonusModels);

			// The comparison b minus a sorts by SortOrder in descending order. For example, orders
			// 1, 3 and 2 become 3, 2 and 1.
			todaysReceivedBonusLists.Sort((a, b) => b.SortOrder - a.SortOrder);

			if (todaysReceivedBonusLists.Count == 0)
			{
				if (this.callback != null)
				{
					this.callback();
					this.callback = null;
				}

				return;
			}
			CreateLoginBonusDialogComponents(todaysReceivedBonusLists);
			// The first dialog opens one frame after the dialogs are created; the rest open from
			// each dialog's close callback.
			StartCoroutine(WaitOneFrame(() => ShowDialog()));
		}

		/// <summary>
		/// 大本からログインボーナス情報を表示すべきものだけを選び取る
		/// </summary>
		private List<LoginBonusModel> FilterToReceivedTodayList(List<LoginBonusModel> loginBonusModels)
		{
			return loginBonusModels.FindAll(obj => obj.IsTodaysReceived());
		}

		/// <summary>
		/// On error the callback is invoked once, so the caller is told to continue.
		/// </summary>
		private void OnError()
		{
			loadingIndicator.Close();
			Destroy(tipsGO);
			this.afterCloseDialogAction();
			TouchGuardManager.Unguard(this.touchGuardKey);

			if (this.callback != null)
			{
				this.callback();
				this.callback = null;
			}
		}

		/// <summary>
		/// ボーナスダイアログを表示する。取得したリストの順番に従って、ログインボーナスを展開する
		/// </summary>
		private void ShowDialog()
		{
			// Reached again after the last dialog closes, so here the callback also marks the end
			// of the flow.
			if (loginBonusComponents.Count == 0)
			{
				if (this.callback != null)
				{
					this.callback();
				}

				this.callback = null;
				return;
			}

			// Dialogs open in list order, highest SortOrder first. Each is removed once opened, so
			// the next call takes the following one.
			ILoginBonusComponent loginBonusComponent = loginBonusComponents[0];
			this.beforeOpenDialogAction();
			loginBonusComponent.Open();
			loginBonusComponents.RemoveAt(0);
		}

		/// <summary>
		/// ログインボーナスコンポーネントの生成から初期化までを行う
		/// </summary>
		private void CreateLoginBonusDialogComponents(List<LoginBonusModel> loginBonusModels)
		{
			foreach (var loginBonusModel in loginBonusModels)
			{
				GameObject go;
				// RepeatWithCount selects the repeatable prefab; every other bonus uses the
				// limited prefab.
				if (loginBonusModel.RepeatWithCount)
				{
					go = parentPanel.AddChild(repeatableLoginBonusPrefab);
				}
				else
				{
					go = parentPanel.AddChild(limitedLoginBonusPrefab);
				}
				var loginBonusCondition = go.GetComponent(typeof (ILoginBonusComponent)) as ILoginBonusComponent;

				// Each close undoes ShowDialog's beforeOpenDialogAction and then opens the next
				// dialog, chaining them without a loop.
				loginBonusCondition.Initialize(loginBonusModel, () => {
					this.afterCloseDialogAction();
					this.ShowDialog();
				});
				loginBonusComponents.Add(loginBonusCondition);
			}
		}

		private IEnumerator WaitOneFrame(System.Action callback)
		{
			yield return null;
			callback();
		}
	}
}
