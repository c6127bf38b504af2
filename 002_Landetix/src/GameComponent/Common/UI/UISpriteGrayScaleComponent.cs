/*
 * Switches one sprite between its normal shader and a grayscale shader without touching other
 * sprites that share its atlas. Awake clones the atlas and material and points the sprite at the
 * clones, and Update fills in any shader that is unset. Apply and Revert then swap the cloned
 * material's shader.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UISprite))]
    public class UISpriteGrayScaleComponent : Landetix.GameBehaviour,IGrayScaleComponent
    {
		[SerializeField]
		private Shader defaultShader;
		[SerializeField]
		private Shader grayScaleShader;
		[SerializeField]
		private Material material;
		[SerializeField]
		private UIAtlas atlas;

        public void Apply(float scaleFactor = 1.0f, float grayScaleFactor = 0.0f)
        {
			if( !IsAnyNullableComponent() ){ return; }
			
			material.shader = grayScaleShader;
			material.SetFloat ("_SacaleFactor",scaleFactor);
			material.SetFloat ("_GrayScaleFactor",grayScaleFactor);
			atlas.spriteMaterial = material;
		}
		
		public void Revert()
		{
			if( !IsAnyNullableComponent() ){ return; }
			
			material.shader = defaultShader;
			atlas.spriteMaterial = material;
		}
		
		/// <summary>
		/// True only when all four references are set; until then Apply and Revert do nothing.
		/// </summary>
		private bool IsAnyNullableComponent()
		{
			return defaultShader != null && atlas != null && material != null && grayScaleShader != null;
		}

		// Use this for initialization
		void Awake () {
			
			UISprite target = this.GetComponent<UISprite>();
			
			UIAtlas source = target.atlas;
			Material  material         = target.material;
			// コピー
			UIAtlas   newatlas         = Object.Instantiate<UIAtlas>( source );
			// The cloned atlas is parented under this object; if the sprite has no material, the
			// clone is kept but never assigned to the sprite.
			newatlas.gameObject.transform.parent = this.transform;
			
			if( material != null ){
				this.material = Object.Instantiate<Material>( material );
				newatlas.spriteMaterial = this.material;
				atlas    = newatlas;
				
				// 適用
				target.atlas = this.atlas;
			}
		}
		
		// Update is called once per frame
		void Update () {
			if( defaultShader == null ) defaultShader = this.GetComponent<UISprite>().material.shader;
			if( grayScaleShader == null ) grayScaleShader = Shader.Find("Custom/SpriteGrayScaleWithMask");
		}
    }
}
