/*
 * Property attribute carrying an enableOnly flag, true by default, and a selectedValue starting at
 * 0.
 */
using UnityEngine;

public class SceneNameAttribute : PropertyAttribute
{
    public bool enableOnly = true;
    public int selectedValue = 0;

    public SceneNameAttribute(bool enableOnly = true)
    {
        this.enableOnly = enableOnly;
    }
}
