// Stand-in for the Unity engine (UnityEngine): gizmos, recorded in a list instead of drawn. Not Unity's code; only what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;

        // For the host and tests: every line (from, to) and cube (center, size) drawn, with its colour.
        public static readonly List<(string shape, Vector3 a, Vector3 b, Color color)> Drawn = new List<(string, Vector3, Vector3, Color)>();

        public static void DrawLine(Vector3 from, Vector3 to) { Drawn.Add(("line", from, to, color)); }
        public static void DrawCube(Vector3 center, Vector3 size) { Drawn.Add(("cube", center, size, color)); }
    }
}
