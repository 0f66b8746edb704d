/*
 * A projectile that adds a red light on enabling and, on impact, damages every health holder near
 * the hit object except its caster. The struck object takes full damage and a push along the
 * flight direction. Bystanders take scaled damage and a push away from the impact point.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace CreativeSpore.GhostMansion
{
    public class FireBall : ProjectileBehaviour
    {
        [Header("FireBall Settings")]
        [Tooltip("Radius of damage around the projectile when it reach a target")]
        public float ExplosionRadius = .5f;
        [Tooltip("Force applied to creatures inside the area of effect")]
        public float ExplosionForce = 1;
        [Tooltip("Damage factor applied to creatures inside the radius of damage but not for the hit creature")]
        public float DamageAreaFactor = .5f;

        protected override void OnEnable()
        {
            base.OnEnable();
            LightingMap2D lightingMap = LightingMap2D.Instance;

            if (lightingMap)
                lightingMap.AddLight(transform, Color.red, 3, 170, 224, 64, 32);
        }

        

        public override void DoHit(GameObject hitObject)
        {
            // Candidates come from all registered health components within ExplosionRadius of the
            // hit object, so the hit object itself counts only if it is registered.
            List<HealthBehaviour> healthBehaviours = ObjectCounter<HealthBehaviour>.Instances.Where(x => x.gameObject != Caster && Vector2.Distance(hitObject.transform.position, x.transform.position) <= ExplosionRadius).ToList();
            foreach (HealthBehaviour healthBhv in healthBehaviours)
            {
                // E.g. Damage 2 and factor 0.5: the struck target loses 2, each bystander 1.
                healthBhv.ApplyHealthModifier(healthBhv.gameObject == hitObject ? -Damage : -Damage * DamageAreaFactor);

                Rigidbody rb = healthBhv.GetComponent<Rigidbody>();
                if (rb)
                {
                    Vector2 dir = healthBhv.gameObject == hitObject ? Direction : rb.transform.position - hitObject.transform.position;
                    rb.AddForce(dir.normalized * ExplosionForce, ForceMode.Impulse);
                }
            }
        }
    }
}
