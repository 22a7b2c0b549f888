/*
 * An asset that lists per-scene settings, looked up by scene name through FindScene.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    public class ScenesData : ScriptableObject
    {
        [Serializable]
        public class SceneData
        {
            public enum SceneType
            {
                UNKNOWN,
                START_SCENE,
                GLOBAL_MAP,
                BANK,
                CHASE_MAP,
                ALIEN_MAP,
                ABOSS,
                SPACE,
                TEST,
                /// <summary>
                /// The explicit 128 keeps OTHER apart from the sequential values 0 to 8.
                /// </summary>
                OTHER = 128
            }
            [SceneName(true)]
            public string s_name;
            public SceneType s_type;

            [Multiline]
            public string s_description;

            public LifeLevels levels;
            public GameObject tutorPrefab;
            public GameObject heroPrefab;
            public bool checkCarPivot;
            public bool restartMapScene;
            public bool tpNearBank;
            public bool containedBoss;

            public Sprite preloadImage;
            public string preloadHintId;
            [Header("Audio")]
            public int startMusikId;
            public int driveMusikId;
            public int victoryMusikId;

            [Header("Starter")]
            public GameObject[] starterPrefabs;
        }

        public SceneData[] scenes;

        /// <summary>
        /// Returns the first entry, in array order, whose s_name equals sceneName, or null when
        /// none matches. A duplicate name later in the array is never returned.
        /// </summary>
        public SceneData FindScene(string sceneName)
        {
            foreach (var sceneData in scenes)
            {
                if(sceneData.s_name.CompareTo(sceneName) == 0)
                {
                    return sceneData;
                }
            }
            return null;
        }

    }
}
