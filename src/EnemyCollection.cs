using UnityEngine;

/// <summary>
/// Holds no behaviour; serves only as a parent object for enemies.
/// </summary>
public class EnemyCollection : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
