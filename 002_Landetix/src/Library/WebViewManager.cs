using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using BridaFen.WebViewPlus.Ui;

namespace Landetix.Library
{

    public class WebViewManager : TeldaRel.Singleton<WebViewManager>
    {
        // 開いているWebViewを保存しておくリスト
        private List<WebViewDialog> webViewDialogList = new List<WebViewDialog>();

        private readonly int frameToDelay = 15;

        /// <summary>
        /// ブラウザリストに追加
        /// </summary>
        public void AddWebDialog(WebViewDialog dialog)
        {
            if (this.webViewDialogList != null)
            {
                this.webViewDialogList.Add(dialog);
            }
        }

        /// <summary>
        /// ブラウザリストから削除
        /// </summary>
        public void DeleteWebDialog(WebViewDialog dialog)
        {
            if (this.webViewDialogList != null || webViewDialogList.Contains(dialog))
            {
                this.webViewDialogList.Remove(dialog);
            }        
		}

        //全てのWebViewを削除する
        public void DismissAllWevViewDialog()
        {
            if (webViewDialogList != null)
            {
                int count = webViewDialogList.Count;
                for (int i = count -1 ; i >= 0 ; i--)
                {
                    webViewDialogList[i].Dismiss();
                }
            }

            webViewDialogList.Clear();
        }

        // バックグラウンドに移行するタイミングで実行
        void OnApplicationPause(bool pauseState)
        {
            if (pauseState)
            {
                //バックに行ったら全て破棄
                this.DismissAllWevViewDialog();
            }
        }
		/// <summary>
		/// Feedback ダイアログを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenFeedbackDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			TransactionManager.EnqueueAndExec(new SakashoGetOpinionURL((txnObj) => {
				var txn = (SakashoGetOpinionURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
                
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
				    };
			    }
				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
				// お知らせURLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);
			}));
		}

        /// <summary>
        /// notification ダイアログを開く
        /// </summary>
        /// <param name="onDismiss">閉じられたら呼ばれる</param>
        /// <param name="onCommunicationStart">通信の開始を知らせる</param>
        /// <param name="onCommunicationDone">通信の終了を知らせる</param>
        public void OpenNotificationDialog(WebViewDialog.DismissDelegate onDismiss = null, Action onCommunicationStart = null, Action onCommunicationDone = null)
        {
            if (onCommunicationStart != null)
            {
                onCommunicationStart();
            }

            TransactionManager.EnqueueAndExec(new SakashoGetInformationURL((txnObj) => {
                var txn = (SakashoGetInformationURL)txnObj;
                DashboardDialog dialog = new DashboardDialog("DashboardDialog");
                dialog.SetEnableMixedContentAllowMode(true);
                if (onDismiss != null)
                {
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
                    };
                }
                
                JSBridge JSBridge = dialog.GetJSBridge();
                JSBridge.AddScheme("landetix", (path, param) => {
                    string url = path.Substring(1);
                    url = url.Insert(url.IndexOf('/'), @"/");
                    Application.OpenURL(url);
                    dialog.Dismiss();
                });

                // 更新ボタンは消す
                dialog.SetVisibleReloadButton(false);
                dialog.SetEnableKeyboard(true);
                // お知らせURLを開く
                dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);

                if (onCommunicationDone != null)
                {
                    onCommunicationDone();
                }
            }));
        }

		public void OpenRemainingGemDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			var currencyIds = new List<int>();
			currencyIds.Add(100);
			TransactionManager.EnqueueAndExec(new SakashoGetRemainingForCurrencyIdsURL(currencyIds.ToArray(), (txnObj) => {
				var txn = (SakashoGetRemainingForCurrencyIdsURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
				    };
			    }

				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
				// お知らせURLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);
			}));
		}

		/// <summary>
		/// Inquiry ダイアログを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenInquiryDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			TransactionManager.EnqueueAndExec(new SakashoGetInquiryURL((txnObj) => {
				var txn = (SakashoGetInquiryURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
				    };
			    }
				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
				// お知らせURLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);
			}));
		}

		/// <summary>
		/// TermOfUse ダイアログを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenTermOfUseDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			TransactionManager.EnqueueAndExec(new SakashoGetCommonTemplateURL("riyou_kiyaku", (txnObj) => {
				var txn = (SakashoGetCommonTemplateURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
				    };
			    }
				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
				// お知らせURLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);
			}));
		}

		/// <summary>
		/// PrivacyPolicy ダイアログを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenPrivacyPolicyDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			string path = "ios_privacypolicy";
