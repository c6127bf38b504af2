/*
 * Base for inner scenes. Awake hides the root, and the IInnerScene hooks do nothing by default so
 * subclasses override only what they need. Protected helpers show or hide the root, set its alpha
 * and toggle the serialized panels.
 */
using System.Collections;

using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.CharacterReinforce.InnerScene
{
    public abstract class InnerSceneBase : GameBehaviour, IInnerScene
    {
        [SerializeField]
        private UIPanel[] panelsUnderControl;

        /// <summary>
        /// Virtual; an override that skips the base call does not hide the root.
        /// </summary>
        public virtual void Awake()
        {
            this.HideInnerSceneRoot();
        }

        #region IInnerScene member

        public virtual IEnumerator GetOpener(IInnerScene formerScene)
        {
            yield break;
        }

        public virtual IEnumerator GetCloser(IInnerScene nextScene)
        {
            yield break;
        }

        public virtual void EnteringScene()
        {
        }

        public virtual void EnteredScene()
        {
        }

        public virtual void ExittingScene()
        {
        }

        public virtual void ExittedScene()
        {
        }

        #endregion

        #region Operation

        protected void HideInnerSceneRoot()
        {
            this.gameObject.HideByZ(-10000f);
        }

        protected void ShowInnerSceneRoot()
        {
            this.gameObject.ShowByZ(0f);
        }

        /// <summary>
        /// Needs a UIWidget on this GameObject; otherwise GetComponent returns null and this
        /// throws.
        /// </summary>
        protected void SetAlpha(float alpha)
        {
            this.gameObject.GetComponent<UIWidget>().alpha = alpha;
        }

        /// <summary>
        /// Applies the same flag to every panel in the serialized array.
        /// </summary>
        protected void SetPanelsEnabled(bool isEnabled)
        {
            foreach (var panel in this.panelsUnderControl)
            {
                panel.enabled = isEnabled;
            }
        }

        #endregion
    }
}
