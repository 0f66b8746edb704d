/*
 * Holds an object's health between 0 and a maximum. Every change made through ApplyHealthModifier
 * first goes through an optional filter, is then clamped, and is finally reported to listeners.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class HealthBehaviour : ObjectCounter<HealthBehaviour> 
{
    public delegate void OnHealthModifiedDelegate(object source, float prevHealth, float newHealth);
    /// <summary>
    /// Listeners may rewrite the amount through the ref parameter before it is applied.
    /// </summary>
    public delegate void OnHealthModifiedFilterDelegate(object source, ref float value);
    public OnHealthModifiedDelegate OnHealthModified;
    public OnHealthModifiedFilterDelegate OnHealthModifiedFilter;

    [SerializeField]
    float m_maxHealth = 0.0f;
    public float Health { get { return m_health; } }
    public float MaxHealth { 
        get { return m_maxHealth; }
        set { m_maxHealth = value; }
    }
    
    [SerializeField]
    float m_health = 10;
    /// <summary>
    /// This holds the serialized starting health, captured in Awake.
    /// </summary>
    float m_savedHealth = 0;

    void Awake()
    {
        m_savedHealth = m_health;
    }

	// Use this for initialization
    void Start()
    {
        // A maximum of 0 means the current health becomes the maximum; for example, health 10 with
        // max 0 gives max 10.
        if (m_maxHealth == 0)
        {
            m_maxHealth = m_health;
        }
        // Health is reset to the value saved in Awake, so any SetHealth call made between Awake
        // and Start is discarded.
        m_health = m_savedHealth;
    }

    public void ApplyHealthModifier(float value, object source=null)
    {
        // The previous health is captured before filtering, so the event always reports the real
        // before and after values.
        float prevHealth = m_health;
        if (OnHealthModifiedFilter != null)
        {
            OnHealthModifiedFilter(source, ref value);
        }
        m_health += value;
        // For example, with health 8 and max 10, a modifier of +5 gives 13, which is clamped to
        // 10; the event then reports 8 → 10.
        m_health = Mathf.Clamp(m_health, 0, m_maxHealth);
        if (OnHealthModified != null)
        {
            OnHealthModified(source, prevHealth, m_health);
        }
    }

    public void SetHealth(float value)
    {
        // This bypasses the filter, the clamp and the OnHealthModified event.
        m_health = value;
    }

    /// <summary>
    /// Helper function to avoid GameObject.GetComponent and null check
    /// </summary>
    static public HealthBehaviour ApplyHealthModifier(GameObject obj, float value, object source = null)
    {
        HealthBehaviour other = ObjectCounter<HealthBehaviour>.GetComponent(obj);
        if (other)
        {
            other.ApplyHealthModifier(value, source);
        }
        // This returns null when the object has no HealthBehaviour.
        return other;
    }
}
