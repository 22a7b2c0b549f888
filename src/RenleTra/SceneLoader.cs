/*
 * Forwards scene loads to the GameManager LoadLevel coroutine, run on this component, for either
 * the inspector-set sceneName or a passed name.
 */
using UnityEngine;

namespace RenleTra
{
    public class SceneLoader : MonoBehaviour
    {
        [SceneName(true)]
        public string sceneName;

        public void LoadScene() {
            StartCoroutine(GameManager.instance.LoadLevel(sceneName));
        }

        public void LoadLevel(string levelName) {
            StartCoroutine(GameManager.instance.LoadLevel(levelName));
        }
    }
}
