/*
 * A spike trap that cycles on a fixed timer, out for one time unit and retracted for nine. Its
 * collider and sound are active only while out. A player whose position lies within the sprite
 * bounds during that time loses half a health point, at most once per second.
 */
using UnityEngine;
using System.Collections;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpikesBehaviour : MonoBehaviour
    {
        public Sprite DeactivatedSprite;
        public Sprite ActivatedSprite;

        private BoxCollider m_collider;
        private SpriteRenderer m_spriteRenderer;
        private AudioSource m_audioSource;

        private float m_attackTimer;

        // Use this for initialization
        void Start()
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            m_collider = GetComponent<BoxCollider>();
            m_audioSource = GetComponent<AudioSource>();
            StartCoroutine(DoLogic());
        }

        // Update is called once per frame
        void Update()
        {
            if (m_attackTimer > 0)
                m_attackTimer -= Time.deltaTime;
        }

        void OnTriggerStay(Collider other)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                // The player's position must be over the sprite, not merely touching the collider.
                if (m_spriteRenderer.bounds.Contains(other.transform.position))
                {
                    if (m_attackTimer <= 0)
                    {
                        PlayerBehaviour player = ObjectCounter<PlayerBehaviour>.GetComponent(other.gameObject);
                        m_attackTimer = 1f;
                        player.HealthBhv.ApplyHealthModifier(-0.5f);
                    }
                }
            }
        }

        IEnumerator DoLogic()
        {
            m_spriteRenderer.sprite = DeactivatedSprite;
            m_collider.enabled = false;
            float timeUnit = 2.0f / 5.0f;
            // E.g. x = 1.0 gives column 4, so the first cycle waits 4 × 0.4 = 1.6 s. Neighbouring
            // columns start 0.4 s apart, and the pattern repeats every ten columns, matching the 4
            // s cycle.
            int gx = Mathf.Abs(Mathf.FloorToInt(transform.position.x / 0.24f));
            // with this different spikes can be out of sync
            yield return new WaitForSeconds(timeUnit * (gx % 10));

            while (true)
            {
                m_spriteRenderer.sprite = ActivatedSprite;
                m_collider.enabled = true;
                m_audioSource.Play();
                yield return new WaitForSeconds(1 * timeUnit);
                m_spriteRenderer.sprite = DeactivatedSprite;
                m_collider.enabled = false;
                yield return new WaitForSeconds(9 * timeUnit);
            }
        }
    }

}
