// Stand-in for the UI toolkit plug-in (NGUI): text measuring and the inline symbols of its
// labels ([RRGGBB] colours, [-], [b], [i], [u], [s], [sub], [sup], [c], [url=...]).
// Text is measured as fixed-width glyphs of fontSize pixels, wrapped at rectWidth.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified,
    }

    public static int fontSize = 16;
    public static int spacingX;
    public static int spacingY;
    public static int maxLines;
    public static int rectWidth = 1000000;
    public static int rectHeight = 1000000;
    public static Alignment alignment = Alignment.Left;

    private static readonly Regex Symbols = new Regex(
        @"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-|/?(?:b|i|u|s|c|sub|sup|url)|url=[^\]]*)\]");

    /// <summary>The text without its inline symbols.</summary>
    public static string StripSymbols(string text)
    {
        return text == null ? null : Symbols.Replace(text, "");
    }

    /// <summary>The colour as the six hex digits RRGGBB of a [RRGGBB] symbol.</summary>
    public static string EncodeColor(Color c)
    {
        int r = Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f);
        int g = Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f);
        int b = Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f);
        return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
    }

    /// <summary>The size the text prints at with the settings last handed in by a label.</summary>
    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text)) return new Vector2(0f, 0f);
        string plain = StripSymbols(text);
        float glyph = fontSize + spacingX;
        int perLine = Mathf.Max(1, (int)((rectWidth + spacingX) / glyph));
        int lines = 0;
        int widest = 0;
        foreach (string line in plain.Split('\n'))
        {
            int length = CharCount(line);
            int rows = Mathf.Max(1, (length + perLine - 1) / perLine);
            lines += rows;
            widest = Mathf.Max(widest, Mathf.Min(length, perLine));
        }
        if (maxLines > 0 && lines > maxLines) lines = maxLines;
        float w = widest > 0 ? widest * glyph - spacingX : 0f;
        float h = lines * (fontSize + spacingY) - spacingY;
        return new Vector2(w, h);
    }

    /// <summary>Counts characters, a surrogate pair as one.</summary>
    private static int CharCount(string s)
    {
        int n = 0;
        for (int i = 0; i < s.Length; ++i)
            if (!char.IsLowSurrogate(s[i])) ++n;
        return n;
    }
}
