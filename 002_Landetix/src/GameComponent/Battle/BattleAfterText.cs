/*
 * Runs the timed post-battle text sequence as a Start coroutine. After startTime it clones
 * textBack, charA, charB and background under itself, waiting difTime between the two characters.
 * For each character it fires a camera shot blur and a win sound, unless isHaisou is set, in which
 * case a lose sound plays once at the start. After killTime it stops the wind, after windTime it
 * cuts out charA and fades the text backing, after fadediffTime it cuts out charB and stops the
 * ash, and after fadeoutTime it calls finishCallback and may destroy itself. Every wait goes
 * through BattleTapSpeedupUtil, and each clone gets a coroutine that speeds up its animations once
 * the screen is pressed.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.Common;
using System;
using TeldaRel;
 
namespace Landetix.GameComponent.Battle
{
    public class BattleAfterText : GameBehaviour
    {
        /// <summary>
        /// Prefabs to clone; any left null skips its step, but the waits around it still happen.
        /// </summary>
        public GameObject charA;
        public GameObject charB;
        public GameObject textBack;
        public GameObject background;
        [SerializeField]
        private BattleUIParticlePlayer wind;
        [SerializeField]
        private BattleUIParticlePlayer ashParticle;
        public float windTime = 0.0f;
        public float fadediffTime = 0.0f;

        /// <summary>
        /// Clone references kept so the later steps can call OnCutout on them.
        /// </summary>
        private GameObject charAClone;
        private GameObject charBClone;
        private GameObject textBackClone;

        /// <summary>
        /// Selects the lose or win sounds and which cutout component, BattleAfterCharHaisou or
        /// BattleAfterCharGekiha, the character clones must carry.
        /// </summary>
        public bool isHaisou = false;

        public bool shotEnable = true;

        public float startTime = 0.5f;
        public float difTime = 0.1f;
        public float killTime = 2.0f;

        public float shotTime = 0.5f;
        public float fadeoutTime = 3.0f;

        public bool isAutoDestroy = true;

        /// <summary>
        /// Invoked once, after the final wait and before the optional destroy; null means no call.
        /// </summary>
        public Action finishCallback = null;

        IEnumerator Start()
        {
            yield return BattleTapSpeedupUtil.WaitTime(startTime);

            if (isHaisou)
            {
                BattleSoundUtil.PlaySE("BattleUISE", "BattleLose");
            }
            UnityEngine.Camera camera = GetComponentInChildren<UnityEngine.Camera>();
            // May be null, in which case the shot blurs are skipped.
            var bcd = BattleSceneSingletonBase<BattleCameraDirector>.Instance;

            //敗北表示開始

            //背景スミ
            if (textBack != null)
            {
                textBackClone = (GameObject)Instantiate(textBack, transform.position, transform.rotation);
                textBackClone.transform.parent = transform;

                StartCoroutine(UpdateAnimationSpeed(textBackClone));
            }

            //画像a
            if (charA != null)
            {
                var ga = (GameObject)Instantiate(charA, transform.position, transform.rotation);
                ga.transform.parent = transform;
                charAClone = ga;

                //衝撃波
                if (shotEnable && bcd != null)
                {
                    // The clone's position goes from this object's camera to the active battle
                    // camera's world space through screen coordinates, so the blur is centred on
                    // where the character appears.
                    var scPos = camera.WorldToScreenPoint(charAClone.transform.position);
                    var wlPos = bcd.ActiveCamera.GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(scPos);
                    bcd.ActiveCamera.ShotBlur(wlPos, shotTime, 2.2f, 1.0f);
                }

                if (isHaisou == false)
                {
                    BattleSoundUtil.PlaySE("BattleUISE", "BattleWin");
                }

                StartCoroutine(UpdateAnimationSpeed(charAClone));
            }

            // This wait runs even when charA is null.
            yield return BattleTapSpeedupUtil.WaitTimeDouble(difTime);

            //画像b
            if (charB != null)
            {
                var gb = (GameObject)Instantiate(charB, transform.position, transform.rotation);
                gb.transform.parent = transform;
                charBClone = gb;

                //衝撃波
                if (shotEnable && bcd != null)
                {
                    var scPos = camera.WorldToScreenPoint(charBClone.transform.position);
                    var wlPos = bcd.ActiveCamera.GetComponent<UnityEngine.Camera>().ScreenToWorldPoint(scPos);
                    bcd.ActiveCamera.ShotBlur(wlPos, shotTime, 2.2f, 1.0f);
                }

                if (isHaisou == false)
                {
                    BattleSoundUtil.PlaySE("BattleUISE", "BattleWin");
                }

                StartCoroutine(UpdateAnimationSpeed(charBClone));
            }

            //背景
            if (background != null)
            {
                var gb = (GameObject)Instantiate(background, transform.position, transform.rotation);
                gb.transform.parent = transform;

                StartCoroutine(UpdateAnimationSpeed(gb));
            }

            yield return BattleTapSpeedupUtil.WaitTimeDouble(killTime);

            //敗北終了

            //風終了
            if (wind != null)
            {
                wind.Show(false);
            }

            yield return BattleTapSpeedupUtil.WaitTimeDouble(windTime);

            //スミ爆撃始動
            if (charAClone != null)
            {
                if (isHaisou)
                {
                    // The clone's hierarchy must contain the component matching isHaisou, or this
                    // call throws.
                    charAClone.GetComponentInChildren<BattleAfterCharHaisou>().OnCutout();
                }
                else
                {
                    charAClone.GetComponentInChildren<BattleAfterCharGekiha>().OnCutout();
                }
            }

            // The text backing fades only when isHaisou is false and the backing has an Animation.
            if (isHaisou == false && textBackClone != null && textBackClone.GetComponentInChildren<Animation>() != null)
            {
                textBackClone.GetComponentInChildren<Animation>().Play("GekihaSumiFadeout");
            }


            //2枚目始動
            yield return BattleTapSpeedupUtil.WaitTimeDouble(fadediffTime);

            if (charBClone != null)
            {
                if (isHaisou)
                {
                    charBClone.GetComponentInChildren<BattleAfterCharHaisou>().OnCutout();
                }
                else
                {
                    charBClone.GetComponentInChildren<BattleAfterCharGekiha>().OnCutout();
                }
            }

            if (ashParticle != null)
            {
                ashParticle.Show(false);
            }

            //爆撃終了
            yield return BattleTapSpeedupUtil.WaitTimeDouble(fadeoutTime);

            if (finishCallback != null)
            {
                finishCallback();
            }

            //問答無用で削除
            if (isAutoDestroy)
            {
                // The clones are parented here, so destroying this object removes them too.
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Watches one clone. On the first screen press it sets every AnimationState speed and
        /// every Animator speed in the clone's hierarchy to TapSpeedupScale, then exits, so the
        /// speed never returns to normal. Components are collected once, inactive ones included, so
        /// components added later are not affected.
        /// </summary>
        private IEnumerator UpdateAnimationSpeed(GameObject hostObject)
        {
            Animation[] animations = hostObject.GetComponentsInChildren<Animation>(true);
            Animator[] animators = hostObject.GetComponentsInChildren<Animator>(true);

            bool isTapSpeedupped = false;
            while (true)
            {
                // Unity's overloaded equality reports a destroyed object as null, so the watcher
                // ends once the clone is destroyed.
                if (hostObject == null)
                {
                    break;
                }

                // 一度倍速になったら戻らない
                if (!isTapSpeedupped && BattleTapSpeedupUtil.IsScreenPressed)
                {
                    if (animations != null)
                    {
                        foreach (Animation anim in animations)
                        {
                            if (anim != null)
                            {
                                foreach (AnimationState state in anim)
                                {
                                    if (state != null)
                                    {
                                        state.speed = BattleTapSpeedupUtil.TapSpeedupScale;
                                    }
                                }
                            }
                        }
                    }
                    if (animators != null)
                    {
                        foreach (Animator _animator in animators)
                        {
                            if (_animator != null)
                            {
                                _animator.speed = BattleTapSpeedupUtil.TapSpeedupScale;
                            }
                        }
                    }
                    isTapSpeedupped = true;
                    break;
                }

                yield return null;
            }
        }
    }
}
