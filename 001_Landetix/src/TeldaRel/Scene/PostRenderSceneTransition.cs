/*
 * Draws a full-screen pass after the attached camera renders. Each post-render schedules one
 * end-of-frame coroutine, which draws the background material while either scene is loading and
 * the subclass effect in the other phases. Subclasses supply RenderEffect and read both materials
 * through the protected properties.
 */
namespace TeldaRel.Scene
{
    using System.Collections;
    using UnityEngine;

    public abstract class PostRenderSceneTransition : SmoothSceneTransition
    {
        [SerializeField]
        private Material effectMaterial;

        [SerializeField]
        private Material backgroundMaterial;

        /// <summary>
        /// Set while a Render coroutine is pending, so OnPostRender starts no second one until the
        /// first has drawn and cleared it.
        /// </summary>
        private bool isRendering;

        protected Material EffectMaterial
        {
            get { return this.effectMaterial; }
        }

        protected Material BackgroundMaterial
        {
            get { return this.backgroundMaterial; }
        }

        private void OnPostRender()
        {
            if (this.isRendering == false)
            {
                this.isRendering = true;
                this.StartCoroutine(this.Render());
            }
        }

        private IEnumerator Render()
        {
            yield return new WaitForEndOfFrame();

            // OUT also covers idle time, because DoTransition sets the phase back to OUT when it
            // ends, so RenderEffect runs outside transitions as well.
            if (Phase == TransitionPhase.TRANSITION_SCENE_LOADING ||
                Phase == TransitionPhase.TARGET_SCENE_LOADING)
            {
                this.RenderBackground();
            }
            else
            {
                this.RenderEffect();
            }

            this.isRendering = false;
        }

        protected abstract void RenderEffect();

        protected virtual void RenderBackground()
        {
            GL.PushMatrix();
            // LoadOrtho maps 0..1 to the screen, so the unit quad below fills the viewport with
            // texture coordinates 0..1; the push and pop restore the camera's matrices afterwards.
            GL.LoadOrtho();
            GL.LoadIdentity();
            for (var i = 0; i < this.BackgroundMaterial.passCount; i++)
            {
                this.BackgroundMaterial.SetPass(i);
                GL.Begin(GL.QUADS);
                {
                    GL.TexCoord3(0, 0, 0);
                    GL.Vertex3(0.0f, 0.0f, 0);

                    GL.TexCoord3(0, 1, 0);
                    GL.Vertex3(0.0f, 1.0f, 0);

                    GL.TexCoord3(1, 1, 0);
                    GL.Vertex3(1.0f, 1.0f, 0);

                    GL.TexCoord3(1, 0, 0);
                    GL.Vertex3(1.0f, 0.0f, 0);
                }
                GL.End();
            }
            GL.PopMatrix();
        }
    }
}
