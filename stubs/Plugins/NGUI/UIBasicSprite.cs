// Stand-in for the UI toolkit plug-in (NGUI): the base of sprites and textures, with a fill
// amount and per-corner colours.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;

    public bool enable4VertexColor;
    public Color vColorTopLeft = new Color(1f, 1f, 1f, 1f);
    public Color vColorTopRight = new Color(1f, 1f, 1f, 1f);
    public Color vColorBottomLeft = new Color(1f, 1f, 1f, 1f);
    public Color vColorBottomRight = new Color(1f, 1f, 1f, 1f);

    public virtual Type type
    {
        get { return mType; }
        set
        {
            if (mType == value) return;
            mType = value;
            MarkAsChanged();
        }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mFillAmount == v) return;
            mFillAmount = v;
            MarkAsChanged();
        }
    }
}
