/*
 * Computes the world-space rectangle an orthographic camera shows, centred on the camera's
 * position.
 */
using UnityEngine;

namespace RenleTra
{
    public static class CameraExtensions
    {
        public static Bounds OrthographicBounds(this Camera camera)
        {
            // Width is height times screen aspect, so size 5 on 1920x1080 gives 17.78 by 10 units,
            // with zero depth.
            float screenAspect = (float)Screen.width / (float)Screen.height;
            float cameraHeight = camera.orthographicSize * 2;
            Bounds bounds = new Bounds(
                camera.transform.position,
                new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
            return bounds;
        }
    }
}
