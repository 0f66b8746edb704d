/*
 * A breakable container whose sprite shows its damage. While health is positive, Update picks a
 * sprite from BrokenStateSprites by the fraction of health lost. Once health reaches zero it
 * disables its collider, shows DyingSprite blinking faster and faster, and returns itself to the
 * pool after DyingTime. With an empty BrokenStateSprites list, Update does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(HealthBehaviour))]
    public class ContainerController : MonoBehaviour
    {
        public List<Sprite> BrokenStateSprites = new List<Sprite>();
        public Sprite DyingSprite;
        public float DyingTime = 1f;
        private float m_dyingTimer;

        private HealthBehaviour m_healthBhv;
        private SpriteRenderer m_spriteRenderer;

        // Use this for initialization
        void Start()
        {
            m_healthBhv = GetComponent<HealthBehaviour>();
            m_spriteRenderer = GetComponent<SpriteRenderer>();            
        }

        // Update is called once per frame
        void Update()
        {
            if (BrokenStateSprites.Count > 0)
            {
                if (m_healthBhv.Health > 0)
                {
                    // Index is (1 - health/max) × count, truncated: with 4 sprites, 3 of 4 health
                    // gives 0.25 × 4 = 1, and full health gives 0.
                    m_spriteRenderer.sprite = BrokenStateSprites[(int)((1 - (m_healthBhv.Health / m_healthBhv.MaxHealth)) * BrokenStateSprites.Count)];
                }
                else
                {
                    // The timer is still 0 only on the first frame at zero health, so the collider
                    // is disabled just once.
                    if (m_dyingTimer == 0)
                    {
                        Collider collider = GetComponent<Collider>();
                        if(collider)
                        {
                            collider.enabled = false;        
                        }
                    }

                    m_dyingTimer += Time.deltaTime;
                    if (m_dyingTimer >= DyingTime)
                    {
                        PoolManager.Destroy(gameObject);
                    }
                    m_spriteRenderer.sprite = DyingSprite;
                    // The phase grows with the square of time, so the blinking speeds up; with
                    // DyingTime 1 at t = 0.5 the phase is 5π, the cosine is -1 and the sprite is
                    // hidden.
                    float alpha = (Mathf.Cos(m_dyingTimer * Mathf.PI * 2f * 10 * m_dyingTimer / DyingTime) >= 0) ? 1 : 0;
                    m_spriteRenderer.color = new Color(m_spriteRenderer.color.r, m_spriteRenderer.color.g, m_spriteRenderer.color.b, alpha);
                }
            }            
        }
    }
}
