/*
 * Destroys a target object after delay seconds, either when signalled or automatically at Start.
 */
using UnityEngine;

[AddComponentMenu("Small Actions/Destroy Object")]
public class DestroyObject : MonoBehaviour
{
	public GameObject objectToDestroy;
    public float delay;
    public bool autoDestroy = true;

    public void OnSignal()
    {
        Destroy(objectToDestroy, delay);
    }

    void Awake()
    {
        // With no target set, this object is destroyed, taking this component with it.
        if (objectToDestroy == null)
            objectToDestroy = gameObject;
    }

    void Start()
    {
        if(autoDestroy)
            OnSignal();
    }
}
