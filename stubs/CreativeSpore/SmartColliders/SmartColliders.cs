// Stand-in for CreativeSpore's SmartColliders: SpawnFx.cs names the namespace and uses nothing from it.
// A compiled namespace needs a type to exist, hence the one internal marker class.
namespace CreativeSpore.SmartColliders
{
    internal static class NamespaceMarker { }
}
