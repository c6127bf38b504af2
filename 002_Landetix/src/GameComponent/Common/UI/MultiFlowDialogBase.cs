/*
 * Base for flows that chain several dialogs under one host object. Subclasses spawn child dialogs
 * with SpawnPrefab and start coroutines that poll each frame until the spawned object is
 * destroyed. The not-enough-gem step stores whether the player chose the gem shop. It then either
 * opens the header's gem shop and waits for it to be destroyed, or ends at once. TerminateSelf
 * ends every path by running the optional completion action and destroying the host object.
 */
using System;
using Landetix.GameComponent.Hud;
using UnityEngine;


namespace Landetix.GameComponent.Common.UI
{
    public class MultiFlowDialogBase : Landetix.GameBehaviour
    {
        [SerializeField]
        private GameObject prefabNotEnoughGemDialog;

        private GameObject notEnoughGemDialogObj;

        private Action onOveredAction;

        /// <summary>
        /// Set by subclasses from their dialog callbacks and read once that dialog has gone.
        /// </summary>
        protected bool isToNotEnoughGemDialog;

        protected bool isToGemShop;

        private GameObject gemShopObj;

        protected Transform anchorTarget;

        /// <summary>
        /// Must be called before any dialog is spawned, since each spawned dialog is anchored to
        /// anchorTarget.
        /// </summary>
        public virtual void Initialize(Transform anchorTarget, Action onOveredAction = null)
        {
            this.anchorTarget = anchorTarget;
            this.onOveredAction = onOveredAction;
        }

        protected void SpawnNotEnoughGemDialog()
        {
            this.notEnoughGemDialogObj = this.SpawnPrefab(this.prefabNotEnoughGemDialog);
            var notEnoughGemDialog = this.notEnoughGemDialogObj.GetComponent<NotEnoughGemDialog>();
            notEnoughGemDialog.SetAnchor(this.anchorTarget);
            // The answer is only stored here; ObserveNotEnoughGemDialog acts on it once the dialog
            // object is destroyed.
            notEnoughGemDialog.OnButtonClickAction = delegate(bool isToGemShop)
            {
                this.isToGemShop = isToGemShop;
            };
            notEnoughGemDialog.Open();
        }

        protected System.Collections.IEnumerator ObserveNotEnoughGemDialog()
        {
            // Unity's overloaded equality makes a destroyed dialog compare equal to null, which
            // ends the wait.
            while (this.notEnoughGemDialogObj != null)
            {
                yield return null;
            }

            if (this.isToGemShop)
            {
                this.ProcessOnToGemShop();
                // The gem shop is asked to reset header objects except when the header is in City
                // mode.
                var isResetObject = HudManager.Header.Mode != HudMode.City;

                this.gemShopObj = HudManager.Header.OpenGemShop(this.gameObject.transform, isResetObject);
                UIMisc.ToForefront(this.gemShopObj);
                HudManager.Header.SetObjectToForefront(Header.ObjectType.Gem);
                StartCoroutine(ObserveGemShop());
            }
            else
            {
                this.TerminateSelf();
            }
        }

        /// <summary>
        /// Hook that runs just before the gem shop opens; the base version does nothing.
        /// </summary>
        protected virtual void ProcessOnToGemShop()
        {
        }

        protected System.Collections.IEnumerator ObserveGemShop()
        {
            while (this.gemShopObj != null)
            {
                yield return null;
            }
            this.TerminateSelf();
        }        

        protected virtual void TerminateSelf()
        {
            if (this.onOveredAction != null)
            {
                this.onOveredAction();
            }
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Spawns the prefab as a child at the local origin with unit scale, puts it on the host's
        /// layer so it renders with it, and brings it to the front.
        /// </summary>
        protected GameObject SpawnPrefab(GameObject prefab)
        {
            var spawned = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            spawned.transform.parent = this.gameObject.transform;
            spawned.transform.localPosition = Vector3.zero;
            spawned.transform.localScale = Vector3.one;
            NGUITools.SetLayer(spawned, this.gameObject.layer);
            UIMisc.ToForefront(spawned);
            return spawned;
        }
    }
}
