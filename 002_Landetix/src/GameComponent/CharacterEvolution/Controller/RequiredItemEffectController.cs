/*
 * Plays the effect for one required item: the item's thumbnail together with fire, flare and trail
 * effects, moved along a spline by the attached CRSplineMovementController. GetInitializer must
 * run before any effect method, because it creates the effect instances and sets Item from
 * inventory data. The public start and stop methods switch single effects on and off. MoveTo and
 * AddEventForT go straight to the movement controller fetched in Awake.
 */
namespace Landetix.GameComponent.CharacterEvolution.Controller
{
    using System;
    using System.Collections;
    using Landetix.GameComponent.CharacterReinforce.Controller;
    using Landetix.GameComponent.Common.UI;
    using Landetix.GameComponent.Common.Particle;
    using Landetix.Model.Character.Evolution;
    using Landetix.Model.Inventory;
    using UnityEngine;

    /// <summary>
    /// The attribute makes Unity add the movement controller, so the lookup in Awake always finds
    /// one.
    /// </summary>
    [RequireComponent(typeof(CRSplineMovementController))]
    public class RequiredItemEffectController : GameBehaviour
    {
        private CRSplineMovementController crSpliteMovementController;

        /// <summary>
        /// The name of Fire type prefab of ParticleSystem.
        /// </summary>
        [SerializeField]
        private string fireParticlePrefabName;

        /// <summary>
        /// The name of Flare type prefab of ParticleSystem.
        /// </summary>
        [SerializeField]
        private string flareParticlePrefabName;

        /// <summary>
        /// The name of Trail prefab of TrailRenderer.
        /// </summary>
        [SerializeField]
        private string trailRendererPrefabName;

        /// <summary>
        /// The main animator data.
        /// </summary>
        [SerializeField]
        private MateAnimatorExt.AnimatorData mainAnimatorData;

        /// <summary>
        /// The thumbnail.
        /// </summary>
        [SerializeField]
        private UIThumbnail thumbnail;

        /// <summary>
        /// Set by GetInitializer and null until then, so the effect methods need that call to have
        /// run first.
        /// </summary>
        private ParticleSystem fireParticle;

        private ParticleSystem flareParticle;

        private ParticleSystem trailParticle;

        private TrailRenderer trailRenderer;

        private enum MainAnimationTake
        {
            TransformIntoFire
        }

        public IItem Item { get; private set; }

        private void Awake()
        {
            this.crSpliteMovementController = this.gameObject.GetComponent<CRSplineMovementController>();
        }

        ///<summary>
        /// Gets the initializer.
        ///</summary>
        ///<returns>The initializer.</returns>
        public IEnumerator GetInitializer(IRequiredItem requiredItem)
        {
            // Each effect is created only while its field is still null, so repeated
            // GetInitializer calls reuse the instances and refresh only the thumbnail and Item.
            if (this.fireParticle == null)
            {
                GameObject fireParticleGameObject = ParticlePrefabManager.AddChild(this.gameObject, "Prefabs/CharacterEnhancement/" + this.fireParticlePrefabName);
                this.fireParticle = fireParticleGameObject.GetComponent<ParticleSystem>();
            }

            if (this.flareParticle == null)
            {
                GameObject flushParticleGameObject = ParticlePrefabManager.AddChild(this.gameObject, "Prefabs/CharacterEnhancement/" + this.flareParticlePrefabName);
                this.flareParticle = flushParticleGameObject.GetComponent<ParticleSystem>();
            }

            if (this.trailRenderer == null)
            {
                // One prefab supplies both the trail renderer and the trail particle system; the
                // renderer starts disabled.
                GameObject trailRendererGameObject = ParticlePrefabManager.AddChild(this.gameObject, "Prefabs/CharacterEnhancement/" + this.trailRendererPrefabName);
                this.trailRenderer = trailRendererGameObject.GetComponent<TrailRenderer>();
                this.trailParticle = trailRendererGameObject.GetComponent<ParticleSystem>();
                this.trailRenderer.enabled = false;
            }

            // A null required item hides the thumbnail and clears Item, and leaves the effect
            // instances in place.
            if (requiredItem == null)
            {
                NGUITools.SetActive(this.thumbnail.gameObject, false);
                this.Item = null;
            }
            else
            {
                NGUITools.SetActive(this.thumbnail.gameObject, true);
                // Item data is looked up by inventory type and ID; its thumbnail path sets the
                // displayed image.
                IItem item = InventoryDataModel.GetItemData(requiredItem.InventoryItemType, requiredItem.ID);
                thumbnail.ThumbnailPath = item.ThumbnailImagePath;
                this.Item = item;
            }

            yield break;
        }

        public void OnTransformIntoFire()
        {
            this.mainAnimatorData.Stop();
            this.mainAnimatorData.PlayAtTime(MainAnimationTake.TransformIntoFire.ToString(), 0, false);
        }

        public void OnFireParticleStart()
        {
            // Resetting time to zero restarts the effect from its beginning instead of resuming
            // it; the flare and trail starts do the same.
            this.fireParticle.time = 0.0f;
            this.fireParticle.Play();
        }

        public void OnFireParticleStop()
        {
            this.fireParticle.Stop();
        }

        public void OnFlareStart()
        {
            this.flareParticle.time = 0.0f;
            this.flareParticle.Play();
        }

        public void OnFlareStop()
        {
            this.flareParticle.Stop();
        }

        public void OnTrailParticleStart()
        {
            // Both trail methods keep the trail renderer disabled; only the particle system is
            // started or stopped.
            this.trailRenderer.enabled = false;
            this.trailParticle.time = 0.0f;
            this.trailParticle.Play();
        }

        public void OnTrailParticleStop()
        {
            this.trailRenderer.enabled = false;
            this.trailParticle.Stop();
        }

        /// <summary>
        /// The points, targetT, time and callback go to the movement controller unchanged; callback
        /// defaults to null.
        /// </summary>
        public void MoveTo(Vector3[] points, float targetT, float time, Action callback = null)
        {
            this.crSpliteMovementController.MoveTo(points, targetT, time, callback);
        }

        public void AddEventForT(float t, Action callback)
        {
            this.crSpliteMovementController.AddEventForT(t, callback);
        }
    }
}
