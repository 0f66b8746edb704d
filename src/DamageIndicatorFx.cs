/*
 * Flashes the sprite red when its HealthBehaviour reports a drop in health, then restores the
 * color captured in Start. A new hit stops any running flash and restarts it. Disabling
 * unsubscribes and restores the saved color; enabling again resubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(HealthBehaviour)), RequireComponent(typeof(SpriteRenderer))]
public class DamageIndicatorFx : MonoBehaviour
{
    private SpriteRenderer m_spriteRenderer;
    private HealthBehaviour m_healthBhv;

    private Color m_savedColor;
    // Use this for initialization
    void Start()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_healthBhv = GetComponent<HealthBehaviour>();
        // Captured once, so a color set by other code after Start is replaced when a flash ends.
        m_savedColor = m_spriteRenderer.color;

        m_healthBhv.OnHealthModified += OnHealthModified;
    }

    void OnEnable()
    {
        // Enabled again after OnDisable: subscribe again (the first time, Start does it).
        if (m_healthBhv)
        {
            m_healthBhv.OnHealthModified += OnHealthModified;
        }
    }

    void OnDisable()
    {
        if(m_healthBhv)
        {
            m_healthBhv.OnHealthModified -= OnHealthModified;
        }

        if (m_spriteRenderer)
        {
            m_spriteRenderer.color = m_savedColor;
        }
    }

    private void OnHealthModified(object source, float prevHealth, float newHealth)
    {
        if (prevHealth > newHealth)
        {
            StopAllCoroutines();
            StartCoroutine(CoDamageFx());
        }
    }

    IEnumerator CoDamageFx()
    {
        var colorToggle = Color.red;
        for (int i = 0; i <= 20; ++i)
        {
            // Bit 2 of i switches every four frames over 21 frames. Frames 0–3, 8–11 and 16–19 are
            // red; frames 4–7, 12–15 and 20 use the saved color.
            m_spriteRenderer.color = ((i & 0x04) == 0) ? colorToggle : m_savedColor;
            yield return new WaitForEndOfFrame();
        }
        m_spriteRenderer.color = m_savedColor;
    }

}
