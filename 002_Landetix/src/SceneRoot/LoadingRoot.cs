/*
 * Runs the loading scene for a SerializeJob handed over in the scene parameter. The bar mirrors
 * the job's asset download progress, and taps cycle through preloaded character bust-ups while the
 * player waits. Initialize queues StartProgress and then FinalizeLoading in one serial job.
 * StartProgress shows a random character, starts the BGM and polls the download. FinalizeLoading
 * waits for the same job, then shows an error dialog on failure, or loads the finish sound bank,
 * runs post-login setup and starts Finish. GoToNextScene, started by the OnStart animation event
 * or by a tap once finished is set, plays the finish sound, unloads the banks and invokes the
 * scene's continuation action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using TeldaRel.AssetBundle;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Loading;
using Landetix.GameComponent.Login;
using TeldaRel.Touch;

namespace Landetix.SceneRoot
{
	/// <summary>
	/// リソースダウンロード/ローディング画面を処理する
	/// </summary>
	public class LoadingRoot : SceneRoot
	{
		//========================================================
		// フィールド
		//========================================================

		[SerializeField]
		private UIProgressBar uiProgressBar;

		[SerializeField]
		private CharacterContainer characterContainer;

		[SerializeField]
		private UIWidget nameParent;

		[SerializeField]
		private UIWidget descriptionParent;

		[SerializeField]
		private UITexture downloadFinishTexture;

		[SerializeField]
		private UITexture tapToStartGlowTexture;

		/// <summary>
		/// Written into the glow texture material's _AlphaValue on every render of that texture, so
		/// changing this field changes the glow.
		/// </summary>
		[SerializeField]
		private float tapToStartGlowRate;

		[SerializeField]
		private UILabel progressLabel;

		[SerializeField]
		private UILabel downloadComplete;

		[SerializeField]
		private UILabel noteLabel;

		private AudioProject audioProject;

		private AudioBank audioBank;

		private AudioBank finishSeBank;

		private string audioBankName = "PreloadAudioResources";

		private string finishSeBankName = "Common3DSE";

		/// <summary>
		/// True while ShowNext is swapping the character. It is cleared only once both the open
		/// effect and the select sound have finished, and Finish waits for it to clear.
		/// </summary>
		private bool isChanging;

		/// <summary>
		/// Set when the select sound (in ShowNext) or the finish sound (in GoToNextScene) has
		/// finished, or immediately when no bank is available.
		/// </summary>
		private bool seCompleted;

		private bool logicCompleted;

		/// <summary>
		/// Chooses what a tap does: false shows the next character, true goes to the next scene.
		/// </summary>
		private bool finished;

		//========================================================
		// フィールド
		//========================================================

		private CharacterMaster charaMaster;

		private LoadingSceneParam param;

		/// <summary>
		/// Cache behind PreloadCharaIDs, built on first access and reused afterwards.
		/// </summary>
		private List<uint> preloadCharaIDs;

		/// <summary>
		/// Saved in Start and restored in OnSceneUnloadStarted.
		/// </summary>
		private int originalFrameRate;

		//========================================================
		// プロパティ
		//========================================================

		private static readonly string charaTexturePrefix = "Textures/Character/BustUps/";
		private static readonly string charaTexturePostfix = ".png";

		/// <summary>
		/// Derives character IDs from the preloaded asset paths; for example
		/// "Textures/Character/BustUps/105.png" yields 105. charaMaster must already be set, so
		/// this must not be read before Start. Each read returns a new array.
		/// </summary>
		public uint[] PreloadCharaIDs
		{
			get
			{
				if (this.preloadCharaIDs == null)
				{
					Dictionary<uint, bool> charaIDDictionary = new Dictionary<uint, bool>();
					foreach (string path in AssetBundleLoader.PreloadedPathArray)
					{
						string charaIDString = path;
						// Mask textures share the prefix and suffix but are not bust-ups, so they
						// are skipped.
						if (charaIDString.Contains(charaTexturePrefix) && charaIDString.EndsWith(charaTexturePostfix) && !charaIDString.Contains("_mask"))
						{
							// パスから接頭辞、接尾辞として使うテキストを削除する
							charaIDString = charaIDString.Replace(charaTexturePrefix, string.Empty);
							charaIDString = charaIDString.Replace(charaTexturePostfix, string.Empty);

							// Throws if anything other than digits remains after the prefix and
							// suffix are removed.
							uint charaID = uint.Parse(charaIDString);
							// An ID that appears in several paths is added only once; IDs missing
							// from CharacterMaster are logged and left out.
							if (charaIDDictionary.ContainsKey(charaID) == false)
							{
								if (this.charaMaster.GetEntry(charaID.ToString()) == null)
								{
									Debug.LogError("ID: " + charaID + " not found in CharacterMaster");
									continue;
								}
								charaIDDictionary.Add(charaID, true);
							}
						}
					}

					this.preloadCharaIDs = new List<uint>();
					this.preloadCharaIDs.AddRange(charaIDDictionary.Keys);
				}

				return this.preloadCharaIDs.ToArray();
			}
		}

		/// <summary>
		/// 現在表示しているキャラのインデックス
		/// </summary>
		private int index;
		public int Index
		{
			get
			{
				return this.index;
			}
			set
			{
				// Wraps the index into the ID list; with 3 IDs, setting 3 gives 0. With no IDs,
				// the modulo divides by zero and throws.
				this.index = value % PreloadCharaIDs.Length;
			}
		}

		/// <summary>
		/// 開始時の処理
		/// </summary>
		protected override void Start()
		{
			this.charaMaster = TeldaRel.Transaction.Dao.GetInstance<CharacterMaster>();

			// ローディングが長く PC では処理が大変なので
			// ターゲットフレームレートを下げておく
			this.originalFrameRate = Application.targetFrameRate;
			// Must run before Initialize so the whole loading sequence runs at 30 fps.
			Application.targetFrameRate = 30;

			this.Initialize();
		}

		protected override void OnSceneUnloadStarted()
		{
			// ターゲットフレームレートを戻しておく
			Application.targetFrameRate = this.originalFrameRate;
		}

		/// <summary>
		/// 更新時の処理
		/// </summary>
		private void Update()
		{
			// Refreshes the percentage every frame from the bar; a value of 0.4567 shows "45.67%".
			this.progressLabel.text = (this.uiProgressBar.value * 100.0f).ToString("0.00") + "%";
		}
		
		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// The parameter is taken and destroyed here, so every later step reads it from
			// this.param.
			this.param = SceneSwitcher.GetAndDestroyParam<LoadingSceneParam>();

			SerializeJob loadingJob = this.param.Job;
			// If the handed-over job is already at a download step, the bar starts at that step's
			// current progress instead of jumping back from zero.
			if (loadingJob.IsDone == false && loadingJob.CurrentJob is AsyncJob<IAssetDownloadWaitObject>)
			{
				AsyncJob<IAssetDownloadWaitObject> currentJob = (AsyncJob<IAssetDownloadWaitObject>)loadingJob.CurrentJob;
				this.uiProgressBar.value = currentJob.AsyncResult.DownloadProgress;
			}
			else
			{
				this.uiProgressBar.value = 0.0f;
			}

			// Touch イベントを登録
			this.GetComponent<TapSensor>().TapStarted += this.HandleTapStarted;
			this.tapToStartGlowTexture.onRender = (Material mat) =>
			{
				mat.SetFloat("_AlphaValue", this.tapToStartGlowRate);
			};
			this.downloadComplete.text = Text.Get("loading.download_complete");
			this.noteLabel.text = Text.Get("loading.note");

			SerializeJob job = new SerializeJob("Loading");

			// Serial job: FinalizeLoading begins only after StartProgress returns, and
			// StartProgress waits out the download when one is running.
			job.AddJob(new Job(this.StartProgress(), "Loading::Progress"), false);
			job.AddJob(new Job(this.FinalizeLoading(), "Loading::Finalize"), false);

			JobManager.Run(job);
		}

		/// <summary>
		/// タップ時の処理
		/// </summary>
		private void HandleTapStarted(object sender, NotifyEventArgs<TouchInformation> args)
		{
			if (!this.finished)
			{
				this.StartCoroutine(this.ShowNext());
			}
			else
			{
				this.StartCoroutine(this.GoToNextScene());
			}
		}

		/// <summary>
		/// 次の処理
		/// </summary>
		private IEnumerator ShowNext()
		{
			// Taps during a swap are ignored, so only one swap runs at a time.
			if (this.characterContainer != null && !this.isChanging)
			{
				isChanging = true;
				seCompleted = false;
				logicCompleted = false;

				yield return this.StartCoroutine(this.characterContainer.CloseEffect());
				
				// Goes through the Index setter, so stepping past the last character wraps to the
				// first.
				this.Index++;
				uint charaID = this.PreloadCharaIDs[this.Index];
				if (this.charaMaster.GetEntry(charaID.ToString()) == null)
				{
					Debug.LogError("ID: " + charaID + " not found in CharacterMaster");
					yield break;
				}

				yield return this.StartCoroutine(this.characterContainer.UpdateData(charaID));
				if (this.audioBank != null)
				{
					// Whichever finishes last, the sound callback or the open effect below, clears
					// isChanging.
					this.audioBank.PlayEvent("Select_Normal", (notice) =>
					{
						this.seCompleted = true;
						isChanging = !(this.logicCompleted && this.seCompleted);
					});
				}
				else
				{
					seCompleted = true;
				}
				yield return this.StartCoroutine(this.characterContainer.OpenEffect());
				this.logicCompleted = true;
				isChanging = !(this.logicCompleted && this.seCompleted);
			}
		}

		/// <summary>
		/// 進捗状況を処理する
		/// </summary>
		private IEnumerator StartProgress()
		{
			SerializeJob job = this.param.Job;

			// The integer Random.Range excludes its upper bound, so the index is always within the
			// ID list.
			this.Index = UnityEngine.Random.Range(0, PreloadCharaIDs.Length);
			yield return this.StartCoroutine(this.characterContainer.UpdateData(this.PreloadCharaIDs[this.Index]));

			yield return null;

			if (AudioControlManager.AudioProject.IsAvailable)
			{
				this.audioProject = AudioControlManager.AudioProject;

				yield return null;

				if (this.audioBank == null)
				{
					this.audioBank = this.audioProject.GetBank(this.audioBankName);
					// Waits one frame at a time until the bank either loads or reports broken
					// data.
					while (this.audioBank.Status != AudioPartStatus.Loaded && this.audioBank.Status != AudioPartStatus.BrokenData)
					{
						yield return null;
					}
					if (this.audioBank.Status == AudioPartStatus.Loaded)
					{
						this.audioBank.PlayEvent("BGM_01", null);
					}
					else
					{
						Debug.LogError("Invalid SoundBank Status : " + this.audioBank.Status);
						// A null bank makes ShowNext and GoToNextScene skip the sound steps.
						this.audioBank = null;
					}

					yield return null;
				}
			}

			// The character's open effect and the progress polling happen only when the job is at
			// a download step; otherwise this coroutine ends here.
			if (job.CurrentJob is AsyncJob<IAssetDownloadWaitObject>)
			{
				AsyncJob<IAssetDownloadWaitObject> currentJob = (AsyncJob<IAssetDownloadWaitObject>)job.CurrentJob;

				// ダウンロード中はスリープさせない
				Screen.sleepTimeout = SleepTimeout.NeverSleep;

				// 立ち絵エフェクトを再生
				yield return this.StartCoroutine(this.characterContainer.OpenEffect());

				yield return null;

				// ダウンロード中はかなりメモリを食うので定期 GC をかける
				GameGC.Instance.StartContinuousCollection(10f);

				// Copies download progress into the bar once per frame until the whole job
				// finishes.
				while (job.IsDone == false)
				{
					this.uiProgressBar.value = currentJob.AsyncResult.DownloadProgress;
					yield return null;
				}

				// 待ち終わったので定期 GC 終了
				GameGC.Instance.StopContinuousCollection();
			}
		}

		/// <summary>
		/// ローディングを終了する処理を行う
		/// </summary>
		private IEnumerator FinalizeLoading()
		{
			SerializeJob job = this.param.Job;

			// The job may still be running if StartProgress skipped the download branch, so this
			// waits again.
			while (job.IsDone == false)
			{
				yield return null;
			}

			if (job.IsSuccess == false)
			{
				// 失敗したので失敗したときの処理を行う
                Action<Exception> handledExceptionLogger = (exception) =>
                {
                    CrittercismAndroid.LogHandledException(exception);
                };
                // Shows the asset-bundle error dialog, whose only option returns to the title, and
                // logs the exception as handled. The yield break means Finish never runs.
                var viewErrorJob = new AsyncErrorTransactionJob(job, "AssetBundle Error Dialog", HandlerInitializer.TxnCommReturnToTitleOnly, handledExceptionLogger);
				yield return JobManager.Run(viewErrorJob);
				yield break;
			}

			if (this.finishSeBank == null && this.audioProject != null)
			{
				// audioProject is set in StartProgress only when the audio project was available
				// at that point; otherwise no finish sound bank is loaded.
				this.finishSeBank = this.audioProject.GetBank(this.finishSeBankName);
				// Same wait as for the BGM bank; broken data leaves finishSeBank null, which turns
				// the finish sound off.
				while (this.finishSeBank.Status != AudioPartStatus.Loaded && this.finishSeBank.Status != AudioPartStatus.BrokenData)
				{
					yield return null;
				}

				if (this.finishSeBank.Status != AudioPartStatus.Loaded)
				{
					Debug.LogError("Invalid SoundBank Status : " + this.finishSeBank.Status);
					this.finishSeBank = null;
				}

				yield return null;
			}

			// すべての読み込み完了後に実行する共通の処理を呼び出す
			IJob postLoginJob = PostLoginJobCreator.Create(this.gameObject);
			// Post-login setup runs only after the download job has succeeded and the finish sound
			// bank has been requested when audio is available.
			JobManager.Run(postLoginJob);
			// Polls each frame because the job runs under JobManager, not under this coroutine.
			while (postLoginJob.IsDone == false)
			{
				yield return null;
			}

			// 失敗したならエラーを表示する
			if (postLoginJob.IsSuccess == false)
			{
				// On failure the bar is not filled and Finish is not started.
				Debug.LogError(postLoginJob.ErrorObj);
				yield break;
			}

			// 読み込みが終わったのでゲージを進める
			// ネット速度と PC のスペック次第でここまでくるのに時間がかかるので UI 更新が効く
			this.uiProgressBar.value = 1.0f;
			yield return null;

			// Finish runs as its own coroutine, so FinalizeLoading and the serial job end here.
			this.StartCoroutine(this.Finish());
		}

		/// <summary>
		/// 終了時の処理
		/// </summary>
		private IEnumerator Finish()
		{
			// 完了後にこれ以降処理されるとまずいので Touch 系をむこうでは触られないようにする
			GetComponent<TapSensor>().TapStarted -= this.HandleTapStarted;

			yield return null;
			// Lets a character swap that is under way finish before the finish animation covers
			// the screen.
			while (isChanging)
			{
				yield return null;
			}

			// Touch to Start アニメーション再生して
			this.GetComponent<Animation>().Play("DownloadFinished");
			// Plays "DownloadFinished" and waits for it to end before the looping "Glow" starts.
			while (this.GetComponent<Animation>().isPlaying)
			{
				yield return null;
			}

			// ループアニメーションへ移行
			this.GetComponent<Animation>().Play("Glow");

			yield return null;
        }

		private IEnumerator GoToNextScene()
		{
			// ループアニメーション終了
			this.GetComponent<Animation>().Stop("Glow");

			// 画面タッチで演出開始
			this.GetComponent<Animation>().Play("GoToNextScene");
			// Waits for the "GoToNextScene" animation before playing the finish sound.
			while (this.GetComponent<Animation>().isPlaying)
			{
				yield return null;
			}

			yield return null;
			// Resets the shared flag left over from ShowNext; with no finish bank, nothing needs
			// to be waited for.
			seCompleted = this.finishSeBank == null;
			// A sound bank that was set to null because its data was broken, or never loaded
			// because audio was unavailable, is skipped here and below.
			if (this.finishSeBank != null)
			{
				this.finishSeBank.PlayEvent("Horagai", (notice) =>
				{
					this.seCompleted = true;
				});
			}
			// Holds the scene change until the "Horagai" callback reports the sound is done.
			while (!seCompleted)
			{
				yield return null;
			}
			if (this.audioBank != null)
			{
				this.audioBank.Unload();
			}
			if (this.finishSeBank != null)
			{
				this.finishSeBank.Unload();
			}

			// Sleep is allowed again now that the download is over.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			// Control passes to the action given by the previous scene in the parameter.
			this.param.ViewGameSceneAction.Invoke();
		}

		//================================================================================
		// AnimationEvent
		//================================================================================

		public void OnStart()
		{
			// Called from an animation event; starts the same scene-exit sequence as a tap.
			this.StartCoroutine(this.GoToNextScene());
		}
	}
}
