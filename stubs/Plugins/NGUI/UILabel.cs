// Stand-in for the UI toolkit plug-in (NGUI): a widget that shows text. It holds and reports its
// text and text settings; a label set to resize itself takes the size the text would print at.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] private string mText = "";
    [SerializeField] private UIFont mFont;
    [SerializeField] private Font mTrueTypeFont;
    [SerializeField] private int mFontSize = 16;
    [SerializeField] private FontStyle mFontStyle = FontStyle.Normal;
    [SerializeField] private NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] private Effect mEffectStyle = Effect.None;
    [SerializeField] private Color mEffectColor = new Color(0f, 0f, 0f, 1f);
    [SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] private bool mApplyGradient;
    [SerializeField] private Color mGradientTop = new Color(1f, 1f, 1f, 1f);
    [SerializeField] private Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);
    [SerializeField] private int mSpacingX;
    [SerializeField] private int mSpacingY;
    [SerializeField] private int mMaxLineCount;

    public string text
    {
        get { return mText; }
        set
        {
            if (mText == value) return;
            mText = value ?? "";
            ProcessText();
        }
    }

    public UIFont bitmapFont
    {
        get { return mFont; }
        set
        {
            if (mFont == value) return;
            mFont = value;
            ProcessText();
        }
    }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set
        {
            if (mTrueTypeFont == value) return;
            mTrueTypeFont = value;
            ProcessText();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            if (mFontSize == value) return;
            mFontSize = value;
            ProcessText();
        }
    }

    public FontStyle fontStyle
    {
        get { return mFontStyle; }
        set { mFontStyle = value; MarkAsChanged(); }
    }

    public NGUIText.Alignment alignment
    {
        get { return mAlignment; }
        set { mAlignment = value; MarkAsChanged(); }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; MarkAsChanged(); }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; MarkAsChanged(); }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            if (mOverflow == value) return;
            mOverflow = value;
            ProcessText();
        }
    }

    public bool applyGradient
    {
        get { return mApplyGradient; }
        set { mApplyGradient = value; MarkAsChanged(); }
    }

    public Color gradientTop
    {
        get { return mGradientTop; }
        set { mGradientTop = value; MarkAsChanged(); }
    }

    public Color gradientBottom
    {
        get { return mGradientBottom; }
        set { mGradientBottom = value; MarkAsChanged(); }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set
        {
            if (mSpacingX == value) return;
            mSpacingX = value;
            ProcessText();
        }
    }

    public int spacingY
    {
        get { return mSpacingY; }
        set
        {
            if (mSpacingY == value) return;
            mSpacingY = value;
            ProcessText();
        }
    }

    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set
        {
            if (mMaxLineCount == value) return;
            mMaxLineCount = Mathf.Max(value, 0);
            ProcessText();
        }
    }

    public override Material material
    {
        get
        {
            // With only a dynamic font set, this stub gives null, unlike NGUI, which returns that
            // font's material.
            if (mMat != null) return mMat;
            return mFont != null ? mFont.material : null;
        }
        set { base.material = value; }
    }

    /// <summary>Hands this label's settings to NGUIText, for its measuring calls.</summary>
    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.spacingX = mSpacingX;
        NGUIText.spacingY = mSpacingY;
        NGUIText.maxLines = mMaxLineCount;
        NGUIText.alignment = mAlignment;
        NGUIText.rectWidth = mOverflow == Overflow.ResizeFreely ? 1000000 : width;
        NGUIText.rectHeight = (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ? 1000000 : height;
    }

    /// <summary>A label that resizes itself takes the size its text prints at.</summary>
    private void ProcessText()
    {
        // In this stub ShrinkContent and ClampContent only mark the label changed; NGUI shrinks
        // the text or cuts it off to fit the widget.
        if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight)
        {
            UpdateNGUIText();
            Vector2 size = NGUIText.CalculatePrintedSize(mText);
            if (mOverflow == Overflow.ResizeFreely)
                SetDimensions(Mathf.RoundToInt(size.x), Mathf.RoundToInt(size.y));
            else
                SetDimensions(width, Mathf.RoundToInt(size.y));
        }
        MarkAsChanged();
    }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mOverflow == Overflow.ResizeFreely) ProcessText();
    }
}
