// Stand-in for the UI toolkit plug-in (NGUI): a widget that shows one engine sprite.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] private Sprite mSprite;
    [SerializeField] private Texture mTexture;

    public Sprite sprite2D
    {
        get { return mSprite; }
        set
        {
            if (mSprite == value) return;
            mSprite = value;
            MarkAsChanged();
        }
    }

    public override Texture mainTexture
    {
        get
        {
            if (mSprite != null) return mSprite.texture;
            if (mTexture != null) return mTexture;
            return mMat != null ? mMat.mainTexture : null;
        }
        set
        {
            mTexture = value;
            if (value == null) mSprite = null;
            MarkAsChanged();
        }
    }
}
