/*
 * Fills a tutorial tip view with description and title text. When an image name is given, it gives
 * the texture widget a new material built from its current shader, then loads the image and its
 * mask from the resource cache.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using TeldaRel;

namespace Landetix.GameComponent.CutScene.Controller {
    public class TutorialSlidableVisualTipViewController : GameBehaviour {
        [SerializeField]
        private UILabel descriptionLabel;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UITexture descriptionTexture;

        public void Initialize(string description, string title, string imageName) {
            this.descriptionLabel.text = description;
            this.titleLabel.text = title;

            // With a null image name, or with no shader on the widget, the texture is left
            // unchanged.
            if(imageName != null) {
                var circleShader = descriptionTexture.shader;
                if(circleShader != null) {
                    var circleMaterial = new Material(circleShader);
                    descriptionTexture.material = circleMaterial;
                    // For example, imageName "step1" gives "Textures/Tutorial/step1.png", and the
                    // mask path becomes "Textures/Tutorial/step1_mask.png".
                    var texturePath = "Textures/Tutorial/" + imageName + ".png";

                    var texture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(texturePath);
                    descriptionTexture.mainTexture = texture;
                    // The image goes to both the widget and the material's _MainTex, and the mask
                    // goes to _MaskTex.
                    descriptionTexture.material.SetTexture("_MainTex", texture);

                    var mask = texturePath.Replace(".png", "_mask.png");
                    var maskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(mask);
                    descriptionTexture.material.SetTexture("_MaskTex", maskTexture);
                }
            }
        }
    }
}
