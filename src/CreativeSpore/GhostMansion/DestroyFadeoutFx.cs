/*
 * Fades a sprite's alpha along the Alpha curve over TimeToLive seconds, then passes the object to
 * PoolManager.Destroy. Start caches the SpriteRenderer and zeroes the timer. Each Update advances
 * the timer by frame time and maps elapsed/TimeToLive onto the curve.
 */
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    public class DestroyFadeoutFx : MonoBehaviour
    {
        public float TimeToLive = 1f;
        public AnimationCurve Alpha = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));

        private float m_timer;
        private SpriteRenderer m_spriteRenderer;

        // Use this for initialization
        void Start()
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            m_timer = 0f;
        }

        // Update is called once per frame
        void Update()
        {
            m_timer += Time.deltaTime;

            if (m_timer > TimeToLive)
            {
                PoolManager.Destroy(gameObject);
            }

            // With TimeToLive 2 and 0.5 s elapsed, factor is 0.25, so the default curve gives
            // alpha 0.75.
            float factor = m_timer / TimeToLive;
            Color color = m_spriteRenderer.color;
            color.a = Alpha.Evaluate(factor);
            m_spriteRenderer.color = color;
        }
    }
}
