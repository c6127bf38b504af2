/*
 * Drives a light's flashes by randomly choosing between a wait and one of several weighted
 * Animation clips, re-rolling each time nothing is playing and no wait is pending. An instance can
 * instead be synced to another Rmc3DLightning: it stops its own loop and copies the other light's
 * intensity every LateUpdate, saving its own intensity once so that ClearSyncLightning can restore
 * it. CreateLightning loads the prefab from Resources and hands it back inactive; Play activates
 * it and starts the loop unless it is synced, and Stop deactivates it. Helpers restrict the light
 * to one layer, reparent it without losing its local pose, and mute its sound player.
 */
using UnityEngine;
using System.Collections;

using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// Both components are required because the light's intensity is what the clips and the sync
    /// change, and the Animation component plays the clips.
    /// </summary>
    [RequireComponent(typeof(Light))]
    [RequireComponent(typeof(Animation))]
    public class Rmc3DLightning : GameBehaviour
    {
        #region 光アニメーション関数
        /* ==========================================================================================
         * アニメーション
         * ========================================================================================== */
        [System.Serializable]
        public class AnimationData
        {
            /// <summary>
            /// A clip name with an integer weight; its chance is its prob divided by TotalProb.
            /// </summary>
            public string clipName;
            public int prob;
        }

        [System.Serializable]
        public class RandomInterval
        {
            public float intervalMin = 2.0f;
            public float intervalMax = 4.0f;
            /// <summary>
            /// The weight for picking a wait instead of a clip; 100 / 3 is integer division, so the
            /// default is 33.
            /// </summary>
            public int prob = 100 / 3;
        }
        #endregion

        #region キャッシュ
        /* ==========================================================================================
         * ライト
         * ========================================================================================== */
        Light _lightCache;
        /* ==========================================================================================
         * アニメーション
         * ========================================================================================== */
        Animation _animationCache;
        #endregion


        /* ==========================================================================================
         * 光アニメーションインスタンス
         * ========================================================================================== */
        [SerializeField]
        AnimationData[] animationData = new AnimationData[0];

        [SerializeField]
        RandomInterval randomInterval = new RandomInterval();


        /// <summary>
        /// When set, this light mirrors the parent's intensity and does not run its own random
        /// loop.
        /// </summary>
        Rmc3DLightning syncParent;

        /// <summary>
        /// The running random loop, kept so that Stop, Play and SyncLightning can end it.
        /// </summary>
        IEnumerator lightningRoutine;




        /// <summary>
        /// -1 means not yet computed; once summed, the value is reused, so later edits to any prob
        /// are not picked up.
        /// </summary>
        private int TotalProbCache = -1;
        private int TotalProb
        {
            get
            {
                if (TotalProbCache >= 0)
                {
                    return TotalProbCache;
                }

                int total = 0;
                // Negative weights count as 0 in the total.
                total += Mathf.Max(randomInterval.prob, 0);
                foreach (var data in animationData)
                {
                    total += Mathf.Max(data.prob, 0);
                }
                TotalProbCache = total;
                return total;
            }
        }



        public Light _light
        {
            get
            {
                if (_lightCache == null)
                {
                    _lightCache = GetComponent<Light>();
                }
                return _lightCache;
            }
        }



        /// <summary>
        /// -1 means no intensity has been saved; any value of 0 or more is the intensity the light
        /// had before its first sync.
        /// </summary>
        float preSyncLightIntensity = -1;


        /* ==========================================================================================
         * アニメーション
         * ========================================================================================== */
        Animation _animation
        {
            get
            {
                if (_animationCache == null)
                {
                    _animationCache = GetComponent<Animation>();
                }
                return _animationCache;
            }
        }



        #region アニメーション
        /// <summary>
        /// The copy runs in LateUpdate, after Unity has evaluated this frame's animations, so the
        /// parent's animated intensity is current.
        /// </summary>
        void LateUpdate()
        {
            if (syncParent != null)
            {
                // Drops the sync once the parent's object is gone, which also restores the saved
                // intensity.
                if (syncParent.gameObject == null)
                {
                    ClearSyncLightning();
                    return;
                }
                _light.intensity = syncParent._light.intensity;
            }
        }

        /* ==========================================================================================
         * レイヤー名を設定
         * ========================================================================================== */
        public void SetLayerName(string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            // Lights only the one named layer; for example, layer 8 gives a mask of 256. The
            // object is moved to that layer as well.
            _light.cullingMask = 1 << layer;
            gameObject.layer = layer;
        }

        /* ==========================================================================================
         * 親を設定
         * ========================================================================================== */
        public void SetParent(GameObject parent)
        {
            Vector3 pos = this.transform.localPosition;
            Quaternion rot = this.transform.localRotation;
            Vector3 scale = this.transform.localScale;
            // Assigning transform.parent keeps the world pose, so the local values saved
            // beforehand are written back to keep the prefab's local placement under the new
            // parent.
            this.transform.parent = parent.transform;

            this.transform.localPosition = pos;
            this.transform.localRotation = rot;
            this.transform.localScale = scale;
        }


        /// <summary>
        /// Deactivating the object also stops its Animation and its coroutines, so the light goes
        /// dark and does not re-roll until Play is called.
        /// </summary>
        public void Stop()
        {
            /* ==========================================================================================
             * えぐいやつ潰してる
             * ========================================================================================== */
            if (lightningRoutine != null)
            {
                StopCoroutine(lightningRoutine);
                lightningRoutine = null;
            }

            /* ==========================================================================================
             * バイバイ☆
             * ========================================================================================== */
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The object is activated before the coroutine starts because Unity cannot start a
        /// coroutine on an inactive object.
        /// </summary>
        public void Play()
        {
            /* ==========================================================================================
             * えぐいやつ潰してる
             * ========================================================================================== */
            if (lightningRoutine != null)
            {
                StopCoroutine(lightningRoutine);
                lightningRoutine = null;
            }

            /* ==========================================================================================
             * パカーーーー☆
             * ========================================================================================== */
            gameObject.SetActive(true);

            // A synced light only needs to be active, since LateUpdate copies its intensity.
            if (syncParent != null)
            {
                return;
            }

            lightningRoutine = PlayLightningBody();
            StartCoroutine(lightningRoutine);
        }

        /// <summary>
        /// Each frame either rolls a new choice or lets a wait or clip run out; the loop never ends
        /// on its own and stops only through Stop, Play, SyncLightning or deactivation.
        /// </summary>
        IEnumerator PlayLightningBody()
        {
            var intervalTime = 0f;
            while (true)
            {
                // A new roll happens only when no clip is playing and the previous wait has run
                // out.
                if (_animation.isPlaying == false && intervalTime <= 0)
                {
                    // The integer Random.Range excludes its maximum, so the roll lies in 0 to
                    // TotalProb - 1.
                    var prob = UnityEngine.Random.Range(0, TotalProb);
                    // For example, with a wait weight of 33 and clips weighted 20 and 47, the
                    // total is 100. A roll of 10 picks a wait, a roll of 40 becomes 7 and plays
                    // the first clip, and a roll of 60 becomes 27, then 7, and plays the second
                    // clip.
                    if (prob < randomInterval.prob)
                    {
                        // The float Random.Range includes both ends, so the wait lasts from
                        // intervalMin to intervalMax seconds.
                        intervalTime = UnityEngine.Random.Range(randomInterval.intervalMin, randomInterval.intervalMax);
                    }
                    else
                    {
                        prob -= randomInterval.prob;
                        foreach (var data in animationData)
                        {
                            if (prob < data.prob)
                            {
                                _animation.Play(data.clipName);
                                break;
                            }
                            prob -= data.prob;
                        }
                    }
                }

                // The wait counts down in real time, and no clip plays until it reaches 0.
                if (intervalTime > 0)
                {
                    intervalTime -= Time.deltaTime;
                }
                yield return null;
            }
        }
        #endregion

        #region  SE
        public void SetMuteSE(bool isMute)
        {
            // The sound player is looked up on every call rather than cached; if it is missing,
            // the call only logs an error.
            var randomPlayer = GetComponent<DeALAudioRandomPlayer>();
            if (randomPlayer == null)
            {
                Debug.LogError("DeALAudioRandomPlayer is null");
                return;
            }
            randomPlayer.Mute = isMute;
        }
        #endregion

        #region sync
        /// <summary>
        /// The random loop is stopped so that only the parent drives the intensity; the object's
        /// active state is left unchanged.
        /// </summary>
        public void SyncLightning(Rmc3DLightning syncParent)
        {
            this.syncParent = syncParent;
            if (lightningRoutine != null)
            {
                StopCoroutine(lightningRoutine);
                lightningRoutine = null;
            }
            // The intensity is saved only once, so syncing again to another parent keeps the value
            // the light had before its first sync.
            if (preSyncLightIntensity < 0)
            {
                preSyncLightIntensity = _light.intensity;
            }
        }

        public void ClearSyncLightning()
        {
            this.syncParent = null;
            // The saved value is kept after restoring, so a later sync and clear restores the same
            // intensity.
            if (preSyncLightIntensity >= 0)
            {
                _light.intensity = preSyncLightIntensity;
            }
        }

        #endregion

        #region Create 作って置いて持ってくるか
        /// <summary>
        /// Returns null and logs an error if the prefab cannot be loaded or has no Rmc3DLightning;
        /// otherwise it returns the new instance inactive, and Play is what turns it on.
        /// </summary>
        public static Rmc3DLightning CreateLightning(string prefabPath, GameObject parent = null)
        {
            var loadMode = Rmc3DUtil.LoadMode.FromResources;
            // The prefab is loaded from Resources through Rmc3DUtil, with the .prefab extension
            // and an empty string as the fourth argument.
            var prefab = Rmc3DUtil.Load(loadMode, prefabPath, ".prefab", "") as GameObject;
            if (prefab == null)
            {
                Debug.LogError(string.Format("failed to Rmc3DUtil.Load( {0}, {1}, {2}, {3} )", loadMode, prefabPath, ".prefab", ""));
                return null;
            }

            var instance = GameObject.Instantiate(prefab) as GameObject;

            // The instance is deactivated right away, so it neither shows nor animates before
            // Play.
            instance.SetActive(false);
            var lightning = instance.GetComponent<Rmc3DLightning>();
            if (lightning == null)
            {
                Debug.LogError(string.Format("failed to GetComponent<Rmc3DLightning>, prefab [{0}]", prefabPath));
                // Destroys the instance that lacks the component, so a failed call leaves no stray
                // object in the scene.
                GameObject.Destroy(instance);
                return null;
            }

            if (parent != null)
            {
                // 稲妻を光らせるのをやる部品に親ができたのね
                lightning.SetParent(parent);
            }
            return lightning;
        }
        #endregion 
    }
}
