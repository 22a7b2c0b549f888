/*
 * On Awake, picks one of two textures by the cursor field and sets it as the cursor, hotspot
 * centered; testType selects the CursorMode.
 */
using UnityEngine;

public class TestCursor : MonoBehaviour
{
    public Texture2D cursorTexture;
    public Texture2D cursorTexture2;

    public enum CursorTexture
    {
        TEXTURE_1,
        TEXTURE_2
    }

    public CursorTexture cursor;

    public enum TestType
    {
        FORCE_SOFTWARE,
        UNITY_AUTO,
        MY_AUTO
    }

    public TestType testType;

    private Texture2D _texture;

    public CursorMode GetCursorMode()
    {
        switch (testType)
        {
            case TestType.FORCE_SOFTWARE:
                {
                    return CursorMode.ForceSoftware;
                }
            case TestType.UNITY_AUTO:
                {
                    return CursorMode.Auto;
                }
            case TestType.MY_AUTO:
                {
                    // MY_AUTO falls through to the Auto default below, the same result as
                    // UNITY_AUTO.
                    break;
                }
        }

        return CursorMode.Auto;    
    }
    
    public void SetCursor(Texture2D cursor, bool center)
    {
        // Integer division: a 33×33 texture gets hotspot (16,16); with center false the hotspot is
        // the top-left corner.
        Vector2 offset = new Vector2(cursor.width / 2, cursor.height / 2);
        if (!center)
        {
            offset = Vector2.zero;
        }

        Cursor.SetCursor(cursor, offset, GetCursorMode());    
    }

	// Use this for initialization
	void Awake ()
    {
        switch (cursor)
	    {
	        case CursorTexture.TEXTURE_1:
	        {
	            _texture = cursorTexture;
	            break;
	        }
            case CursorTexture.TEXTURE_2:
	        {
	            _texture = cursorTexture2;
	            break;
	        }
	    }
        SetCursor(_texture, true);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
