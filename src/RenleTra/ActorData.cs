/*
 * Keeps the object alive across scene loads: Awake calls DontDestroyOnLoad while
 * canTransiteOnNextScene is true, which is its starting value.
 */
using UnityEngine;

namespace RenleTra
{
    public class ActorData : MonoBehaviour
    {

        [HideInInspector]
        bool canTransiteOnNextScene = true;

        void Awake()
        {
            if (canTransiteOnNextScene)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }

}
