using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reuses game objects: Instantiate hands out an inactive instance made earlier from the same
/// prefab, and Destroy deactivates a pooled object instead of destroying it.
/// </summary>
public static class PoolManager
{
    // Runs the delayed returns.
    private class PoolManagerRunner : MonoBehaviour
    {
    }

    private static Dictionary<GameObject, List<GameObject>> s_pools = new Dictionary<GameObject, List<GameObject>>();
    // Every pooled instance and its generation, which changes each time the object is handed out
    // or returned, so a delayed return scheduled before that is dropped.
    private static Dictionary<GameObject, int> s_generations = new Dictionary<GameObject, int>();
    private static PoolManagerRunner s_runner;

    public static GameObject Instantiate(GameObject prefab)
    {
        return Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        List<GameObject> pool;
        if (!s_pools.TryGetValue(prefab, out pool))
        {
            pool = new List<GameObject>();
            s_pools.Add(prefab, pool);
        }

        GameObject obj = null;
        for (int i = pool.Count - 1; i >= 0; --i)
        {
            // Instances destroyed with their scene are dropped.
            if (pool[i] == null)
            {
                s_generations.Remove(pool[i]);
                pool.RemoveAt(i);
            }
            else if (!obj && !pool[i].activeSelf)
            {
                obj = pool[i];
            }
        }

        if (obj)
        {
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            s_generations[obj]++;
            obj.SetActive(true);
        }
        else
        {
            obj = Object.Instantiate(prefab, position, rotation);
            pool.Add(obj);
            s_generations.Add(obj, 0);
            if (!obj.activeSelf)
            {
                obj.SetActive(true);
            }
        }
        return obj;
    }

    /// <summary>
    /// Returns a pooled object to the pool (inactive) after delay seconds; an object the pool did
    /// not make is destroyed.
    /// </summary>
    public static void Destroy(GameObject obj, float delay = 0f)
    {
        if (!obj)
        {
            return;
        }
        if (!s_generations.ContainsKey(obj))
        {
            Object.Destroy(obj, delay);
        }
        else if (delay <= 0f)
        {
            Return(obj);
        }
        else
        {
            if (!s_runner)
            {
                s_runner = new GameObject("PoolManager").AddComponent<PoolManagerRunner>();
            }
            s_runner.StartCoroutine(ReturnAfter(obj, s_generations[obj], delay));
        }
    }

    /// <summary>
    /// Returns every pooled object to the pool.
    /// </summary>
    public static void DestroyAll()
    {
        // Copied first: deactivating an object may spawn others from the pool.
        foreach (GameObject obj in s_generations.Keys.ToList())
        {
            if (obj)
            {
                Return(obj);
            }
            else
            {
                s_generations.Remove(obj);
            }
        }
    }

    private static void Return(GameObject obj)
    {
        s_generations[obj]++;
        obj.SetActive(false);
    }

    private static IEnumerator ReturnAfter(GameObject obj, int generation, float delay)
    {
        yield return new WaitForSeconds(delay);
        int current;
        if (obj && s_generations.TryGetValue(obj, out current) && current == generation)
        {
            Return(obj);
        }
    }
}
