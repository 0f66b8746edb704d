// Shared steps of the tests: a fresh engine with the example's scenes, frames with keys held.
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Harness
{
    /// <summary>A fresh engine with the example's scenes registered, the random numbers seeded, scene loaded.</summary>
    public static void Start(int scene, int seed = 1)
    {
        Debug.Echo = false;
        Scenes.Register();
        Random.InitState(seed);
        Engine.LoadScene(scene);
    }

    public static void Frames(int count, params KeyCode[] keys)
    {
        Input.SetKeys(keys);
        for (int i = 0; i < count; ++i) Engine.Step();
        Input.SetKeys(new KeyCode[0]);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position) { return Object.Instantiate(prefab, position, Quaternion.identity); }

    public static bool Logged(string text) { return Debug.Logs.Any(l => l.Contains(text)); }
}
