// Stand-in for the Unity engine (UnityEngine): maths helpers and random numbers. Not Unity's code; only what the game's scripts and the other stand-ins call.
namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Epsilon = float.Epsilon;
        public const float Infinity = float.PositiveInfinity;

        public static float Sin(float f) => System.MathF.Sin(f);
        public static float Cos(float f) => System.MathF.Cos(f);
        public static float Atan2(float y, float x) => System.MathF.Atan2(y, x);
        public static float Sqrt(float f) => System.MathF.Sqrt(f);
        public static float Pow(float f, float p) => System.MathF.Pow(f, p);
        public static float Abs(float f) => System.Math.Abs(f);
        public static int Abs(int i) => System.Math.Abs(i);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static int RoundToInt(float f) => (int)System.Math.Round(f);          // halves to even
        public static int FloorToInt(float f) => (int)System.Math.Floor(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = t * t * (3f - 2f * t);
            return to * t + from * (1f - t);
        }

        // 2D gradient noise on an integer lattice, smoothly blended; result in 0..1 (0.5 on lattice points).
        static readonly int[] s_perm = MakePerm();
        static readonly float[] s_gx = { 1f, -1f, 1f, -1f, 1f, -1f, 0f, 0f };
        static readonly float[] s_gy = { 1f, 1f, -1f, -1f, 0f, 0f, 1f, -1f };

        static int[] MakePerm()
        {
            var p = new int[512];
            for (int i = 0; i < 256; i++) p[i] = i;
            uint seed = 2463534242u;   // fixed xorshift so the noise is the same on every run
            for (int i = 255; i > 0; i--)
            {
                seed ^= seed << 13; seed ^= seed >> 17; seed ^= seed << 5;
                int j = (int)(seed % (uint)(i + 1));
                (p[i], p[j]) = (p[j], p[i]);
            }
            for (int i = 0; i < 256; i++) p[256 + i] = p[i];
            return p;
        }

        static float Grad(int hash, float dx, float dy) => s_gx[hash & 7] * dx + s_gy[hash & 7] * dy;
        static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        public static float PerlinNoise(float x, float y)
        {
            float fx = (float)System.Math.Floor(x), fy = (float)System.Math.Floor(y);
            int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
            float dx = x - fx, dy = y - fy;
            float u = Fade(dx), v = Fade(dy);
            int aa = s_perm[s_perm[xi] + yi], ab = s_perm[s_perm[xi] + yi + 1];
            int ba = s_perm[s_perm[xi + 1] + yi], bb = s_perm[s_perm[xi + 1] + yi + 1];
            float x1 = Lerp(Grad(aa, dx, dy), Grad(ba, dx - 1f, dy), u);
            float x2 = Lerp(Grad(ab, dx, dy - 1f), Grad(bb, dx - 1f, dy - 1f), u);
            float n = x1 + (x2 - x1) * v;   // in -1..1
            // Clamped to 0..1; Unity's PerlinNoise can return values a little below 0 or above 1.
            return Clamp01((n + 1f) * 0.5f);
        }
    }

    public static class Random
    {
        static System.Random s_rng = new System.Random();

        public static void InitState(int seed) => s_rng = new System.Random(seed);

        // 0..1, both ends included.
        public static float value => s_rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        public static float Range(float min, float max) => min + (max - min) * value;

        // max excluded; min when the range is empty.
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
    }
}
