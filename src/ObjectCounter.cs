using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class that keeps track of the enabled instances of T, so they can be listed without
/// searching the scene.
/// </summary>
public class ObjectCounter<T> : MonoBehaviour where T : ObjectCounter<T>
{
    private static List<T> s_instances = new List<T>();

    /// <summary>
    /// The enabled instances, in the order they were enabled.
    /// </summary>
    public static List<T> Instances
    {
        get { return s_instances; }
    }

    /// <summary>
    /// Returns the T of obj, or null when it has none (or it was destroyed).
    /// </summary>
    public static T GetComponent(GameObject obj)
    {
        if (!obj)
        {
            return null;
        }
        T component = obj.GetComponent<T>();
        return component ? component : null;
    }

    void OnEnable()
    {
        s_instances.Add((T)this);
    }

    void OnDisable()
    {
        s_instances.Remove((T)this);
    }
}
