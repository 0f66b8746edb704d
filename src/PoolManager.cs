using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes and removes the game's spawned objects. Each Instantiate clones the prefab anew, because
/// the game's classes set themselves up in Start and clean up in OnDestroy.
/// </summary>
public static class PoolManager
{
    // Every object made here, so DestroyAll can remove the ones that still live.
    private static List<GameObject> s_instances = new List<GameObject>();

    public static GameObject Instantiate(GameObject prefab)
    {
        return Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        // Objects already destroyed, alone or with their scene, are dropped.
        s_instances.RemoveAll(x => x == null);
        GameObject obj = Object.Instantiate(prefab, position, rotation);
        s_instances.Add(obj);
        return obj;
    }

    /// <summary>
    /// Destroys the object after delay seconds.
    /// </summary>
    public static void Destroy(GameObject obj, float delay = 0f)
    {
        Object.Destroy(obj, delay);
    }

    /// <summary>
    /// Destroys every object made here that still lives.
    /// </summary>
    public static void DestroyAll()
    {
        foreach (GameObject obj in s_instances)
        {
            Object.Destroy(obj);
        }
        s_instances.Clear();
    }
}
