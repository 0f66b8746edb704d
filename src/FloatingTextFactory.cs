using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows short texts floating in the world, like health changes. The prefab carries a Text
/// (itself or in a child, e.g. under a world-space canvas).
/// </summary>
public class FloatingTextFactory : MonoBehaviour
{
    private static FloatingTextFactory s_instance;

    public static FloatingTextFactory Instance
    {
        get
        {
            if (!s_instance)
            {
                s_instance = FindObjectOfType<FloatingTextFactory>();
            }
            return s_instance;
        }
    }

    public GameObject FloatingTextPrefab;

    /// <summary>
    /// Shows text at position, moves it by velocity (units per second) and removes it after
    /// duration seconds.
    /// </summary>
    public void CreateText(string text, Vector3 position, Vector3 velocity, float duration, Color color)
    {
        GameObject obj = PoolManager.Instantiate(FloatingTextPrefab, position, Quaternion.identity);
        Text uiText = obj.GetComponentInChildren<Text>();
        uiText.text = text;
        uiText.color = color;
        FloatingText floatingText = obj.GetComponent<FloatingText>();
        if (!floatingText)
        {
            floatingText = obj.AddComponent<FloatingText>();
        }
        floatingText.Velocity = velocity;
        PoolManager.Destroy(obj, duration);
    }
}

/// <summary>
/// Moves a floating text each frame.
/// </summary>
public class FloatingText : MonoBehaviour
{
    public Vector3 Velocity;

    void Update()
    {
        transform.position += Velocity * Time.deltaTime;
    }
}
