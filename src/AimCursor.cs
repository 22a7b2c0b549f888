/*
 * Sets the mouse cursor to the aim texture from the global game settings, with the hotspot at the
 * texture's centre, as soon as the component awakes. ShowCursor and HideCursor both get the cursor
 * mode from GetCursorMode, which maps the settings' cursor type onto Unity's CursorMode.
 */
using RenleTra;
using UnityEngine;

public class AimCursor : MonoBehaviour
{
    public Texture2D cursorTexture;
    private Vector2 cursorHotspot = Vector2.zero;
    public bool ccEnabled;

    public enum SetMode
    {
        NONE,
        ON_AWAKE,
        INIT_AND_HIDE,
        NO_LOCK_HIDE,
        ON_START
    }

    public SetMode cursorSetMode = SetMode.ON_AWAKE;

    public void ShowCursor()
    {
        cursorTexture = Singleton<GameSettings>.Instance.GlobalParams.aimCursor;
        // Integer division centres the hotspot: a 33×33 texture gives (16,16), so the aim point
        // falls on the middle pixel rather than the top-left corner.
        cursorHotspot = new Vector2(cursorTexture.width / 2, cursorTexture.height / 2);
        Cursor.SetCursor(cursorTexture, cursorHotspot, GetCursorMode());
    }

    public void HideCursor()
    {
        // A null texture hands the cursor back to the system default, reusing the last computed
        // hotspot.
        Cursor.SetCursor(null, cursorHotspot, GetCursorMode());
    }

    public CursorMode GetCursorMode()
    {
        GlobalParams gp = Singleton<GameSettings>.Instance.GlobalParams;
        // Any cursor type not listed falls through to the Auto return after the switch.
        switch (gp.cursorType)
        {
            case GlobalParams.CursorType.FORCE_SOFTWARE:
                return CursorMode.ForceSoftware;
            case GlobalParams.CursorType.UNITY_AUTO:
                return CursorMode.Auto;
            case GlobalParams.CursorType.MY_AUTO:
                return CursorMode.Auto;
        }

        return CursorMode.Auto;
    }

    private void Awake()
    {
        ShowCursor();
    }
}
