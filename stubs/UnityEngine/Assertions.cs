// Stand-in for the Unity engine: UnityEngine.Assertions is only named in a using directive.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker { }
}
