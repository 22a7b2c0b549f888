// Stand-in for Unity's immediate-mode GUI and fonts (the Unity engine is not here): GUI.color holds its value; labels draw nothing.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
    }

    public class Font : Object
    {
    }

    public enum FontStyle { Normal }
}
