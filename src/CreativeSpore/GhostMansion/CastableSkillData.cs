/*
 * Holds the settings and cooldown timer for one castable skill. Update must be called with the
 * elapsed time each frame so the timer counts down. Activate restarts the cooldown and spawns the
 * skill prefab through the pool. It then sends that object an OnActivateSkill message carrying its
 * direction and caster. When FxPrefab is set, it also attaches an effect to the caster for the
 * cooldown's length.
 */
using UnityEngine;
using CreativeSpore.SpriteSorting;

namespace CreativeSpore.GhostMansion
{
    [System.Serializable]
    public class CastableSkillData
    {
        /// <summary>
        /// Passed with the OnActivateSkill message so the spawned skill knows its direction and
        /// caster.
        /// </summary>
        public struct CastedSkillData
        {
            Vector3 m_spawnDir;
            GameObject m_caster;

            public CastedSkillData(Vector3 spawnDir, GameObject caster)
            {
                m_spawnDir = spawnDir;
                m_caster = caster;
            }

            public Vector3 SpawnDirection { get { return m_spawnDir; } }
            public GameObject Caster { get { return m_caster; } }
        }

        public GameObject Prefab;
        public string ResourceParameter;
        public float Cost = 1f;
        public float Cooldown = 1f;

        public GameObject FxPrefab;
        public Vector3 FxOffset;

        float m_cooldownTimer;
        /// <summary>
        /// With Cooldown 2 and 0.5 seconds left, progress is 1 - 0.25 = 0.75; a zero cooldown
        /// reports 1.
        /// </summary>
        public float CooldownProgress { get { return Cooldown > 0f ? Mathf.Clamp01( 1f - m_cooldownTimer / Cooldown ) : 1f; } }
        public float CooldownLeft { get { return m_cooldownTimer; } }

        public bool IsAvailable { get { return m_cooldownTimer <= 0f; } }

        public void Update( float timeDt )
        {
            // The timer may end below zero; IsAvailable still treats that as ready.
            if( m_cooldownTimer > 0f )
            {
                m_cooldownTimer -= timeDt;
            }
        }

        public void Activate( GameObject caster, Vector3 spawnDir, Vector3 spawnPoint = default(Vector3), Quaternion rotation = default(Quaternion) )
        {
            // Neither IsAvailable nor Cost is checked here.
            m_cooldownTimer = Cooldown;
            // spawnPoint is in the caster's local space and is converted to world space.
            GameObject skill = PoolManager.Instantiate( Prefab, caster.transform.TransformPoint( spawnPoint ), rotation );
            skill.SendMessage( "OnActivateSkill", new CastedSkillData( spawnDir, caster ), SendMessageOptions.DontRequireReceiver );
            if( FxPrefab != null )
            {
                GameObject fxPrefab = PoolManager.Instantiate( FxPrefab, caster.transform.position, new Quaternion() );
                fxPrefab.transform.SetParent( caster.transform );
                // A negative x scale such as -1 becomes 1, so the effect is not mirrored.
                if( fxPrefab.transform.localScale.x < 0f )
                    fxPrefab.transform.localScale = new Vector3( -fxPrefab.transform.localScale.x, fxPrefab.transform.localScale.y, fxPrefab.transform.localScale.z );
                fxPrefab.transform.localPosition = FxOffset;
                IsoSpriteSorting.Invalidate( caster );
                // The effect returns to the pool once the cooldown time has passed.
                PoolManager.Destroy( fxPrefab, Cooldown );
            }
        }
    }
}
