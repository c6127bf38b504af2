/*
 * Plays a named UI particle prefab under this object, keeping instances in a
 * BattleParticleCacheManager so that a hidden effect is reused on the next Show instead of being
 * loaded again. Show reuses a cached instance or loads the prefab from EffectBasePath plus the
 * name, parents it here, and applies sorting order, sorting layer, render queue and layer to all
 * its renderers. Visibility is a fade alpha driven by a coroutine, multiplied by an external alpha
 * set from outside. Hide fades out when fadeDuration is positive and then returns every instance
 * to the cache. Suspend, Resume and the alpha setters act only on instances not in the cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.Particle;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// バトルのユーザーインターフェースのパーティクルプレーヤー クラスです。
    /// </summary>
    public class BattleUIParticlePlayer : GameBehaviour
    {
        /// <summary>
        /// パーティクルのソートレイヤーID。
        /// </summary>
        public enum SortingLayerID
        {
            /// <summary>
            /// デフォルト
            /// </summary>
            Default = 0,

            /// <summary>
            /// デフォルト＋1
            /// </summary>
            Default_plus_1 = 1,

            /// <summary>
            /// デフォルト－1
            /// </summary>
            Default_minus_1 = -1,
        }

        /// <summary>
        /// パーティクル名。
        /// </summary>
        [SerializeField]
        public string ParticleName; //prefab名、Resource.Loadで使われる名前

        /// <summary>
        /// リソースパス。
        /// </summary>
        [SerializeField]
        public string EffectBasePath = "Prefabs/Battle/Effects/UIEffect/";

        /// <summary>
        /// フェードアウトタイム。
        /// </summary>
        public float fadeDuration { get; set; }

        /// <summary>
        /// レイヤー名。
        /// </summary>
        [SerializeField]
        public string LayerName = "2DUI"; //特に指定がない場合はこのレイヤー名が設定される

        /// <summary>
        /// ソートオーダーオフセット。
        /// </summary>
        [SerializeField]
        public int SortingOrderOffset;

        /// <summary>
        /// ソートレイヤーID。
        /// </summary>
        [SerializeField]
        public SortingLayerID _SortingLayerID;

        /// <summary>
        /// 必要に応じてカスタムレンダーキューを変える
        /// </summary>
        [SerializeField]
        public int customRenderQueue = -1;

        /// <summary>
        /// 停止しているか。
        /// </summary>
        bool isSuspended = false;
        
        /// <summary>
        /// パーティクルキャッシュマネージャークラスのキャッシュ。
        /// </summary>
        BattleParticleCacheManager particleManager;

        /// <summary>
        /// フェードアップデータのコルーチン。
        /// </summary>
        IEnumerator fadePsUpdater = null;

        /// <summary>
        /// フェードアウト処理中か。
        /// </summary>
        bool isFadeouting = false;

        /// <summary>
        /// フェードアルファ。
        /// </summary>
        float fadeAlpha = 1.0f;

        /// <summary>
        /// 外部アルファ。
        /// </summary>
        float externalAlpha = 1.0f;

        /// <summary>
        /// フェードアルファ値を設定・結果を返します。
        /// </summary>
        /// <value>フェードアルファ値</value>
        float FadeAlpha
        {
            get
            {
                return this.fadeAlpha;
            }
            set
            {
                this.fadeAlpha = value;

                // Every fade step pushes fade alpha times external alpha to the live instances;
                // for example, fade 0.5 and external 0.8 give 0.4.
                this.Alpha = this.fadeAlpha * this.externalAlpha;
            }
        }

        /// <summary>
        /// アルファを緩やかに遷移するか。
        /// </summary>
        [SerializeField]
        bool changeAlphaSmoothly = false;

        /// <summary>
        /// アルファを緩やかに遷移するかを設定・結果を返します。
        /// </summary>
        /// <value>アルファを緩やかに遷移するか</value>
        public bool ChangeAlphaSmoothly
        {
            get
            {
                return this.changeAlphaSmoothly;
            }
            set
            {
                this.changeAlphaSmoothly = value;
            }
        }

        /// <summary>
        /// 外部アルファ値を設定・結果を返します。
        /// </summary>
        /// <value>外部アルファ値</value>
        public float ExternalAlpha
        {
            get
            {
                return this.externalAlpha;
            }
            set
            {
                this.externalAlpha = value;

                float newAlpha = this.fadeAlpha * this.externalAlpha;

                // With ChangeAlphaSmoothly, the combined value goes to each live instance through
                // SetExternalAlphaImmediately instead of through the Alpha setter.
                if (this.ChangeAlphaSmoothly)
                {
                    this.SetExternalAlphaImmediately(newAlpha);
                }
                else
                {
                    this.Alpha = newAlpha;
                }
            }
        }

        /// <summary>
        /// 内部アルファ値。
        /// </summary>
        float Alpha {
            set {
                // Before the first real Show there is no manager, so the value is dropped;
                // instances sitting in the cache are skipped.
                if (particleManager != null) {
                    foreach (BattleParticleInstance inst in particleManager.UsingList) {
                        if (!inst.IsCached) {
                            inst.Alpha = value;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 外部アルファ値をイミーディエイトで設定します。
        /// </summary>
        /// <param name="alpha">アルファ値</param>
        public void SetExternalAlphaImmediately(float alpha)
        {
            if (particleManager != null)
            {
                foreach (BattleParticleInstance inst in particleManager.UsingList)
                {
                    if (!inst.IsCached)
                    {
                        inst.SetExternalAlphaImmediately(alpha);
                    }
                }
            }
        }

        /// <summary>
        /// リソースパスを取得します。
        /// </summary>
        /// <param name="particleName">パーティクル名</param>
        /// <returns>リソースパス</returns>
        string GetResourcePath(string particleName)
        {
            // Plain concatenation, so EffectBasePath has to end with a separator; with the default
            // base, a name X resolves to Prefabs/Battle/Effects/UIEffect/X.
            string resourcePath = this.EffectBasePath + particleName;
            return resourcePath;
        }

        /// <summary>
        /// プレハブファイルを読み込みます。
        /// </summary>
        /// <param name="resourcePath">プレハブファイルのファイル名</param>
        /// <returns>プレハブファイルのゲームオブジェクト</returns>
        GameObject LoadPrefab(string resourcePath) {
            return ParticlePrefabManager.LoadPrefab(resourcePath);
        }

        /// <summary>
        /// プレハブファイルからオブジェクトを生成します。
        /// </summary>
        /// <param name="prefab">プレハブファイルのゲームオブジェクト</param>
        /// <returns>生成したオブジェクト</returns>
        GameObject CreateObject(GameObject prefab) {
            // A failed prefab load arrives here as null and ends creation without a log; a failed
            // Instantiate logs an error and returns null.
            if (prefab == null) {
                return null;
            }
            GameObject instance = Instantiate(prefab) as GameObject;
            if (instance == null) {
                Debug.LogError("failed to instatiate gameobject : " + prefab);
            }
            return instance;
        } 
       

        /// <summary>
        /// ソートオーダーオフセット、レイヤー、レンダーキューを追加します。
        /// </summary>
        /// <param name="instance">インスタンス化したオブジェクト</param>
        /// <param name="offset">ソートオーダーオフセット</param>
        /// <param name="layer">レイヤー名</param>
        void AddSortingOrderOffsetAndLayerAndRenderQueue(GameObject instance, int offset, int layer) {
            // Includes inactive children, so renderers switched off in the prefab get the same
            // settings; the offset is added to each renderer's own sortingOrder, keeping their
            // relative order, so orders 0 and 2 with offset 10 become 10 and 12.
            Renderer[] childrenRenderers = instance.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer render in childrenRenderers) {
                render.sortingOrder += offset;
                render.sortingLayerID = (int)_SortingLayerID;

                // A negative customRenderQueue writes -1, which Unity treats as the shader's own
                // queue; Renderer.material gives each renderer its own material instance, so the
                // shared asset is not changed.
                if (customRenderQueue >=0)
                {
                    render.material.renderQueue = customRenderQueue;
                }
                else
                {
                    render.material.renderQueue = -1;
                }
                render.gameObject.layer = layer;
            }
        }
        
        /// <summary>
        /// ショー状態か。
        /// </summary>
        /// <returns>ショー状態の場合はtrue</returns>
        public bool IsShowing() {
            // Returns false during a fade-out even though instances are still visible, which lets
            // Show start a new fade-in over it.
            if (particleManager == null) return false;
            if (isFadeouting) return false;
            return particleManager.UsingList.Find(x => x.isShowing()) != null;
        }

        /// <summary>
        /// 指定のパーティクル名でショー状態か。
        /// </summary>
        /// <param name="particleName">パーティクル名</param>
        /// <returns>ショー状態の場合はtrue</returns>
        public bool IsShowing(string particleName) {
            if (particleManager == null) return false;
            if (isFadeouting) return false;
            // Requires both the key the instance was registered under and the instance's own
            // showing state.
            return particleManager.UsingList.Find(inst => inst.key == particleName && inst.isShowing()) != null;
        }

        /// <summary>
        /// ショー状態にします。
        /// </summary>
        /// <param name="particleName">パーティクル名</param>
        public void Show(string particleName) {
            // ParticleName stays changed, so later calls to Show() and GetDuration() without a
            // name refer to this effect.
            ParticleName = particleName;
            Show(false);
        }

        /// <summary>
        /// パーティクルのインスタンスを生成します。
        /// </summary>
        /// <param name="particleName">パーティクル名</param>
        /// <returns>パーティクルのインスタンス</returns>
        BattleParticleInstance CreateInst(string particleName) {

            // A null or empty name creates nothing; the manager is made only on the first real
            // request, so alpha, Suspend and IsShowing calls before that do nothing or return
            // false.
            if (string.IsNullOrEmpty(particleName)) {
                return null;
            }
            if (particleManager == null) {
                particleManager = new BattleParticleCacheManager(gameObject, "caches");
                particleManager.NeverDisabled = true;
            }
            // A cached instance is returned as it is and skips the layer and sorting setup below,
            // which it received when it was first created here.
            BattleParticleInstance cacheInst = particleManager.LoadFromCache(particleName, Vector3.zero, Quaternion.identity);
            if (cacheInst != null) {
                return cacheInst;
            }

            string resourcePath = GetResourcePath(particleName);
            GameObject prefab = LoadPrefab(resourcePath);
            GameObject instance = CreateObject(prefab);
            if (instance == null) {
                return null;
            }
            // Registered under particleName, the key by which LoadFromCache, IsShowing and
            // GetDuration find it again.
            BattleParticleInstance inst = particleManager.RegistUsingList(instance, particleName);
            if (inst == null) {
                return null;
            }
            // LayerName must name a layer defined in the project; the renderers below get the same
            // layer.
            instance.layer = LayerMask.NameToLayer(LayerName);
            AddSortingOrderOffsetAndLayerAndRenderQueue(instance, SortingOrderOffset, instance.layer);
            return inst;
        }

        /// <summary>
        /// ショー状態にします。
        /// </summary>
        /// <param name="isForceShow">強制的に表示するか</param>
        public void Show(bool isForceShow = false) {
            // Without force, a second Show for an effect that is already showing does nothing, so
            // repeated calls do not stack instances.
            if (!isForceShow && IsShowing(ParticleName)) {
                return ;
            }
            // The fade-in below cancels a running fade-out before its end, so the instances it
            // was hiding go back to the cache now, as its end would have put them.
            if (isFadeouting && particleManager != null) {
                particleManager.StoreToCacheAll();
            }

            BattleParticleInstance inst = CreateInst(ParticleName);
            if (inst == null) {
                return ;
            }
            // Parented here and reset to local origin, identity rotation and unit scale, whether
            // it came from the cache or was just created.
            inst.instance.transform.parent = gameObject.transform;
            inst.instance.transform.localPosition = Vector3.zero;
            inst.instance.transform.localRotation = Quaternion.identity;
            inst.instance.transform.localScale = Vector3.one;
            // A player suspended before Show also suspends each new instance, so every instance
            // matches the last Suspend or Resume.
            if (isSuspended) {
                inst.Suspend();
            }
            // With a positive fadeDuration, the fade coroutine ramps FadeAlpha from 0 up to 1;
            // with zero, no fade is started here.
            if (fadeDuration > 0.0f) {
                StartFade(fadeDuration, true, inst);
            }
            // The external alpha is written onto the new instance only when it is below 1; for
            // example, 0.5 is applied and 1 is not written.
            if (ExternalAlpha < 1f) {
                inst.Alpha = ExternalAlpha;
            }
        }

        /// <summary>
        /// 非表示状態にします。
        /// </summary>
        /// <param name="fadeTimeSpan">フェードアウトタイム</param>
        public void Hide(float fadeTimeSpan = 0.2f) {
            // Nothing happens when no instance is showing or a fade-out is already running; the
            // fade length comes from fadeDuration, and with zero the instances go back to the
            // cache at once.
            if (!IsShowing() || isFadeouting) {
                return ;
            }
            if (fadeDuration > 0.0f) {
                this.StartFade(fadeDuration, false);
            }
            else if (particleManager != null) {
                particleManager.StoreToCacheAll();
            }
        }
        
        /// <summary>
        /// 処理を停止します。
        /// </summary>
        public void Suspend() {
            // The flag is kept even without a manager, so instances created later by Show start
            // suspended.
            isSuspended = true;
            if (particleManager == null) {
                return;
            }
            foreach (BattleParticleInstance inst in particleManager.UsingList) {
                if (!inst.IsCached) {
                    inst.Suspend();
                }
            }
        }

        /// <summary>
        /// 処理を再開します。
        /// </summary>
        public void Resume() {
            // Clears the flag for future instances and resumes only the live ones; cached
            // instances keep whatever state they were stored with.
            isSuspended = false;
            if (particleManager == null) {
                return;
            }
            foreach (BattleParticleInstance inst in particleManager.UsingList) {
                if (!inst.IsCached) {
                    inst.Resume();
                }
            }
        }

        /// <summary>
        /// フェードを開始します。
        /// </summary>
        /// <param name="duration">時間</param>
        /// <param name="isFadeIn">フェードインか</param>
        /// <param name="instance">バトルパーティクルインスタンス</param>
        void StartFade(float duration, bool isFadeIn, BattleParticleInstance instance = null) {
            // Only one fade runs at a time: starting a new fade stops the previous coroutine, so a
            // fade-in begun during a fade-out takes over from it.
            if (fadePsUpdater != null) {
                StopCoroutine(fadePsUpdater);
                fadePsUpdater = null;
            }
            
            // While true, IsShowing reports false and Hide returns early, until PsFadeUpdate
            // finishes the fade-out.
            isFadeouting = !isFadeIn;

            // StartCoroutine runs the first step right away, so FadeAlpha is set for time 0 before
            // this method returns.
            fadePsUpdater = PsFadeUpdate(duration, isFadeIn);
            StartCoroutine(fadePsUpdater);
        }

        /// <summary>
        /// フェードアップデートを開始します。
        /// </summary>
        /// <param name="duration">時間</param>
        /// <param name="isFadeIn">フェードインか</param>
        /// <returns>コルーチンイテレーター</returns>
        IEnumerator PsFadeUpdate(float duration, bool isFadeIn) {
            // Each frame sets FadeAlpha to the elapsed time over the duration, reversed for a
            // fade-out; for example, duration 0.2 at 0.05 s gives 0.25 for a fade-in and 0.75 for
            // a fade-out.
            float time = 0.0f;

            while (time < duration) {
                float factor = Mathf.Clamp01(time / duration);
                if (!isFadeIn)
                {
                    factor = 1.0f - factor;
                }
                FadeAlpha = factor;

                time += Time.deltaTime;

                yield return null;
            }
            // The loop stops before the factor reaches the end, so a fade-in is set to 1 here
            // and a fade-out ends with the instances returned to the cache.
            if (!isFadeIn) {
                if (particleManager != null) {
                    particleManager.StoreToCacheAll();
                }
                isFadeouting = false;
            }
            else {
                FadeAlpha = 1.0f;
            }
        }

        /// <summary>
        /// 時間を取得します。
        /// </summary>
        /// <returns>時間</returns>
        public float GetDuration() {
            // Uses the current ParticleName, which Show(string) last set.
            return GetDuration(ParticleName);
        }

        /// <summary>
        /// 指定のパーティクル名で時間を取得します。
        /// </summary>
        /// <param name="particleName">パーティクル名</param>
        /// <returns>時間</returns>
        public float GetDuration(string particleName) {
            // Returns 0 when nothing has been created or no instance has this key; otherwise the
            // first instance registered under the name answers, whether it is cached or not.
            if (particleManager == null) return 0.0f;
            var inst = particleManager.UsingList.Find(x => x.key == particleName);
            if (inst != null) {
                return inst.GetDuration();
            }

            return 0.0f;
        }    
    }
}
