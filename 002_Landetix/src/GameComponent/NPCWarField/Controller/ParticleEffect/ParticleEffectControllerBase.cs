/*
 * Loads a particle effect prefab, places an instance under this object, and plays, loops or fades
 * it out on request. Initialize must run first: it finds every particle system in the instance and
 * the subset named as looping, then leaves the effect stopped. Play, PlayLoopPart and
 * PlayWithoutLoopPart start a coroutine that can fade in, start every system from a chosen time,
 * and can stop the effect after a set time before calling back. Stop fades the looping systems
 * out, stops the root and restores alpha. When this object is destroyed the instance is removed
 * and its references are cleared, so later routines just run their callback and end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.Particle;

namespace Landetix.GameComponent.NPCWarField.Controller.ParticleEffect {
    public abstract class ParticleEffectControllerBase : GameBehaviour, IParticleEffectController {
        /// <summary>
        /// Playback time in seconds where the loop section begins; PlayLoopPart seeks every system
        /// to it, and PlayWithoutLoopPart plays for this many seconds and then stops.
        /// </summary>
        protected abstract float LoopPartStartAt { get; }
        protected abstract string EffectPrefabPath { get; }
        /// <summary>
        /// Paths are resolved with FindChild under the instance; a path that finds nothing, or
        /// finds an object without a ParticleSystem, is skipped.
        /// </summary>
        protected abstract List<string> LoopParticleRelativePaths { get; }

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check; Initialize adds
        /// the effect removal to it.
        /// </summary>
        protected event Action destroy = () => {};

        private ParticleSystem rootParticle; //!< エフェクト全体を制御するルートのパーティクルシステム
        private ParticleSystem[] particles;  //!< 停止制御対象となるパーティクルシステム
        private ParticleSystem[] loopParticles;//!< ループ再生が有効なパーティクルシステム
        private GameObject effectGameObject; //!< エフェクトの表示を行うゲームオブジェクト

        protected GameObject EffectGameObject {
            get {
                return effectGameObject;
            }
        }

        protected virtual void OnDestroy() {
            destroy();
        }

        public virtual void Initialize() {
            GameObject prefab = ParticlePrefabManager.LoadPrefab(EffectPrefabPath);
            effectGameObject = Instantiate(prefab, transform.position,
                                           UnityEngine.Quaternion.identity) as GameObject;
            effectGameObject.transform.parent = transform;

            // The root is the instance's first child, not the instance itself; Stop(true) on it
            // also stops its children.
            rootParticle = effectGameObject.transform.GetChild(0).GetComponent<ParticleSystem>();
            // Includes the root and every nested system, including inactive ones that are not
            // collected.
            particles = effectGameObject.GetComponentsInChildren<ParticleSystem>();

            var loopParticleList = new List<ParticleSystem>();
            foreach (var path in LoopParticleRelativePaths) {
                var trans =  effectGameObject.transform.FindChild(path);
                if(trans != null) {
                    var ps = trans.GetComponent<ParticleSystem>();
                    if(ps != null)
                        loopParticleList.Add(ps);
                }
            }
            loopParticles = loopParticleList.ToArray();

            // Keeps the effect idle until one of the Play methods starts it.
            rootParticle.Stop(true);

            // Registered only here, so destroying an uninitialized controller removes nothing.
            destroy += () => {
                RemoveEffect();
            };
        }

        public void Play(Action callback) {
            StartCoroutine(GetPlayRoutine(0, null, null, null, callback));
        }

        public void PlayLoopPart(float? startDuration) {
            StartCoroutine(GetPlayRoutine(LoopPartStartAt, null, startDuration, null, null));
        }

        public void PlayWithoutLoopPart(float? stopDuration, Action callback) {
            StartCoroutine(GetPlayRoutine(0, LoopPartStartAt, null, stopDuration, callback));
        }

        public void Stop(float duration, Action callback) {
            StartCoroutine(GetStopRoutine(duration, callback));
        }

        private IEnumerator GetPlayRoutine(float startAt, float? playDuration, float? startDuration,
                                           float? stopDuration, Action callback) {
            // Waits one frame before doing anything, even when the effect has already been
            // removed.
            yield return null;
            if (rootParticle == null) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            // An effect that is already playing is neither restarted nor re-seeked, and its alpha
            // is left as it is.
            if (!rootParticle.isPlaying) {
                // With a fade-in duration, alpha starts at 0; with null it starts fully visible.
                var initialAlpha = startDuration == null ? 1.0f : 0.0f;
                UpdateAlpha(particles, initialAlpha);
                if(startDuration != null) {
                    Action<float> onUpdate = (val) => {
                        UpdateAlpha(particles, val);
                    };
                    // Eases alpha from 0 to 1 on every system; with a startDuration of 0.5, full
                    // alpha is reached after 0.5 s.
                    iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0.0f,
                        "to", 1.0f,
                        "easetype", iTween.EaseType.easeInQuad,
                        "time", startDuration.Value,
                        "onupdate", onUpdate));
                }

                foreach(var ps in particles) {
                    if(ps != null) {
                        ps.Play();
                        // Time is set after Play so each system jumps ahead; with LoopPartStartAt
                        // 2, playback begins 2 s into the effect.
                        ps.time = startAt;
                    }
                }
            }
            // Only PlayWithoutLoopPart passes a play duration: wait for it, then stop (instantly
            // if no stop duration was given) and block until the stop finishes.
            if (playDuration != null) {
                yield return new WaitForSeconds(playDuration.Value);
                if (stopDuration == null) {
                    stopDuration = 0.0f;
                }
                var stopping = true;
                Stop(stopDuration.Value, () => {
                    stopping = false;
                });
                while (stopping) {
                    yield return null;
                }
            }
            if (callback != null) {
                // A looping effect never dies by itself, so the callback fires at once; otherwise
                // the routine polls each frame until no system IsAlive.
                if(loopParticles.Length > 0) {
                    callback();
                } else {
                    while(true) {
                        var playing = false;
                        foreach(var ps in particles) {
                            if(ps != null && ps.IsAlive()) {
                                playing = true;
                                break;
                            }
                        }
                        if(!playing) {
                            break;
                        }
                        yield return null;
                    }
                    callback();
                }
            }
        }

        private IEnumerator GetStopRoutine(float duration, Action callback) {
            if (rootParticle == null || particles == null) {
                if (callback != null) {
                    callback();
                }
                yield break;
            }

            // If no system is playing, the callback runs at once and no tween starts.
            var playingParticle = Array.Find(particles, ps => {
                return ps.isPlaying;
            });
            if(playingParticle == null) {
                if(callback != null) {
                    callback();
                }
                yield break;
            }

            // Every system's start alpha drops to 0 here, and the tween then drives only the
            // looping systems from 1 to 0, so non-looping parts vanish at once while looping parts
            // fade.
            UpdateAlpha(particles, 0.0f);

            var completed = false;
            Action<float> onUpdate = (val) => {
                UpdateAlpha(loopParticles, val);
            };
            Action onComplete = () => {
                completed = true;
            };
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "easetype", iTween.EaseType.easeOutQuad,
                "time", duration,
                "onupdate", onUpdate,
                "oncomplete", onComplete));

            // Also ends if the effect is removed mid-fade, so the callback still runs.
            while(rootParticle != null && !completed) {
                yield return null;
            }

            if (rootParticle != null) {
                rootParticle.Stop(true);
            }

            // Restores full start alpha so the next play is visible.
            UpdateAlpha(particles, 1.0f);

            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Only the alpha of startColor changes, which affects newly emitted particles; null arrays
        /// and null entries are skipped.
        /// </summary>
        private void UpdateAlpha(ParticleSystem[] particles, float alphaValue) {
            if (particles == null) {
                return;
            }
            foreach (var ps in particles) {
                if(ps != null) {
                    var color = ps.startColor;
                    color.a = alphaValue;
                    ps.startColor = color;
                }
            }
        }

        /// <summary>
        /// Clearing the references makes later play and stop routines take their early exit.
        /// </summary>
        private void RemoveEffect()
        {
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
