// Stand-in for Unity Standard Assets' CrossPlatformInput: the namespace TestJoystck imports; it calls none of its members (it reads UnityEngine.Input directly).
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
    }
}
