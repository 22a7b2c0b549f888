// Stand-in for Unity's 3D Collider (the Unity engine is not here): only its enabled switch; there is no 3D physics, so no 3D trigger or collision messages are sent.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
