/*
 * Base for pooled projectiles. Each frame it faces Direction and moves along it at Speed. On
 * touching a trigger that is neither friendly nor collectible, it applies DoHit, plays a
 * distance-scaled hit sound and starts dying. Dying stops movement, grows the object and releases
 * it to the pool after DyingTime, with an optional effect. Exceeding TimeToLive also starts dying.
 * OnEnable resets state, so reused instances start fresh.
 */
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    public class ProjectileBehaviour : MonoBehaviour
    {
        [Header("Projectile Settings")]
        public float Speed = 1;
        public float Damage = 1;
        public float DyingTime = .2f;
        public float TimeToLive = 5;
        public float AudioMinDist = 1;
        public float AudioMaxDist = 4;

        public GameObject Caster;
        public string FriendlyTag;

        public Vector3 Direction;

        public AudioClip HitClip;
        public GameObject DeadFx;

        private bool m_isDying;
        private float m_timer;
        private Rigidbody m_rigidBody;

        // Use this for initialization
        void Start()
        {
            m_rigidBody = GetComponent<Rigidbody>();
        }

        protected virtual void OnEnable()
        {
            m_isDying = false;
            m_timer = 0;
            transform.localScale = Vector3.one;

            LightingMap2D lightingMap = LightingMap2D.Instance;
            if (lightingMap)
                lightingMap.AddLight(transform, Color.cyan, 2, 170, 224, 64, 32);
        }

        void OnActivateSkill(CastableSkillData.CastedSkillData skillData)
        {

            // FriendlyTag takes the caster's tag, so the projectile passes through objects sharing
            // it.
            Caster = skillData.Caster;
            FriendlyTag = skillData.Caster.tag;
            Direction = skillData.SpawnDirection.normalized;
        }

        // Update is called once per frame
        void Update()
        {
            m_timer += Time.deltaTime;
            // Past TimeToLive, the projectile dies once, as a hit makes it.
            if (m_timer >= TimeToLive && !m_isDying)
            {
                m_isDying = true;
                Destroy();
            }

            if (Direction != Vector3.zero)
            {
                // E.g. direction (0, 1) gives 90 degrees, turning the projectile to point up about
                // the screen axis.
                float rotationZ = Mathf.Atan2(Direction.y, Direction.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);
            }

            if (m_isDying)
            {
                m_rigidBody.velocity = Vector3.zero;
                // Slerp uses DyingTime as a per-frame fraction, so the scale eases toward 2 at a
                // frame-rate-dependent pace.
                transform.localScale = Vector3.Slerp(transform.localScale, Vector3.one * 2, DyingTime);
            }
            else
            {
                m_rigidBody.velocity = Direction * Speed;
            }
        }

        void Destroy()
        {
            PoolManager.Destroy(gameObject, DyingTime);
            if (DeadFx)
            {
                GameObject deadFxInst = PoolManager.Instantiate(DeadFx, transform.position, new Quaternion());
                PoolManager.Destroy(deadFxInst, 5);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            // An empty FriendlyTag treats nothing as friendly, and the dying check stops a second
            // contact from hitting again.
            bool bNotFriendly = !m_isDying && (string.IsNullOrEmpty(FriendlyTag) || !other.gameObject.CompareTag(FriendlyTag)) && !other.gameObject.CompareTag("Collectible");
            if (bNotFriendly)
            {
                DoHit(other.gameObject);
                m_isDying = true;
                Destroy();

                if (HitClip)
                {
                    float vol = AudioUtility.Get3DVolume(0.3f, transform.position, AudioMinDist, AudioMaxDist);
                    AudioSource.PlayClipAtPoint(HitClip, transform.position, vol);
                }
            }
        }

        /// <summary>
        /// Default hit removes Damage from the struck object's health, if it has one; FireBall
        /// replaces this with an area hit.
        /// </summary>
        public virtual void DoHit(GameObject hitObject)
        {
            HealthBehaviour hitObjectHealth = ObjectCounter<HealthBehaviour>.GetComponent(hitObject);
            if (hitObjectHealth)
            {
                hitObjectHealth.ApplyHealthModifier(-Damage);
            }
        }
    }
}
