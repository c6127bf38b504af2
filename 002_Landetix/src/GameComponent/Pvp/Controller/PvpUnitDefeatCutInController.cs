/*
 * Plays a defeat sequence on a unit icon. After a 0.3 second pause it starts tinting the icon's
 * sprites and textures toward red, starts an alpha fade of the icon's root widget, and spawns the
 * LostBattle cut-in prefab as a child of the icon at the stored local position. PlayRoutine waits
 * for the cut-in to report completion and destroys it, then waits for the fade, restores white
 * colors, hides the icon and invokes the callback. The tint and the fade run as separate
 * coroutines driven by iTween value tweens on this component's GameObject, and each reports back
 * through a callback that clears a local flag the main routine polls. Initialize must be called
 * before Play, because every step reads the stored icon and position.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.WarField.Controller;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpUnitDefeatCutInController : GameBehaviour
    {
        private GameObject unitIconGameObject;
        private Vector3 cutInPosition;

        /// <summary>
        /// Stores the icon whose widget and child sprites and textures are recolored and faded, and
        /// the position, local to that icon, where the cut-in prefab is placed.
        /// </summary>
        public void Initialize(GameObject unitIconGameObject, Vector3 cutInPosition)
        {
            this.unitIconGameObject = unitIconGameObject;
            this.cutInPosition = cutInPosition;
        }

        public void Play(Action callback)
        {
            StartCoroutine(PlayRoutine(callback));
        }

        private IEnumerator PlayRoutine(Action callback)
        {
            // The prefab is loaded before the delay, but it is instantiated only after the tint
            // and the fade have been started.
            var cutInPrefab = Resources.Load<GameObject>("Prefabs/WarField/CutIn/LostBattle");

            yield return new WaitForSeconds(0.3f);

            var changingColor = true;
            ChangeIconColor(Color.red, 2.0f / 15.0f, () =>
            {
                changingColor = false;
            });
            while (changingColor == false)
            {
                yield return null;
            }

            var hidingUnit = true;
            // The fade is started without waiting, so it runs alongside the cut-in; its completion
            // is awaited only after the cut-in has been destroyed.
            DisappearUnitIcon(() =>
            {
                hidingUnit = false;
            });

            var curInGameObject = NGUITools.AddChild(unitIconGameObject, cutInPrefab);
            curInGameObject.transform.localPosition = cutInPosition;
            var cutInController = curInGameObject.GetComponent<LostBattleCutInController>();
            cutInController.Initialize(false);
            var playingCutIn = true;
            cutInController.Play(() =>
            {
                playingCutIn = false;
            });
            while (playingCutIn == true)
            {
                yield return null;
            }
            NGUITools.Destroy(curInGameObject);

            while (hidingUnit == true)
            {
                yield return null;
            }

            // Resets every child sprite and texture, and then the root widget, to opaque white, so
            // a later reuse of the icon does not start from the red tint or the zero alpha that
            // the tweens leave behind.
            var widget = unitIconGameObject.GetComponent<UIWidget>();
            ChangeIconColor(Color.white);
            widget.color = Color.white;
            widget.MarkAsChanged();
            unitIconGameObject.SetActive(false);

            if(callback != null)
            {
                callback();
            }
        }

        private void ChangeIconColor(Color colorMult, float duration, Action callback)
        {
            StartCoroutine(ChangeIconColorRoutine(colorMult, duration, callback));
        }

        /// <summary>
        /// Tweens from the root widget's current color to targetColorMult over duration seconds
        /// with an ease-out-quint curve, and applies each blended color to all sprites and textures
        /// on the icon. If the widget already has the target color, the callback runs at once and
        /// no tween starts. Example: blending white to red at val 0.5 gives (1, 0.5, 0.5, 1).
        /// </summary>
        private IEnumerator ChangeIconColorRoutine(Color targetColorMult, float duration, Action callback)
        {
            var sourceColorMult = unitIconGameObject.GetComponent<UIWidget>().color;
            if (sourceColorMult == targetColorMult)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            Action<float> onUpdate = val =>
            {
                var changeColorMult = (sourceColorMult * (1.0f - val)) + (targetColorMult * val);
                ChangeIconColor(changeColorMult);
            };

            Action onComplete = () =>
            {
                if (callback != null)
                {
                    callback();
                }
            };

            iTween.ValueTo(gameObject,
                iTween.Hash(
                    "from", 0.0f,
                    "to", 1.0f,
                    "easetype", iTween.EaseType.easeOutQuint,
                    "time", duration,
                    "delay", 0.0f,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                )
            );
        }

        /// <summary>
        /// Covers the icon itself and its active descendants. MarkAsChanged is called on each
        /// widget so NGUI rebuilds its geometry with the new color.
        /// </summary>
        private void ChangeIconColor(Color colorMult)
        {
            Array.ForEach(unitIconGameObject.GetComponentsInChildren<UISprite>(), sprite =>
            {
                sprite.color = colorMult;
                sprite.MarkAsChanged();
            });

            Array.ForEach(unitIconGameObject.GetComponentsInChildren<UITexture>(), texture =>
            {
                texture.color = colorMult;
                texture.MarkAsChanged();
            });
        }

        private void DisappearUnitIcon(Action callback)
        {
            StartCoroutine(DisappearUnitIconRoutine(callback));
        }

        /// <summary>
        /// Fades only the root widget's alpha, from its current value to 0, with ease-in-quad over
        /// 2/15 s after a 2/15 s delay. The icon is therefore transparent about 4/15 s (about 0.27
        /// s) after the fade starts, and the callback fires from the tween's completion.
        /// </summary>
        private IEnumerator DisappearUnitIconRoutine(Action callback)
        {
            var widget = unitIconGameObject.GetComponent<UIWidget>();

            var alpha = widget.alpha;

            Action<float> onUpdate = val =>
            {
                var color = widget.color;
                color.a = val;
                widget.color = color;
                widget.MarkAsChanged();
            };

            var hiding = true;
            Action onComplete = () =>
            {
                hiding = false;
            };

            iTween.ValueTo(gameObject,
                iTween.Hash(
                    "from", alpha,
                    "to", 0.0f,
                    "easetype", iTween.EaseType.easeInQuad,
                    "time", 2.0f / 15.0f,
                    "delay", 2.0f / 15.0f,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                )
            );

            while (hiding == true)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
