// Stand-in for Unity's Joint2D and HingeJoint2D (the Unity engine is not here): components that can be switched on and off; the plain physics does not solve joints.
namespace UnityEngine
{
    public abstract class Joint2D : Behaviour
    {
    }

    public sealed class HingeJoint2D : Joint2D
    {
    }
}
