using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    /// <summary>
    /// Shield that follows the caster and pays incoming damage from the caster's mana.
    /// </summary>
    public class MagicShield : ProjectileBehaviour
    {
        [Header("MagicShield Settings")]

        public float Duration = 5;
        public float AbsorbManaCostFactor = 2;

        private HealthBehaviour m_healthBhv;
        private PlayerBehaviour m_player;

        void FixedUpdate()
        {
        }

        void Start()
        {
            m_healthBhv = Caster.GetComponent<HealthBehaviour>();
            m_player = Caster.GetComponent<PlayerBehaviour>();
            m_healthBhv.OnHealthModifiedFilter += OnHealthModifiedFilter;

            // Unsubscription happens in OnDestroy, so the filter stays active until the object is
            // really destroyed.
            PoolManager.Destroy(gameObject, Duration);
        }

        void OnDestroy()
        {
            m_healthBhv.OnHealthModifiedFilter -= OnHealthModifiedFilter;
        }

        // Update is called once per frame
        void Update()
        {
            transform.position = Caster.transform.TransformPoint(new Vector2(0, .1f));
        }

        void OnHealthModifiedFilter(object source, ref float value)
        {
            if (value < 0)
            {
                float absorbAmount = m_player.Mana / AbsorbManaCostFactor;
                // Absorbs the smaller of damage and what the mana can pay, e.g. 3 damage with 2 mana
                // absorbs 1 and lets 2 through.
                float damageAfterBlocking = absorbAmount > -value ? -value : absorbAmount;
                // Each absorbed point costs AbsorbManaCostFactor mana, so mana ends at 0 at the least.
                m_player.Mana -= damageAfterBlocking * AbsorbManaCostFactor; 
                value += damageAfterBlocking;
            }
        }
    }
}
