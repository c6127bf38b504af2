/*
 * Base class for a particle effect whose prefab path and loop-particle paths come from subclasses.
 * Initialize instantiates the prefab as a child, gathers its particle systems, stops them, and
 * adds the effect's removal to destroy, which OnDestroy invokes. Play, PlayLoopPart and
 * PlayWithoutLoopPart activate the object and start GetPlayRoutine with different start times,
 * optional fades and an optional play time. Stop starts GetStopRoutine, which fades the loop
 * particles out and then stops the root. Alpha changes are made by rewriting each system's
 * startColor, and every routine checks for references cleared by RemoveEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.ParticleEffect
{
    /// <summary>
    /// エフェクトの制御を行う基底クラスです。
    /// </summary>
    public abstract class ParticleEffectControllerBase : GameBehaviour, IParticleEffectController
    {
        /// <summary>
        /// ループパーティクルの再生開始位置。
        /// </summary>
        protected abstract float LoopPartStartAt { get; }

        /// <summary>
        /// エフェクトのPrefabファイルパス。
        /// </summary>
        protected abstract string EffectPrefabPath { get; }

        /// <summary>
        /// Starting with an empty handler means OnDestroy can invoke destroy without a null check,
        /// even if Initialize never ran.
        /// </summary>
        protected event Action destroy = () => { };

        /// <summary>
        /// プレハブを利用してインスタンス化されたエフェクトのRoot
        /// </summary>
        protected GameObject EffectGameObject { get { return effectGameObject; } }

        /// <summary>
        /// エフェクトのRootパーティクル
        /// </summary>
        ParticleSystem rootParticle;

        /// <summary>
        /// 全エフェクトの ParticleSystem
        /// </summary>
        ParticleSystem[] particles;

        /// <summary>
        /// ループパーティクルパス（エフェクトルートからの相対パス）のリスト。
        /// </summary>
        protected abstract List<string> LoopParticleRelativePaths { get; }

        /// <summary>
        /// loopのparticle。
        /// </summary>
        ParticleSystem[] loopParticles;

        /// <summary>
        /// インスタンス化したゲームオブジェクト
        /// </summary>
        GameObject effectGameObject;

        /// <summary>
        /// 削除時処理。
        /// </summary>
        protected virtual void OnDestroy()
        {
            destroy();
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public virtual void Initialize()
        {
            // The prefab is instantiated at this object's position with no rotation, then parented
            // to this object. The first child of the instance's root is taken as the root particle
            // system, and all systems under it are gathered.
            var prefab = ParticlePrefabManager.LoadPrefab(EffectPrefabPath);

            // プレハブをインスタンス化して、effectGameObjectに設定。
            effectGameObject = Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;

            // 展開した時にどのgameoboject直下になるかで処理をきる可能性が出てくるので、最初から指定しておく
            effectGameObject.transform.parent = this.transform;

            // ルートパーティクルを取得
            rootParticle = effectGameObject.transform.GetChild(0).GetComponent<ParticleSystem>();

            // 子 (全部);
            particles = effectGameObject.GetComponentsInChildren<ParticleSystem>();

            // ループパーティクルを配列に取得。
            List<ParticleSystem> loopParticles = new List<ParticleSystem>();
            // A path is skipped when no child is found at it, when the child has no
            // ParticleSystem, or when that system does not loop. loopParticles therefore holds
            // only looping systems, and may be empty.
            foreach (string loopParticleRelativePath in LoopParticleRelativePaths)
            {
                // ループパーティクルを取得。
                Transform loopPaticleTransform = effectGameObject.transform.FindChild(loopParticleRelativePath);
                if (loopPaticleTransform != null)
                {
                    // ループパーティクルをリストに追加。
                    ParticleSystem ps = loopPaticleTransform.GetComponent<ParticleSystem>();
                    if ((ps != null) && (ps.loop))
                    {
                        loopParticles.Add(ps);
                    }
                }
            }
            this.loopParticles = loopParticles.ToArray();

            // Stopping the root with its children leaves the whole effect idle until one of the
            // play methods runs.
            rootParticle.Stop(true);
            // The instance is removed when this component is destroyed, which also nulls the
            // cached particle references that the routines check.
            destroy += () => RemoveEffect();
        }

        /// <summary>
        /// エフェクトを再生(最初からループ部分まで再生します)
        /// </summary>
        /// <param name="callback">コールバック。</param>
        public void Play(Action callback)
        {
            gameObject.SetActive(true);
            // Plays from the start with no fade and no timed stop. The callback runs as described
            // in GetPlayRoutine.
            StartCoroutine(GetPlayRoutine(0, null, null, null, callback));
        }

        /// <summary>
        /// ループパーティクルの再生を開始する。
        /// </summary>
        /// <param name="startDuration">フェイドインの時間</param>
        public void PlayLoopPart(float? startDuration)
        {
            gameObject.SetActive(true);
            // Starts at LoopPartStartAt, with an optional fade-in of startDuration seconds and no
            // callback.
            StartCoroutine(GetPlayRoutine(LoopPartStartAt, null, startDuration, null, null));
        }

        /// <summary>
        /// ループ開始位置まで再生してからループパーティクルの再生を終了し、指定した時間フェードアウトする
        /// </summary>
        /// <param name="stopDuration">フェイドアウト時間</param>
        /// <param name="callback">コールバック。</param>
        public void PlayWithoutLoopPart(float? stopDuration, Action callback)
        {
            gameObject.SetActive(true);
            // Plays from 0 for LoopPartStartAt seconds, then stops with a fade of stopDuration
            // seconds (0 when null), and calls the callback after the stop completes.
            StartCoroutine(GetPlayRoutine(0, LoopPartStartAt, null, stopDuration, callback));
        }

        /// <summary>
        /// エフェクトを停止
        /// </summary>
        /// <param name="callback">コールバック。</param>
        public void Stop(float duration, Action callback)
        {
            gameObject.SetActive(true);
            // The object is activated first because coroutines can run only on an active
            // GameObject.
            StartCoroutine(GetStopRoutine(duration, callback));
        }

        /// <summary>
        /// 再生時処理。
        /// </summary>
        /// <param name="startAt">指定パーティクルの再生開始位置。</param>
        /// <param name="playDuration">エフェクトの再生時間。</param>
        /// <param name="startDuration">フェイドインの時間</param>
        /// <param name="stopDuration">フェイドアウトの時間</param>
        /// <param name="callback">コールバック。</param>
        /// <returns>処理。</returns>
        IEnumerator GetPlayRoutine(
            float startAt,
            float? playDuration,
            float? startDuration,
            float? stopDuration,
            Action callback
            )
        {
            // The routine waits one frame before it reads any particle state.
            yield return null;

            // A null root means RemoveEffect has already run or Initialize never did; the callback
            // still runs, so callers are not left waiting.
            if (rootParticle == null)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            // 再生中でなければ
            if (!rootParticle.isPlaying)
            {
                // フェードインなら透明で初期化
                var initialAlpha = startDuration == null ? 1 : 0;
                // Alpha starts at 0 when a fade-in is requested and at 1 otherwise; the iTween
                // tween then raises every system's alpha from 0 to 1 over startDuration.
                UpdateAlpha(particles, initialAlpha);

                if (startDuration != null)
                {
                    Action<float> onUpdate = val =>
                    {
                        UpdateAlpha(particles, val);
                    };

                    // 透明から始まる
                    iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0f,
                        "to", 1f,
                        "easetype", iTween.EaseType.easeInQuad,
                        "time", startDuration.Value,
                        "onupdate", onUpdate
                        ));
                }

                // ループ部分から再生する場合は時間を変更
                foreach (var ps in particles)
                {
                    if (ps != null)
                    {
                        ps.Play();
                        // Only non-looping systems jump to startAt; looping ones start at 0. E.g.
                        // with startAt 1.5, one-shot bursts skip their first 1.5 seconds.
                        if ((startAt != 0) && (!ps.loop))
                        {
                            ps.time = startAt;
                        }
                    }
                }
            }

            // 滞在時間設定のある場合
            if (playDuration.HasValue)
            {
                // 滞在時間再生
                yield return new WaitForSeconds(playDuration.Value);

                // 停止設定
                if (stopDuration == null)
                {
                    // A timed play with no fade requested stops with a duration of 0.
                    stopDuration = 0;
                }

                // Stop's callback clears stopping, so the loop below waits until the stop routine
                // has finished.
                bool stopping = true;

                // エフェクト停止
                Stop(stopDuration.Value, () => { stopping = false; });

                // 再生終了待機
                while (stopping)
                {
                    yield return null;
                }
            }

            // コールバック設定
            if (callback != null)
            {
                // With loop particles present, the effect never ends by itself, so the callback
                // runs at once. Otherwise the routine polls every frame until no system is alive,
                // then calls back.
                if (loopParticles.Length > 0)
                {
                    // ループパーティクルがあるなら
                    callback();
                }
                else
                {
                    // 再生終了まで待つ
                    while (true)
                    {
                        bool playing = false;
                        foreach (var ps in particles)
                        {
                            if (ps != null && ps.IsAlive())
                            {
                                playing = true;
                                break;
                            }
                        }
                        if (!playing)
                        {
                            break;
                        }

                        yield return null;
                    }
                    callback();
                }
            }
        }

        /// <summary>
        /// 停止時の処理。
        /// </summary>
        /// <param name="callback">コールバック。</param>
        /// <returns>処理。</returns>
        IEnumerator GetStopRoutine(float duration,Action callback)
        {
            // 何かの事情でOnDestroyが呼ばれているなら
            if (rootParticle == null || particles == null)
            {
                // RemoveEffect nulls these arrays, so a stop that arrives after removal only runs
                // the callback.
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            // 一つでも再生中なら
            var playingParticle = Array.Find(particles, ps => ps.isPlaying);
            // When no system is playing there is nothing to fade, and the callback runs at once.
            if (playingParticle == null)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            // Prewarm と Unityの再生タイミングによっては
            // 表示されてはいけないパーティクルが表示されているので隠します
            UpdateAlpha(particles, 0);

            // All systems are set to alpha 0 at once; the tween then drives only the loop
            // particles from 1 to 0, so they are the only part that fades.
            bool completed = false;

            Action<float> onUpdate = val =>
            {
                UpdateAlpha(loopParticles, val);
            };

            Action onComplete = () => completed = true;
                    
            // 不透明から透明へ
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1f,
                "to", 0f,
                "easetype", iTween.EaseType.easeOutQuad,
                "time", duration,
                "onupdate", onUpdate,
                "oncomplete", onComplete
                ));

            // The wait also ends if RemoveEffect clears rootParticle during the fade.
            while ((rootParticle != null) && (!completed))
            {
                yield return null;
            }

            if (rootParticle != null)
            {
                // ループパーティクルの再生を停止。
                rootParticle.Stop(true);
            }

            // 全体Alphaを戻す
            UpdateAlpha(particles, 1);

            // Alpha is restored to 1 after the stop, so a later play without a fade-in starts
            // fully opaque.
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// パーティクルのalpha値更新
        /// </summary>
        /// <param name="particles"></param>
        /// <param name="alphaValue"></param>
        void UpdateAlpha(ParticleSystem[] particles, float alphaValue)
        {
            // A null array, as left by RemoveEffect, is ignored.
            if (particles == null)
            {
                return;
            }

            foreach (var ps in particles)
            {
                if (ps != null)
                {
                    // Only startColor alpha is changed, so the new alpha applies to particles
                    // emitted afterwards, with other color channels kept.
                    var color = ps.startColor;
                    color.a = alphaValue;
                    ps.startColor = color;
                }
            }
        }

        /// <summary>
        /// エフェクト削除。
        /// </summary>
        void RemoveEffect()
        {
            // Clearing all references after Destroy makes repeat calls do nothing, and lets the
            // routines detect that the effect is gone.
            if (effectGameObject != null)
            {
                Destroy(effectGameObject);
                effectGameObject = null;
                rootParticle = null;
                particles = null;
                loopParticles = null;
            }
        }
    }
}
