/*
 * Plays a skill cut-in by running its Animation once per request. Play stores two callbacks and
 * starts a coroutine that loads the character still and plays the animation, voice and sound. The
 * coroutine enables the given camera while the animation runs, then calls the finish callback and
 * hides the object. Only one run is allowed at a time, tracked by isPlaying. The public trigger
 * methods forward to empty virtual hooks for subclasses, and SwichCamera also fires the stored
 * switch-camera callback.
 */
namespace Landetix.GameComponent.Battle
{

    using UnityEngine;
    using System.Collections;
    using Landetix.Library.Resource;
    using Landetix.Model.Battle;
    using Landetix.GameComponent.Common;
    using Debug = global::Debug;

    [RequireComponent(typeof(Animation))]
    public class BattleCutInBase : GameBehaviour
    {
        [SerializeField]
        private Animation cutinAnime;
        [SerializeField]
        private Renderer charaStill;

        private System.Action switchCameraCallback = null;
        private System.Action finishCallBack = null;
        /// <summary>
        /// True from an accepted Play until its coroutine finishes.
        /// </summary>
        bool isPlaying = false;

        /// <summary>
        /// Resets the local transform so the cut-in sits at its parent's origin, and hides it until
        /// Play.
        /// </summary>
        public virtual void Initialize()
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;

            gameObject.SetActive(false);
        }

        public virtual void Release()
        {
        }

        /// <summary>
        /// A call during an active run logs an error and invokes both of its own callbacks at once,
        /// so the caller does not wait; the active run keeps its stored callbacks.
        /// </summary>
        public void Play(Camera camera, IBattleChara chara, bool isSuperSkill, ActiveSkillComboInfo comboInfo, DamageType damageType, System.Action _switchCameraCallback, System.Action _finishCallback)
        {
            if (isPlaying == true)
            {
                Debug.LogError("cutin is already playing");
                if (_switchCameraCallback != null)
                {
                    _switchCameraCallback();
                }
                if (_finishCallback != null)
                {
                    _finishCallback();
                }
                return;
            }

            isPlaying = true;
            switchCameraCallback = _switchCameraCallback;
            finishCallBack = _finishCallback;

            gameObject.SetActive(true);
            StartCoroutine(PlaySub(camera, chara, isSuperSkill, comboInfo, damageType));
        }

        /// <summary>
        /// Binds the main and mask textures of the character's bust-up still. Renderer.material
        /// gives this renderer its own material instance, so the shared asset stays unchanged.
        /// Missing textures are still assigned and only logged as a warning.
        /// </summary>
        protected virtual void SetParams(IBattleChara chara, bool isSuperSkill, ActiveSkillComboInfo comboInfo, DamageType damageType)
        {
            if (chara == null)
            {
                Debug.LogError("chara is null");
                return;
            }

            if (charaStill != null)
            {
                uint targetCharaId = (uint)(chara.GetCharaId());
                string mainTexAssetName = Path.Character.BustUpStill(targetCharaId);
                var mainTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(mainTexAssetName);
                string maskTexAssetName = Path.Character.BustUpStillMask(targetCharaId);
                var maskTex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskTexAssetName);

                charaStill.material.SetTexture("_MainTex", mainTex);
                charaStill.material.SetTexture("_MaskTex", maskTex);
                if (mainTex == null || maskTex == null)
                {
                    Debug.LogWarning("failed to load assetbundle textue : " + mainTexAssetName);
                }
            }
        }

        private IEnumerator PlaySub(Camera camera, IBattleChara chara, bool isSuperSkill, ActiveSkillComboInfo comboInfo, DamageType damageType)
        {
            SetParams(chara, isSuperSkill, comboInfo, damageType);

            // Checked once before playing, then polled each frame until it returns true.
            var isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(cutinAnime);
            cutinAnime.Play();
            BattleSoundUtil.PlaySkillVoice(chara, isSuperSkill, 0.0f);

            // The common cut-in sound and the camera start one frame after the animation and
            // voice.
            yield return null;

            BattleSoundUtil.PlaySE("BattleSkillCommonSE", "SkillCutIn");

            if (camera != null)
            {
                camera.enabled = true;
            }

            while (cutinAnime.isPlaying)
            {
                if (!isTapSpeedUpped)
                {
                    var nextIsTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(cutinAnime);
                    isTapSpeedUpped = nextIsTapSpeedUpped;
                }
                yield return null;
            }

            if (camera != null)
            {
                camera.enabled = false;
            }

            if (finishCallBack != null)
            {
                finishCallBack();
            }

            // Callbacks are cleared and isPlaying is reset only after finishCallBack returns, so a
            // Play made inside that callback hits the guard.
            switchCameraCallback = null;
            finishCallBack = null;
            isPlaying = false;

            gameObject.SetActive(false);
        }

        public void BeginSlow()
        {
            OnBeginSlow();
        }

        public void EndSlow()
        {
            OnEndSlow();
        }

        /// <summary>
        /// Outside a run the stored callback is null, so only the hook fires.
        /// </summary>
        public void SwichCamera()
        {
            if (switchCameraCallback != null)
            {
                switchCameraCallback();
            }
            OnSwitchCamera();
        }

        public void ShakeCamera()
        {
            OnShakeCamera();
        }

        public void ShotPraticle()
        {
            OnShotParticle();
        }

        public virtual void OnShotParticle()
        {
        }

        public virtual void OnShakeCamera()
        {
        }

        public virtual void OnBeginSlow()
        {
        }

        public virtual void OnEndSlow()
        {
        }

        public virtual void OnSwitchCamera()
        {
        }
    }
}
