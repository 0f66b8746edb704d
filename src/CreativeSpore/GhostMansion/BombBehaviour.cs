/*
 * A timed bomb that flashes red as it counts down and then damages what is around it. Start loads
 * the countdown from TimeToExplode. Update tints the sprite with a cosine flash and counts down,
 * then calls Explode once the timer is no longer positive. Explode returns the object to the pool
 * and spawns an optional effect tinted with the given colour. It then deals ExplosionDamage once
 * to each distinct HealthBehaviour inside ExplosionRadious around the offset centre, passing the
 * bomb as the source.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class BombBehaviour : MonoBehaviour
    {
        public float TimeToExplode = 1;
        public float ExplosionRadious = 1;
        public float ExplosionDamage = 1;
        public GameObject DestroyFx;        
        public float a = 1, b = 1;
        public Vector3 ExplosionOffset;
        private float m_timer;

        /// <summary>
        /// Nothing in this class assigns it, so it has to be set in the Inspector; Update writes
        /// its colour every frame.
        /// </summary>
        [SerializeField]
        private SpriteRenderer m_spriteRenderer;

        // Use this for initialization
        void Start()
        {
            m_timer = TimeToExplode;
        }

        // Update is called once per frame
        void Update()
        {           
            // Runs from 0 at the start to 1 when the timer hits zero; with a=1 and b=1 the cosine
            // makes one full cycle, so factor is 1 (white) at t=0 and 0 (pure red) at t=0.5.
            float normalizedTimer = (1 - m_timer/TimeToExplode);
            float factor = Mathf.Cos(2 * Mathf.PI * Mathf.Pow(a * normalizedTimer, b));
            // Maps the cosine from [-1,1] to [0,1] so it can drive the green and blue channels
            // while red stays at 1.
            factor = (factor + 1) / 2f;            
            m_spriteRenderer.color = new Color(1, factor, factor);

            // Countdown
            if (m_timer > 0){                
                m_timer -= Time.deltaTime;
            }//if it reaches 0, we explode
            else
            {
                Explode(Color.yellow);
            }
        }

        public void Explode(Color color)
        {
            //destroy the bomb
            PoolManager.Destroy(gameObject);

            //destruction fx
            if (DestroyFx)
            {
                FxBehaviour fx = GhostMansionFactory.CreateFx(DestroyFx, transform.position + ExplosionOffset, new Quaternion());
                fx.GetComponent<SpriteRendererAnimator>().SpriteRenderer.color = color;
            }

            // search for nearby objects
            List<HealthBehaviour> affectedHealths = new List<HealthBehaviour>(10);
            Collider[] allColliders = Physics.OverlapSphere(transform.position + ExplosionOffset, ExplosionRadious);
            foreach (Collider col in allColliders)
            {
                // One object can own several colliders; the list makes each HealthBehaviour take
                // damage only once per explosion.
                HealthBehaviour health = ObjectCounter<HealthBehaviour>.GetComponent(col.gameObject);
                if (health && !affectedHealths.Contains(health))
                {
                    affectedHealths.Add(health);
                    // Passing this bomb as the source lets health filters such as BrokenWall's
                    // tell bomb damage apart from other damage.
                    health.ApplyHealthModifier(-ExplosionDamage, this);
                }
            }
        }
    }
}
