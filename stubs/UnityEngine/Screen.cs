// Stand-in for Unity's Screen and Cursor (the Unity engine is not here): a screen size the host sets and the cursor state the game sets.
namespace UnityEngine
{
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public enum CursorLockMode { None = 0 }

    public static class Screen
    {
        static int s_width = 1280, s_height = 720;

        public static int width => s_width;
        public static int height => s_height;
        public static bool fullScreen { get; set; }

        /// <summary>Unity's call; the host uses it to set the screen size (default 1280x720).</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            s_width = 1280;
            s_height = 720;
            fullScreen = false;
            Cursor.Reset();
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>Host-facing: what the last SetCursor asked for (null texture: the system cursor).</summary>
        public static Texture2D CurrentTexture { get; private set; }
        public static Vector2 CurrentHotspot { get; private set; }
        public static CursorMode CurrentMode { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            CurrentTexture = texture;
            CurrentHotspot = hotspot;
            CurrentMode = cursorMode;
        }

        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
            CurrentTexture = null;
            CurrentHotspot = Vector2.zero;
            CurrentMode = CursorMode.Auto;
        }
    }
}
