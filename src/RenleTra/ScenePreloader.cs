/*
 * Shows and hides a loading overlay. ShowScreen sets the image and the hint text, styles the hint
 * from GlobalParams.preloadHintOptions, then activates the canvas and its camera, and HideScreen
 * deactivates both.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace RenleTra
{
    public class ScenePreloader : MonoBehaviour
    {
        public Camera camera;
        public Canvas canvas;
        public Image image;
        public Text text;
        public Text hintText;

        public void ShowScreen(Sprite spriteImage, string hint)
        {
            image.sprite = spriteImage;

            // Resizes the image to the sprite's pixel size, so preload images of different sizes
            // are not stretched.
            image.SetNativeSize();

            hintText.text = hint;

            GlobalParams.PreloadHint options = Singleton<GameSettings>.Instance.GlobalParams.preloadHintOptions;

            hintText.color = options.txtColor;
            hintText.fontSize = options.fonsize;
            hintText.fontStyle = options.fontStyle;
            RectTransform rt = hintText.GetComponent<RectTransform>();
            // Only the width comes from textSize; the height keeps its current value.
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, options.textSize.x);

            Outline outline = hintText.GetComponent<Outline>();
            outline.effectColor = Singleton<GameSettings>.Instance.GlobalParams.preloadHintOptions.outlineColor;

            canvas.gameObject.SetActive(true);
            camera.gameObject.SetActive(true);
        }
        
        public void HideScreen()
        {
            canvas.gameObject.SetActive(false);
            camera.gameObject.SetActive(false);
        }
    }
}
