using UnityEngine;

/// <summary>
/// One shared instance of T: the one found in the scene, or one made on first use. It is kept
/// across scene loads, Init runs once when it becomes the instance, and a second copy destroys
/// itself. A destroyed instance compares equal to null, so the next use finds or makes a new one.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                T found = FindObjectOfType<T>();
                if (found == null)
                {
                    found = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                found.Register();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        Register();
    }

    private void Register()
    {
        if (_instance == this)
            return;
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = (T)this;
        DontDestroyOnLoad(gameObject);
        Init();
    }

    public virtual void Init()
    {
    }
}
