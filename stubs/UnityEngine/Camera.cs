// Stand-in for Unity's Camera (the Unity engine is not here): an orthographic camera at its transform, over the whole screen (origin bottom-left, Screen.width x Screen.height pixels); it draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public int cullingMask { get; set; } = -1;

        static int pixelWidth => Screen.width;
        static int pixelHeight => Screen.height;
        static float aspect => (float)pixelWidth / pixelHeight;

        // The first enabled Camera on an active GameObject tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        // z of the result is the distance in front of the camera, as in Unity.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographicSize, halfW = halfH * aspect;
            return new Vector3((local.x / halfW + 1f) * 0.5f * pixelWidth, (local.y / halfH + 1f) * 0.5f * pixelHeight, local.z);
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = orthographicSize, halfW = halfH * aspect;
            Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * halfW, (position.y / pixelHeight * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        // The world-space x/y box that the camera sees (used for renderer visibility).
        internal Rect ViewRect()
        {
            float xMin = float.PositiveInfinity, yMin = float.PositiveInfinity, xMax = float.NegativeInfinity, yMax = float.NegativeInfinity;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = ScreenToWorldPoint(new Vector3(i % 2 == 0 ? 0 : pixelWidth, i < 2 ? 0 : pixelHeight, 0));
                xMin = Mathf.Min(xMin, p.x); xMax = Mathf.Max(xMax, p.x);
                yMin = Mathf.Min(yMin, p.y); yMax = Mathf.Max(yMax, p.y);
            }
            return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }
    }
}
