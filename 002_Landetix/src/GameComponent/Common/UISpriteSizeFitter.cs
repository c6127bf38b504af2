/*
 * Sets its UISprite's width and height to the atlas sprite's pixel size times a scale for each
 * axis, each time Fit is called.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common
{
	[RequireComponent(typeof(UISprite))]
	public class UISpriteSizeFitter : GameBehaviour
	{
        UISprite mSpriteCache = null;
        UISprite mSprite {
            get {
                if (mSpriteCache == null)
                    mSpriteCache = GetComponent<UISprite>();
                return mSpriteCache;
            }
        }
        
        [SerializeField]
        public float sizeXScale = 1.0f;
        
        [SerializeField]
        public float sizeYScale = 1.0f;
        
        public void Fit()
        {
            // Casting to int drops the fraction, so 101 × 0.5 becomes 50.
            mSprite.width = (int)(mSprite.GetAtlasSprite().width * sizeXScale);
            mSprite.height = (int)(mSprite.GetAtlasSprite().height * sizeYScale);
        }
	}
}
