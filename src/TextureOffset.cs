/*
 * Scrolls the renderer's main texture offset over time, either with one speed for both axes or
 * with a separate speed for each axis.
 */
using UnityEngine;

public class TextureOffset : MonoBehaviour {
    public float scrollSpeed = 0.25f;
    public Vector2 scrollSpeed2;
    private Renderer sr;

    private void Awake() {
        sr = GetComponent<Renderer>();
    }

    private void FixedUpdate() {
        float moveX = scrollSpeed2.x;
        float moveY = scrollSpeed2.y;
        // A nonzero scrollSpeed overrides scrollSpeed2 on both axes. The offset is absolute, so at
        // 4s and 0.25 it is (1, 1).
        if (scrollSpeed != 0) {
            moveX = scrollSpeed;
            moveY = scrollSpeed;
        }

        // Texture Offset
        sr.material.mainTextureOffset = new Vector2(Time.time * moveX, Time.time * moveY);
    }
}
