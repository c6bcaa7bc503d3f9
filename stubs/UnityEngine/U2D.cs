// Stand-in for the Unity engine (UnityEngine.U2D): only the namespace, which a script imports without using anything in it.
namespace UnityEngine.U2D
{
    internal static class NamespacePlaceholder { }
}
