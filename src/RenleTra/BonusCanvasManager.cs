/*
 * Finds the bonus-screen UI elements under this canvas once and exposes them through a static
 * instance. Init has to run before other code reads the properties. It registers the first caller
 * as the instance, looks up the named children, reads the level-end screen's texts and button from
 * inside that screen, and then hides the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    public class BonusCanvasManager : MonoBehaviour
    {
        public static BonusCanvasManager instance { get; private set; }
        public Canvas Canvas { get; private set; }
        public Image TalenstPanel { get; private set; }
        public Image LevelEndScreen { get; private set; }
        public Text Le_Text01 { get; private set; }
        public Text Le_Text02 { get; private set; }
        public Text Le_Text03 { get; private set; }
        public Button Le_CloseButton { get; private set; }
        public Image HardGameEndScreen { get; private set; }
        public Image WeaponModsPanel { get; private set; }

        /// <summary>
        /// Transform.Find with a plain name searches only direct children. A missing child is
        /// logged and gives null. A child that exists but lacks T also gives null, without a log.
        /// </summary>
        private T FindImage<T>(Transform root, string img_name) where T : Component
        {
            var tr = root.Find(img_name);
            if (tr == null)
            {
                Debug.LogError(img_name + " is not founded");
                return null;
            }
            return tr.GetComponent<T>();
        }

        public void Init()
        {
            // Later calls are ignored, so the first canvas to run Init stays the instance.
            if (instance != null) return;

            instance = this;
            Canvas = GetComponent<Canvas>();
            TalenstPanel = FindImage<Image>(transform, "TalentsPanel");
            HardGameEndScreen = FindImage<Image>(transform, "HardGameEndScreen");
            LevelEndScreen = FindImage<Image>(transform, "LevelEndScreen");
            // These four are looked up under LevelEndScreen, so that screen must be found first.
            Le_Text01 = FindImage<Text>(LevelEndScreen.transform, "Text01");
            Le_Text02 = FindImage<Text>(LevelEndScreen.transform, "Text02");
            Le_Text03 = FindImage<Text>(LevelEndScreen.transform, "Text03");
            Le_CloseButton = FindImage<Button>(LevelEndScreen.transform, "Button");
            WeaponModsPanel = FindImage<Image>(transform, "WeaponModsPanel");
            // The canvas starts hidden; showing it means activating this game object again.
            gameObject.SetActive(false);
        }
    }
}
