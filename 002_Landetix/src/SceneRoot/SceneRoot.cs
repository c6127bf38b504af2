/*
 * Base for scene roots that decides at Start whether login and asset download still have to run,
 * and reaches the virtual Initialize only after that pipeline succeeds. The public Scene...
 * methods called by scene switching forward to protected virtual hooks, and unload also clears the
 * particle prefab cache. Login state lives in a static field shared by every root.
 */
using System.Collections;

using TeldaRel;
using TeldaRel.AssetBundle;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.TabletBackground;
using Landetix.GameComponent.Login;

using UnityEngine;

namespace Landetix.SceneRoot
{
    public class SceneRoot : GameBehaviour
    {
        /// <summary>
        /// Assigned only in Start and never reset here, so the login pipeline is started at most
        /// once, by the first root that sees no composer and a server timestamp of 0.
        /// </summary>
        private static JobComposer loginJobComposer = null;

        private void AddCommonBackground()
        {
            TabletBackgroundManager.Display();
        } 

        /// <summary>
        /// With no composer and no server time yet, device settings are applied and Initialize
        /// waits for the login pipeline. Otherwise Initialize runs at once. The common background
        /// is shown on both paths.
        /// </summary>
        protected virtual void Start()
        {            
        
            if(ReferenceEquals(loginJobComposer, null) &&
               ServerTime.Timestamp == 0)
            {
                DeviceSpec.SetupSettingsBasedOnDeviceSpec();

                loginJobComposer = CreateLoginJobComposer();
                StartCoroutine(CallInitialize(loginJobComposer));
            }
            else
            {
                // skip login. go title directly
                Initialize();
            }

            AddCommonBackground();
        }


        /// <summary>
        /// Waits one frame, then runs the composer and polls it every frame. Initialize is reached
        /// only if the title load, asset processing and post-login jobs all succeed; the first
        /// failure is logged and the coroutine stops.
        /// </summary>
        IEnumerator CallInitialize(JobComposer jobComposer)
        {
            yield return null;

            jobComposer.Run();

            float progress = 0f;

            while (!jobComposer.IsAllDone)
            {
                var assetBundleDownloadJob = jobComposer.AssetBundleDownloadJob;

                if (assetBundleDownloadJob.IsBusy)
                {
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                    IAssetDownloadWaitObject assetWait = assetBundleDownloadJob.AsyncResult;
                    // Progress is logged only once it has risen by more than 0.05. For example,
                    // from 0 a value of 0.06 is logged, and the next log needs more than 0.11.
                    if (assetWait.DownloadProgress - progress > 0.05f)
                    {
                        progress = assetWait.DownloadProgress;
                        Debug.Log("Asset Downloading ... " + (progress * 100.0f).ToString("0") + "%");
                    }
                }

            
                yield return null;
            }

            if (!jobComposer.TitleLoadJob.IsSuccess)
            {
                Debug.LogError(jobComposer.TitleLoadJob.ErrorObj);
                yield break;
            }

            if (!jobComposer.AllAssetProcessJob.IsSuccess)
            {
                Debug.LogError(jobComposer.AllAssetProcessJob.ErrorObj);
                yield break;
            }

            IJob postLoginJob = CreatePostLoginJob();
            JobManager.Run(postLoginJob);
            while (!postLoginJob.IsDone)
            {
                yield return null;
            }
            if (!postLoginJob.IsSuccess)
            {
                Debug.LogError(postLoginJob.ErrorObj);
                yield break;
            }

            // The local notifications, as the title sets them up after its login (TitleRoot).
            Singleton<LocalNotificationManager>.Instance.Setup();

            // Here, asset bundle processed completely.
            Initialize();
        }

        /// <summary>
        /// Subclasses call base.Initialize first, so the mypage log is sent before their own setup.
        /// </summary>
        protected virtual void Initialize()
        {
            
            SendMypageLog();
        }

        protected virtual void SendMypageLog()
        {
            HadoopLogs.MypageLog mypagelog = new HadoopLogs.MypageLog();
            mypagelog.Send();
        }

        /// <summary>
        /// The subclass hook runs before the particle prefab cache is cleared.
        /// </summary>
        public void SceneUnloadStarted()
        {
            OnSceneUnloadStarted();
            ParticlePrefabManager.ClearCacheAll();
        }

        protected virtual void OnSceneUnloadStarted()
        {
        }

        public void SceneLoadFinished()
        {
            OnSceneLoadFinished();
        }

        protected virtual void OnSceneLoadFinished()
        {
        }

        public void SceneTransitionFinished()
        {
            OnSceneTransitionFinished();
        }

        protected virtual void OnSceneTransitionFinished()
        {
        }

        public void SceneSwitchCompleted()
        {
            Debug.Log(string.Format("<color=cyan>SceneTransitionFinished: {0}</color>", GetType().Name));
            // Releases the touch guard held under the SceneSwitcher.SwitchScene key before the
            // subclass hook runs.
            TouchGuardManager.UnguardAllIfNecessary("SceneSwitcher.SwitchScene");
            OnSceneSwitchCompleted();
        }

        protected virtual void OnSceneSwitchCompleted()
        {
        }

        protected virtual JobComposer CreateLoginJobComposer()
        {
            return LoginJobCreator.Create();
        }

        protected virtual IJob CreatePostLoginJob()
        {
            return PostLoginJobCreator.Create(gameObject);
        }

        internal virtual void OnGUI()
        {
            // Draws the label only in debug builds with the touch debug view enabled and at least
            // one touch active.
            if (Debug.isDebugBuild &&
                DeviceSpec.IsTouchDebugView &&
                0 < Input.touches.Length)
	        {
		        GUI.Label(new Rect(Screen.width - 150, Screen.height - 50, 150, 50), "Touch!!", DeviceSpec.TouchDebugViewStyle);
	        }
        }
    }
}
