/*
 * A chest that opens once. On the first collision with a Player it switches to OpenSprite, plays
 * an optional sound at volume 0.2 and activates every SpawnContainer cached at Start. m_isOpen
 * keeps later collisions from activating them again.
 */
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ChestBehaviour : MonoBehaviour
    {
        public Sprite OpenSprite, ClosedSprite;
        public AudioClip OpenSound;
        private bool m_isOpen = false;
        private SpriteRenderer m_spriteRenderer;
        private SpawnContainer[] m_containers;

        // Use this for initialization
        void Start()
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            // Cached once at Start and including this object itself; containers added afterwards
            // are not activated.
            m_containers = GetComponentsInChildren<SpawnContainer>();
            m_spriteRenderer.sprite = ClosedSprite;
        }

        void OnCollisionEnter(Collision other)
        {
            if (!m_isOpen && other.gameObject.CompareTag("Player"))
            {
                m_isOpen = true;
                m_spriteRenderer.sprite = OpenSprite;
                if (OpenSound)
                {
                    AudioSource.PlayClipAtPoint(OpenSound, transform.position, 0.2f);
                }
                foreach (SpawnContainer container in m_containers)
                {
                    container.Activate();
                }
            }
        }
    }
}
