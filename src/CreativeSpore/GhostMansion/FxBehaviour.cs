/*
 * Fades a sprite effect out over its lifetime. Start schedules PoolManager.Destroy after
 * TimeToLive seconds, and each Update sets alpha from the curve at elapsed/TimeToLive.
 */
using UnityEngine;

namespace CreativeSpore.GhostMansion {
    [RequireComponent(typeof(SpriteRenderer))]
    public class FxBehaviour : MonoBehaviour
    {
        public float TimeToLive = 1f;
        public AnimationCurve FadeOffAnimCurve;
            
        private float m_timer;
        private SpriteRenderer m_spriteRenderer;

        // Use this for initialization
        void Start()
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            PoolManager.Destroy(gameObject, TimeToLive);
            m_timer = 0f;
        }

        // Update is called once per frame
        void Update()
        {
            m_timer += Time.deltaTime;
            Color baseColor = m_spriteRenderer.color;
            // The curve gives the amount faded rather than the alpha itself, so a curve rising
            // from 0 to 1 takes alpha from 1 down to 0.
            baseColor.a = 1f - FadeOffAnimCurve.Evaluate(m_timer / TimeToLive);
            m_spriteRenderer.color = baseColor;
        }
    }
}
