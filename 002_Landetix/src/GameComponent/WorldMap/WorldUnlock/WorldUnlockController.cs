/*
 * Runs the popup shown for a newly unlocked world. Initialize stores the model, sets the localized
 * text, moves the name widget by the model's title offset and registers the popup for the back
 * key. LoadResources gives six textures copied materials that carry world-specific main and mask
 * images, and Show activates the popup and plays its opening clip. Closing by button or back key
 * unregisters the popup, waits for any opening still running, plays the closing clip and then
 * raises Close.
 */
using System;
using System.Collections;
using TeldaRel;
using Localize = TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.Model.World;

namespace Landetix.GameComponent.WorldMap.WorldUnlock
{
    public class WorldUnlockController : GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
    {
        private WorldModel worldModel;

        /// <summary>
        /// Clip names played on this object's Animation component.
        /// </summary>
        private static readonly string showAnimationString = "OpenSelectBiographies";
        private static readonly string hideAnimationString = "CloseSelectBiographies";

        [UnityEngine.SerializeField] private UnityEngine.GameObject nameWidget;
        [UnityEngine.SerializeField] private UITexture familyName;
        [UnityEngine.SerializeField] private UITexture familyNameAdd;
        [UnityEngine.SerializeField] private UITexture den;
        [UnityEngine.SerializeField] private UITexture denAdd;
        [UnityEngine.SerializeField] private UITexture familyIcon;
        [UnityEngine.SerializeField] private UITexture familyIconAdd;

        [UnityEngine.SerializeField] private UILabel descriptionLabel;

        /// <summary>
        /// Set for the whole opening, including its callback; GetHideEnumerator waits on it.
        /// </summary>
        private bool isShowing;

        public Action Close = () => {};

        #region Initialize
        /// <summary>
        /// The offset is added to the widget's current position, not to a stored base, so every
        /// call moves the widget again by TitleOffsetX.
        /// </summary>
        public void Initialize(WorldModel worldModel)
        {
            this.worldModel = worldModel;
            gameObject.SetActive(false);

            // The world's title is passed as an argument to the localized text for this key.
            descriptionLabel.text = Localize.Text.Get("world.unlocked_text", this.worldModel.Title);
            UnityEngine.Vector3 nameOriginalPos = nameWidget.transform.localPosition;
            nameWidget.transform.localPosition = new UnityEngine.Vector3(nameOriginalPos.x + this.worldModel.TitleOffsetX, nameOriginalPos.y, nameOriginalPos.z); 

            // Registering with the history lets the back key reach Back. OnClickClose removes the
            // entry again.
            TeldaRel.Scene.HistoryManager.PushBackableElem(this);
        }
        
        /// <summary>
        /// Needs Initialize first, since the paths are built from worldModel.ID. Each widget and
        /// its Add counterpart receive the same pair of textures on separate copied materials.
        /// </summary>
        public void LoadResources()
        {
            familyName.material = ReplaceMaterial(familyName.material, Library.Resource.Path.World.UnlockNamePath(worldModel.ID), Library.Resource.Path.World.UnlockNameMaskPath(worldModel.ID));
            familyNameAdd.material = ReplaceMaterial(familyNameAdd.material, Library.Resource.Path.World.UnlockNamePath(worldModel.ID), Library.Resource.Path.World.UnlockNameMaskPath(worldModel.ID));
            den.material = ReplaceMaterial(den.material, Library.Resource.Path.World.UnlockNameDenPath(), Library.Resource.Path.World.UnlockNameDenMaskPath());
            denAdd.material = ReplaceMaterial(denAdd.material, Library.Resource.Path.World.UnlockNameDenPath(), Library.Resource.Path.World.UnlockNameDenMaskPath());
            familyIcon.material = ReplaceMaterial(familyIcon.material, Library.Resource.Path.World.UnlockFamilyIconPath(worldModel.ID), Library.Resource.Path.World.UnlockFamilyIconMaskPath(worldModel.ID));
            familyIconAdd.material = ReplaceMaterial(familyIconAdd.material, Library.Resource.Path.World.UnlockFamilyIconPath(worldModel.ID), Library.Resource.Path.World.UnlockFamilyIconMaskPath(worldModel.ID));
        }
        
        #endregion

        public void Show(Action callback = null)
        {
            gameObject.SetActive(true);
            StartCoroutine(GetShowEnumerator(callback));
        }

        #region BackKey
        public void Back()
        {
            OnClickClose();
        }
        #endregion

        #region ButtonAction

        public void OnClickClose()
        {
            TeldaRel.Scene.HistoryManager.RemoveBackableElem(this);
            StartCoroutine(GetHideEnumerator(
                () => {
                    Close();
                }));
        }

        #endregion

        /// <summary>
        /// Returns a copy of the given material, so the source material itself is never changed.
        /// The copy gets the new textures only when both load; if either is null, it keeps the
        /// source's textures.
        /// </summary>
        private UnityEngine.Material ReplaceMaterial(UnityEngine.Material mat, string mainTexturePath, string maskTexturePath)
        {    
            UnityEngine.Material newMaterial = new UnityEngine.Material(mat);
            if (newMaterial != null)
            {
                UnityEngine.Texture2D mainTexture = (UnityEngine.Texture2D)CachedResourceManager.Instance.ResourceCache.GetResource<UnityEngine.Texture2D>(mainTexturePath);
                UnityEngine.Texture2D maskTexture = (UnityEngine.Texture2D)CachedResourceManager.Instance.ResourceCache.GetResource<UnityEngine.Texture2D>(maskTexturePath);
                if (mainTexture != null && maskTexture != null)
                {
                    mainTexture.wrapMode = UnityEngine.TextureWrapMode.Clamp;
                    maskTexture.wrapMode = UnityEngine.TextureWrapMode.Clamp;

                    // Shader properties for the main image and its mask.
                    newMaterial.SetTexture("_MainTex", mainTexture);
                    newMaterial.SetTexture("_MaskTex", maskTexture);
                }
            }

            return newMaterial;
        }
        
        /// <summary>
        /// Plays the opening clip to its end and runs the callback before clearing isShowing.
        /// </summary>
        private IEnumerator GetShowEnumerator(Action callback = null)
        {
            isShowing = true;
            GetComponent<UnityEngine.Animation>().Play(showAnimationString);
            while(GetComponent<UnityEngine.Animation>().IsPlaying(showAnimationString))
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }

            isShowing = false;
        }

        /// <summary>
        /// Waiting on isShowing stops a quick close from cutting off the opening animation or its
        /// callback.
        /// </summary>
        private IEnumerator GetHideEnumerator(Action callback = null)
        {
            while(isShowing)
            {
                yield return null;
            }
            
            GetComponent<UnityEngine.Animation>().Play(hideAnimationString);
            while(GetComponent<UnityEngine.Animation>().IsPlaying(hideAnimationString))
            {
                yield return null;
            }
            
            if (callback != null)
            {
                callback();
            }
        }

        void Start()
        {
            
        }
        
        void Update()
        {
        }
    }
}