#if UNITY_ANDROID
			path = "android_privacypolicy";
#endif

			TransactionManager.EnqueueAndExec(new SakashoGetCommonTemplateURL(path, (txnObj) => {
				var txn = (SakashoGetCommonTemplateURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
				    };
			    }

				JSBridge JSBridge = dialog.GetJSBridge();
				JSBridge.AddScheme("landetix", (path_, param) => {
					if ("/showPrivacy".Equals(path_))
					{
						Application.OpenURL("https://publisher.example/privacy");
						dialog.Dismiss();
					}
				});

				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
                dialog.SetLayoutBackgroundColor("#FFFFFFFF");
				// URLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);
			}));
		}

		/// <summary>
		/// Campaign ダイアログを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenCampaignDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			TransactionManager.EnqueueAndExec(new SakashoGetCampaignURL((txnObj) => {
				var txn = (SakashoGetCampaignURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
				    };
			    }
				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
				// お知らせURLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);
			}));
		}

		/// <summary>
		/// InviteCode ダイアログを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenInviteCodeDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			TransactionManager.EnqueueAndExec(new SakashoGetInviteCodeURL((txnObj) => {
				var txn = (SakashoGetInviteCodeURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
				    };
			    }
				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);

                //URL取得がお知らせ画面のたびに行われる為、一旦非表示にする
                dialog.SetVisibleReloadButton(false);

                // お知らせURLを開く
                dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);
			}));
		}

		/// <summary>
		/// ConstrainedPlayerData ダイアログを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenConstrainedPlayerDataDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			TransactionManager.EnqueueAndExec(new SakashoGetConstrainedPlayerDataURL((txnObj) => {
				var txn = (SakashoGetConstrainedPlayerDataURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webView) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webView);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);
				    };
                }
				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
				// お知らせURLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);
			}));
		}

		/// <summary>
		/// ConstrainedPlayerDataEdit ダイアログを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		/// <param name="label">ラベル</param>
		public void OpenConstrainedPlayerDataEditDialog(WebViewDialog.DismissDelegate onDismiss = null, string label = "name")
		{
			TransactionManager.EnqueueAndExec(new SakashoGetConstrainedPlayerDataEditURL((txnObj) => {
				var txn = (SakashoGetConstrainedPlayerDataEditURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    Debug.Log("onDismiss != null");
                    dialog.OnDismiss += (webView) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Debug.Log("dialog.OnDismiss");
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webView);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);
                    };
                }
				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
				// お知らせURLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);
			}, label));
		}

		/// <summary>
		/// 資金決済法に基づく表示ページを開く
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenActOnSettlementOfFunds(WebViewDialog.DismissDelegate onDismiss = null)
		{
			TransactionManager.EnqueueAndExec(new SakashoGetCommonTemplateURL("shikin_kessai_ho", (txnObj) => {
				var txn = (SakashoGetCommonTemplateURL)txnObj;
				DashboardDialog dialog = new DashboardDialog("DashboardDialog");
				if (onDismiss != null)
				{
                    dialog.OnDismiss += (webview) =>
                    {
                        //ねこまる用にDismissDelay処理を追加
                        //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                        Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                            onDismiss(webview);
                        }), "DelayedDismissJob");

                        JobManager.Run(delayedDismissJob);

                        DeleteWebDialog(dialog);
				    };
			    }

				// 更新ボタンは消す
				dialog.SetVisibleReloadButton(false);
				dialog.SetEnableKeyboard(true);
				// お知らせURLを開く
				dialog.LoadUrl(txn.UrlWithToken, true, true);

                AddWebDialog(dialog);
			}));
		}

		/// <summary>
		/// 特定商取引法
		/// </summary>
		/// <param name="onDismiss">閉じられたら呼ばれる</param>
		public void OpenSpecialLawDialog(WebViewDialog.DismissDelegate onDismiss = null)
		{
			DashboardDialog dialog = new DashboardDialog("DashboardDialog");
			if (onDismiss != null)
			{
                dialog.OnDismiss += (webview) =>
                {
                    //ねこまる用にDismissDelay処理を追加
                    //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                    Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                        onDismiss(webview);
                    }), "DelayedDismissJob");

                    JobManager.Run(delayedDismissJob);

                    DeleteWebDialog(dialog);
				};
			}
			// 更新ボタンは消す
			dialog.SetVisibleReloadButton(false);
			dialog.SetEnableKeyboard(true);
			// お知らせURLを開く
			dialog.LoadUrl(TeldaRel.Localize.Text.Get("url.specified_commercial_transactions_law.android"), true, true);

            AddWebDialog(dialog);
		}

		/// <summary>
		/// OpenHowToPlay
		/// </summary>
		public void OpenHowToPlay()
		{

			string url = TeldaRel.Localize.Text.Get("url.how_to_play");

			if (Application.loadedLevelName == "Title")
			{
				var titleRootObj = GameObject.Find("TitleRoot");
				if (titleRootObj != null)
				{
					var titleRoot = titleRootObj.GetComponent<SceneRoot.TitleRoot>();
					if (titleRoot.IsTitleOnlyMode)
					{
						// タイトルオンリーモードのときはマスターデータを参照できないので直アドレスでレンダル
						Application.OpenURL(url);
						return;
					}
				}
			}

			try
			{
				if (!string.IsNullOrEmpty(URLMaster.HowToPlay))
				{
					url = URLMaster.HowToPlay;
				}
			}
			catch (Exception e)
			{
				// URLMasterが取れないときはLocalizeを使用するのでBoot.prefabでLoad
				url = TeldaRel.Localize.Text.Get("url.how_to_play");
				Debug.LogWarning("URLMaster is not in heap:" + e.Message);
			}

			Application.OpenURL(url);
		}

		/// <summary>
		/// OpenFAQ
		/// </summary>
		public void OpenFAQ()
		{

			string url = TeldaRel.Localize.Text.Get("url.faq");

			if (Application.loadedLevelName == "Title")
			{
				var titleRootObj = GameObject.Find("TitleRoot");
				if (titleRootObj != null)
				{
					var titleRoot = titleRootObj.GetComponent<SceneRoot.TitleRoot>();
					if (titleRoot.IsTitleOnlyMode)
					{
						// タイトルオンリーモードのときはマスターデータを参照できないので直アドレスでレンダル
						Application.OpenURL(url);
						return;
					}
				}
			}

			try
			{
				if (!string.IsNullOrEmpty(URLMaster.Faq))
				{
					url = URLMaster.Faq;
				}
			}
			catch (Exception e)
			{
				// URLMasterが取れないときはLocalizeを使用するのでBoot.prefabでLoad
				url = TeldaRel.Localize.Text.Get("url.faq");
				Debug.LogWarning("URLMaster is not in heap:" + e.Message);
			}

			Application.OpenURL(url);
		}

		/// <summary>
		/// OpenHelp
		/// </summary>
		public void OpenHelp()
		{
			if (Application.loadedLevelName == "Title")
			{
				var titleRootObj = GameObject.Find("TitleRoot");
				if (titleRootObj != null)
				{
					var titleRoot = titleRootObj.GetComponent<SceneRoot.TitleRoot>();
					if (titleRoot.IsTitleOnlyMode)
					{
						// タイトルオンリーモードのときはマスターデータを参照できないので直アドレスでレンダル
						Application.OpenURL(TeldaRel.Localize.Text.Get("url.help"));
						return;
					}
				}
			}

			Application.OpenURL(URLMaster.Help);
		}

        /// <summary>
        /// CBTテストアンケートのURLを開く
        /// </summary>
        /// <param name="onDismiss"></param>
        public void OpenCBTSurveyDialog(WebViewDialog.DismissDelegate onDismiss = null)
        {
            DashboardDialog dialog = new DashboardDialog("DashboardDialog");
            if (onDismiss != null)
            {
                dialog.OnDismiss += (webview) =>
                {
                    //ねこまる用にDismissDelay処理を追加
                    //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                    Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () =>
                    {
                        onDismiss(webview);
                    }), "DelayedDismissJob");

                    JobManager.Run(delayedDismissJob);

                    DeleteWebDialog(dialog);
                };
            }
            // アンケートURLを開く
            string url = string.Format("https://questant.jp/q/sentama-PFR4D6EU?id={0}", SakashoLoginSetting.PlayerId);

            dialog.SetVisibleReloadButton(false);
            dialog.SetEnableKeyboard(true);
            dialog.LoadUrl(url, true, true);

            AddWebDialog(dialog);
        }

        /// <summary>
        /// アンケートを表示する
        /// </summary>
        public void OpenSurveyDialog(string url, WebViewDialog.DismissDelegate onDismiss = null)
        {
            DashboardDialog dialog = new DashboardDialog("DashboardDialog");
            if (onDismiss != null)
            {
                dialog.OnDismiss += (webview) =>
                {
                    //ねこまる用にDismissDelay処理を追加
                    //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                    Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () =>
                    {
                        onDismiss(webview);
                    }), "DelayedDismissJob");

                    JobManager.Run(delayedDismissJob);

                    DeleteWebDialog(dialog);
                };
            }

            if (url.Contains("{0}"))
            {
                url = string.Format(url, SakashoLoginSetting.PlayerId);
            }

            dialog.SetVisibleReloadButton(false);
            dialog.SetEnableKeyboard(true);
            dialog.LoadUrl(url, true, true);

            AddWebDialog(dialog);
        }

        /// <summary>
        /// OpenOfficialSiteDialog
        /// </summary>
        public void OpenOfficialSiteDialog(WebViewDialog.DismissDelegate onDismiss = null)
        {
            DashboardDialog dialog = new DashboardDialog("DashboardDialog");
            if (onDismiss != null)
            {
                dialog.OnDismiss += (webview) =>
                {
                    //ねこまる用にDismissDelay処理を追加
                    //続けてWebViewを開いた際にフラッシュするので、WebViewが完全に閉じてから処理を返すように変更する
                    Job delayedDismissJob = new Job(DelayedFunction(frameToDelay, () => {
                        onDismiss(webview);
                    }), "DelayedDismissJob");

                    JobManager.Run(delayedDismissJob);

                    DeleteWebDialog(dialog);
                };
            }
            // 更新ボタンは消す
            dialog.SetVisibleReloadButton(false);
            dialog.SetEnableKeyboard(true);
            // 公式サイトURLを開く
            dialog.LoadUrl(URLMaster.OfficialSite, true, true);

            AddWebDialog(dialog);
        }

        /// <summary>
		/// OpenLobi
		/// </summary>
		public void OpenLobi()
        {
            Application.OpenURL(URLMaster.Lobi);
        }

        /// <summary>
        /// URLマスタのゲッター
        /// </summary>
        private Landetix.Dao.MasterData.URLMasterEntry URLMaster
		{
			get
			{
				Landetix.Dao.MasterData.URLMaster urlMaster = Landetix.DaoFacade.GetDao<Landetix.Dao.MasterData.URLMaster>();
				if (urlMaster == null)
				{
					throw new Exception("URLMaster is not found in Heap!");
				}

				Landetix.Dao.MasterData.URLMasterEntry masterEntry = urlMaster.GetFirstMatchedEntry<Landetix.Dao.MasterData.URLMasterEntry>((x) =>
				{
					return true;
				});

                if (masterEntry == null)
                {
                    throw new Exception("URLMaster has no records!");
                }

				return masterEntry;
			}
		}

        /// <summary>
        /// 指定のフレーム数を待ち、コールバック関数を実行するコルーチン
        /// </summary>
        /// <param name="frameToDelay"></param>
        /// <param name="Callback"></param>
        /// <returns></returns>
        private IEnumerator DelayedFunction(int frameToDelay, Action Callback)
        {
            while (frameToDelay > 0)
            {
                frameToDelay--;
                yield return null;
            }

            //frameToDelayの数待ってからコールバック関数の実行を行う
            if (Callback != null)
            {
                Callback();
            }
        }

    }

}
