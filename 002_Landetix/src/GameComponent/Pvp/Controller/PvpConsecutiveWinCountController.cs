/*
 * Shows the player's consecutive PvP win count as a number widget and can play a one-off
 * highlight: fade the widget in, spawn a particle on the count label, hold, fade out, then destroy
 * the particle and run a callback. Initialize must run first, since UpdateCount and
 * PlayEffectRoutine read the stored IPvpUserStatus. All visibility goes through the alpha of an
 * AnimatedAlpha component on the same GameObject. Visible snaps that alpha to 0 or 1, while
 * PlayEffect and Hide tween it with iTween and poll a completion flag each frame. After the first
 * play, later PlayEffect calls that pass a callback skip the animation until Initialize runs
 * again.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpConsecutiveWinCountController : GameBehaviour
    {
        /// <summary>
        /// Parent for the spawned particle; its layer is copied onto the particle renderers.
        /// </summary>
        [SerializeField]
        private UILabel countLabel;
        [SerializeField]
        private UINumber uiNumber;
        /// <summary>
        /// Seconds for each of the fade-in and fade-out tweens in PlayEffectRoutine.
        /// </summary>
        [SerializeField]
        private float effectFadeDuration;
        /// <summary>
        /// Prefab name appended to the Prefabs/Pvp/Effects/ resource path in PlayParticle.
        /// </summary>
        [SerializeField]
        private string particlePrefabName;

        private IPvpUserStatus userStatus;
        /// <summary>
        /// Set on the first run of PlayEffectRoutine and cleared by Initialize.
        /// </summary>
        private bool isEffectPlayed;

        /// <summary>
        /// Backing value for Visible; the tweens in this class change alpha without touching it.
        /// </summary>
        private bool visible;

        public bool Visible
        {
            get
            {
                return this.visible;
            }
            // Requires an AnimatedAlpha on this GameObject; true gives alpha 1 and false gives 0,
            // with no tween.
            set
            {
                this.visible = value;
                this.GetComponent<AnimatedAlpha>().alpha = ((!value) ? 0f : 1f);
            }
        }

        /// <summary>
        /// Stores the status source, re-arms the one-time effect and sets the number. The two true
        /// flags passed here differ from the false, false used by UpdateCount.
        /// </summary>
        public void Initialize(IPvpUserStatus userStatus)
        {
            this.userStatus = userStatus;
            this.isEffectPlayed = false;
            this.uiNumber.SetNumber(this.userStatus.ConsecutiveWinCount, true, true, null);
        }

        /// <summary>
        /// Hides the widget when the count is 0 and shows it otherwise, then pushes the current
        /// count to the number widget; for example a count of 3 sets alpha to 1 and shows 3.
        /// </summary>
        public void UpdateCount()
        {
            if (this.userStatus.ConsecutiveWinCount == 0)
            {
                this.Visible = false;
            }
            else
            {
                this.Visible = true;
            }
            this.uiNumber.SetNumber(this.userStatus.ConsecutiveWinCount, false, false, null);
        }

        /// <summary>
        /// Returns at once; the callback runs when the coroutine finishes, about twice
        /// effectFadeDuration plus 1.8 seconds later.
        /// </summary>
        public void PlayEffect(Action callback)
        {
            base.StartCoroutine(this.PlayEffectRoutine(callback));
        }

        private IEnumerator PlayEffectRoutine(Action callback)
        {
            // A repeat call with a callback skips the animation and invokes the callback in the
            // same frame.
            if (this.isEffectPlayed && callback != null)
            {
                callback();
                yield break;
            }
            this.isEffectPlayed = true;
            AnimatedAlpha animatedAlpha = this.GetComponent<AnimatedAlpha>();
            // Shared by both tweens so the widget alpha follows the tweened value on every update.
            Action<float> onUpdate = delegate(float val)
            {
                animatedAlpha.alpha = val;
            };
            // Captured by the oncomplete closure; the loop below yields each frame until iTween
            // clears it.
            bool fadingIn = true;
            Action onCompleteFadeIn = delegate
            {
                fadingIn = false;
            };
            iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
            {
                "from",
                0f,
                "to",
                1f,
                "easetype",
                iTween.EaseType.easeOutSine,
                "time",
                effectFadeDuration,
                "onupdate",
                onUpdate,
                "oncomplete",
                onCompleteFadeIn
            }));
            while (fadingIn)
            {
                yield return null;
            }
            // The particle is spawned only once alpha has reached 1.
            GameObject particleGO = this.PlayParticle();
            // Hold at full alpha; with effectFadeDuration 0.5 the whole routine takes 0.5 + 1.5 +
            // 0.5 + 0.3 = 2.8 seconds.
            yield return new WaitForSeconds(1.5f);
            bool fadingOut = true;
            Action onCompleteFadeOut = delegate
            {
                fadingOut = false;
            };
            iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
            {
                "from",
                1f,
                "to",
                0f,
                "easetype",
                iTween.EaseType.easeInSine,
                "time",
                effectFadeDuration,
                "onupdate",
                onUpdate,
                "oncomplete",
                onCompleteFadeOut
            }));
            while (fadingOut)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
            // The null check also covers a particle already destroyed elsewhere, since Unity's
            // overloaded == treats a destroyed object as null.
            if (particleGO != null)
            {
                UnityEngine.Object.Destroy(particleGO);
            }
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Instantiates the effect prefab under countLabel, moves every renderer onto the label's
        /// layer with sorting order 3, starts the first ParticleSystem found together with its
        /// children, and returns the object so PlayEffectRoutine can destroy it.
        /// </summary>
        private GameObject PlayParticle()
        {
            GameObject bonusParticleGO = ParticlePrefabManager.AddChild(this.countLabel.gameObject, "Prefabs/Pvp/Effects/" + this.particlePrefabName);
            Array.ForEach<Renderer>(bonusParticleGO.GetComponentsInChildren<Renderer>(), delegate(Renderer renderer)
            {
                renderer.gameObject.layer = this.countLabel.gameObject.layer;
                renderer.sortingOrder = 3;
            });
            // The prefab must contain a ParticleSystem, since GetComponentInChildren yields null
            // otherwise and Play would then throw.
            bonusParticleGO.GetComponentInChildren<ParticleSystem>().Play(true);
            return bonusParticleGO;
        }

        /// <summary>
        /// Fades from the current alpha to 0 over duration seconds, then runs the callback.
        /// </summary>
        public void Hide(float duration, Action callback)
        {
            base.StartCoroutine(this.HideRoutine(duration, callback));
        }

        private IEnumerator HideRoutine(float duration, Action callback)
        {
            AnimatedAlpha animatedAlpha = this.GetComponent<AnimatedAlpha>();
            float currentAlpha = animatedAlpha.alpha;
            // If alpha is already 0 the callback runs synchronously inside Hide, because the
            // coroutine reaches it before its first yield.
            if (currentAlpha == 0f)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                Action<float> onUpdate = delegate(float val)
                {
                    animatedAlpha.alpha = val;
                };
                bool fadingOut = true;
                Action onComplete = delegate
                {
                    fadingOut = false;
                };
                // Starting from the current alpha means a half-visible widget, say at 0.4, fades
                // from 0.4 to 0 over the full duration.
                iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
                {
                    "from",
                    currentAlpha,
                    "to",
                    0f,
                    "easetype",
                    iTween.EaseType.easeInSine,
                    "time",
                    duration,
                    "onupdate",
                    onUpdate,
                    "oncomplete",
                    onComplete
                }));
                while (fadingOut)
                {
                    yield return null;
                }
                if (callback != null)
                {
                    callback();
                }
            }
            yield break;
        }
    }
}
