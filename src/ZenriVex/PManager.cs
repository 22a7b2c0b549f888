using UnityEngine;
using UnityEngine.UI;


namespace ZenriVex
{
    /// <summary>
    /// Управление всей игрой. 
    /// </summary>
    public class PManager : MonoBehaviour
    {

        public static PManager instance;
        public Canvas canvas;
        public GameObject heroPrefab;

        GameObject _hero;
        public PManager Instance()
        {
            // Before any Awake has set instance, this searches the scene by name, and it throws if
            // no object named GameSetting exists.
            if (instance == null)
                return GameObject.Find("GameSetting").GetComponent<PManager>();

            return instance;
        }
        public GameObject Hero
        {
            get
            {
                return _hero;
            }
        }

        void Awake()
        {
            transform.position = Vector3.zero;
            // The canvas is switched on before anything else so menus that take their canvas from
            // this manager find it active.
            canvas.gameObject.SetActive(true);
            // Запоминаем себя автоматически.
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                // A second manager destroys itself, so the first one stays registered and kept.
                DestroyImmediate(gameObject);
            }

            if (heroPrefab != null)
            {
                // The hero is spawned at the world origin once for each manager that wakes,
                // including a second one that has just destroyed itself.
                _hero = Instantiate(heroPrefab, Vector3.zero, Quaternion.identity);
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
