// Stand-in for the game engine (UnityEngine): the immediate-mode GUI. There is no display or
// pointer here: nothing is drawn and no button is ever clicked.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text, GUIStyle style) => false;
    }
}
