// Stand-in for the UI toolkit plug-in (NGUI): a bitmap font, its glyphs and its material.
using System.Collections.Generic;
using UnityEngine;

public class UIFont : MonoBehaviour
{
    [SerializeField] private Material mMat;
    [SerializeField] private BMFont mFont = new BMFont();

    public BMFont bmFont
    {
        get { return mFont; }
        set { mFont = value; }
    }

    public Material material
    {
        get { return mMat; }
        set { mMat = value; }
    }
}

/// <summary>The glyph table of a bitmap font.</summary>
[System.Serializable]
public class BMFont
{
    public List<BMGlyph> glyphs = new List<BMGlyph>();
}

/// <summary>One character of a bitmap font: its code and its rectangle on the font texture.</summary>
[System.Serializable]
public class BMGlyph
{
    public int index;
    public int x;
    public int y;
    public int width;
    public int height;
}
