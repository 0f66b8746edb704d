using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    /// <summary>
    /// A creature of the mansion (a ghost). It is counted in Instances, where auto-aim and the
    /// minimap find it, and goes when its health reaches 0.
    /// </summary>
    public class CreatureController : ObjectCounter<CreatureController>
    {
        private HealthBehaviour m_healthBhv;

        void Start()
        {
            m_healthBhv = GetComponent<HealthBehaviour>();
        }

        void Update()
        {
            if (m_healthBhv.Health <= 0)
            {
                PoolManager.Destroy(gameObject);
            }
        }
    }
}
