// Stand-in for the Unity engine (UnityEngine): gizmos, not drawn (no renderer). Not Unity's code; only what the game's scripts call.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
