/*
 * Shows one user unit's leader portrait, attribute and total life, and forwards touches to
 * selection, touch feedback or a unit-detail job. Initialize must supply the resource cache before
 * Setup loads the portrait textures. When Setup is told to show recovery, it displays the life the
 * unit had before one turn of recovery. ShowRecoverAnim later counts the label and tweens the
 * gauge up to the current life, spawning an effect that DestroyRecoveryEffect removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.Particle;

using Landetix.Library;
using Landetix.Library.Resource;

using Landetix.Model.RankMatch;

using TeldaRel;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.RankMatch
{
    public class RmcUnitSelectionIconController : GameBehaviour 
    {
        [SerializeField]
        private UITexture characterImageTexture;
        [SerializeField]
        private Shader characterImageShader;
        [SerializeField]
        private Texture2D characterEdgeMaskTexture;

        [SerializeField]
        private UIAttributeIcon attributeIcon;
        [SerializeField]
        private CountupUILabel currentUnitLifeLabel;
        [SerializeField]
        private UILabel maxUnitLifeLabel;
        [SerializeField]
        private UISprite lifeGaugeSprite;

        [SerializeField]
        private string recoveryEffectPrefabName;

        private IResourceCache resourceCache;

        private IRmcUnitModel unitModel;
        private IRmcCharacterModel leaderCharacterModel;
        /// <summary>
        /// Stored by Setup and called by SelectThisUnit with this icon's unit.
        /// </summary>
        private Action<IRmcUnitModel> onSelectUnit;

        private GameObject recoveryEffectGO;

        public void Initialize(IResourceCache resourceCache)
        {
            this.resourceCache = resourceCache;
        }

        public void Setup(IRmcUnitModel unitModel, Action<IRmcUnitModel> onSelectUnit, bool showRecoverAnim)
        {
            this.unitModel = unitModel;
            this.onSelectUnit = onSelectUnit;

            leaderCharacterModel = unitModel.MainCharacter;
            LoadBustUp(leaderCharacterModel.CharacterID);

            attributeIcon.Setup(leaderCharacterModel.AttributeID);

            uint maxUnitLife = this.unitModel.TotalMaxLife;
            maxUnitLifeLabel.text = maxUnitLife.ToString();

            // Recovery mode starts from the derived pre-recovery total so ShowRecoverAnim has a
            // lower value to animate from; otherwise the current total is shown directly. The
            // gauge fill is life divided by max, e.g. 84 of 200 gives 0.42.
            if (showRecoverAnim)
            {
                int currentLifeBeforeRecovery = GetCurrentLifeBeforeRecovery(this.unitModel);
                currentUnitLifeLabel.SetValueWithoutAnimation(currentLifeBeforeRecovery);
                lifeGaugeSprite.fillAmount = ((float)currentLifeBeforeRecovery) / maxUnitLife;
            }
            else
            {
                uint currentUnitLife = this.unitModel.TotalCurrentLife;
                currentUnitLifeLabel.SetValueWithoutAnimation(currentUnitLife);
                lifeGaugeSprite.fillAmount = ((float)currentUnitLife) / maxUnitLife;
            }
        }

        /// <summary>
        /// Reverses one turn of recovery for each character, treating recovery as restoring the
        /// rate's share of the missing life: before = (current - max * rate) / (1 - rate). With
        /// rate 0.2, max 100 and current 84, (84 - 20) / 0.8 = 80, and 80 + 0.2 * 20 = 84.
        /// Positions 1 to 5 are checked, missing ones are skipped, and the sum of the values is
        /// returned.
        /// </summary>
        private int GetCurrentLifeBeforeRecovery(IRmcUnitModel unitModel)
        {
            Dictionary<byte, IRmcCharacterModel> characters = unitModel.Characters;
            int currentLifeBeforeRecovery = 0;

            float hpRecoveryRateForOneTurn = RmcParams.HPRecoveryRateForOneTurn;
            // Capping the rate at 0.99 keeps the divisor 1 - rate above zero.
            hpRecoveryRateForOneTurn = Mathf.Clamp(hpRecoveryRateForOneTurn, 0f, 0.99f);

            for (byte pos = 1; pos <= 5; pos++)
            {
                if (!characters.ContainsKey(pos))
                {
                    continue;
                }

                IRmcCharacterModel characterModel = characters[pos];
                int currentLife = (int)characterModel.CurrentLife;
                int maxLife = (int)characterModel.Life;

                int currentLifeAfterRecovery = Mathf.CeilToInt((currentLife - maxLife * hpRecoveryRateForOneTurn) / (1f - hpRecoveryRateForOneTurn));
                // A character whose life is below max * rate would come out negative: current 10
                // with max 100 and rate 0.2 gives ceil(-12.5) = -12, which is clamped to 0.
                currentLifeAfterRecovery = Mathf.Clamp(currentLifeAfterRecovery, 0, maxLife);

                currentLifeBeforeRecovery += currentLifeAfterRecovery;
            }

            return currentLifeBeforeRecovery;
        }

        public void EnableSelection()
        {
            gameObject.SetActive(true);
        }

        public void DisableSelection()
        {
            gameObject.SetActive(false);
        }

        public void PlayTouchOnAnim()
        {
            if (unitModel == null)
            {
                Debug.LogWarning("UnitModel is not yet set!");
                return;
            }

            RmcUIController.Instance.UnitSelectionTagsCtrl.PlayTouchOnAnimOnTopView(unitModel.UnitID);
        }

        public void SelectThisUnit()
        {
            if (onSelectUnit == null)
            {
                Debug.LogWarning("onSelectUnit is null.");
                return;
            }

            onSelectUnit(unitModel);
        }

        private void LoadBustUp(uint characterID)
        {
            // A new Material is created on each call, combining the bust-up texture, its mask and
            // the serialized edge mask.
            Material material = new Material(characterImageShader);

            string bustUpResPath = Landetix.Library.Resource.Path.Character.BustUpStill(characterID);
            Texture2D bustUpTex = resourceCache.GetResource<Texture2D>(bustUpResPath);
            // A missing texture only logs a warning; the null texture is still assigned.
            if (bustUpTex == null)
            {
                Debug.LogWarning("No texture loaded: " + bustUpResPath);
            }
            characterImageTexture.mainTexture = bustUpTex;
            material.SetTexture("_MainTex", bustUpTex);

            string maskImageResPath = Landetix.Library.Resource.Path.Character.BustUpStillMask(characterID);
            Texture2D maskImageTex = resourceCache.GetResource<Texture2D>(maskImageResPath);
            if (maskImageTex == null)
            {
                Debug.LogWarning("No texture loaded: " + maskImageResPath);
            }
            material.SetTexture("_MaskTex", maskImageTex);

            material.SetTexture("_SecondMaskTex", characterEdgeMaskTexture);
            characterImageTexture.material = material;
        }

        public void ShowRecoverAnim()
        {
            uint currentUnitLife = unitModel.TotalCurrentLife;

            currentUnitLifeLabel.SetValue(currentUnitLife, true);

            // The fill is clamped to 0..1 and tweened over 0.3 s from the gauge's current fill,
            // which Setup left at the pre-recovery ratio.
            float newFillAmount = (float)currentUnitLife / unitModel.TotalMaxLife;
            newFillAmount = Mathf.Clamp(newFillAmount, 0f, 1f);
            
            Action<float> onUpdateLifeGaugeValue = (float val) => 
            {
                lifeGaugeSprite.fillAmount = val;
            };

            iTween.ValueTo(gameObject, iTween.Hash("from", lifeGaugeSprite.fillAmount,
                                                   "to", newFillAmount,
                                                   "time", 0.3f,
                                                   "onupdate", onUpdateLifeGaugeValue));
            // The effect object is kept so that DestroyRecoveryEffect, called from the top view's
            // HideRoutine, can remove it.
            recoveryEffectGO = ParticlePrefabManager.AddChild(gameObject, string.Format("Prefabs/Battle/Effects/UIEffect/{0}", recoveryEffectPrefabName));
        }

        public void DestroyRecoveryEffect()
        {
            if (recoveryEffectGO != null)
            {
                Destroy(recoveryEffectGO);
            }
        }

        public void ShowUnitDetail()
        {
            if (unitModel == null)
            {
                return;
            }

            Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay");

            RmcUIController ui = RmcUIController.Instance;

            Action onFinish = null;
            // The header's light effects are hidden only when the header exists, and the job's
            // finish callback brings them back.
            if (ui.IsHeaderCtrlInstantiated)
            {
                ui.HeaderCtrl.HidePointLightEffects();
                onFinish = () => { ui.HeaderCtrl.ShowPointLightEffects(); };
            }

            IJob job = new RmcShowUnitStatusJobCreator().Create(unitModel, onFinish);
            JobManager.Run(job);
        }
    }
}
