/*
 * Drives the player character: it reads stick and button input, pushes a Rigidbody with force,
 * casts the selected skill from CastableSkills, drops bombs, regenerates mana and reacts to health
 * changes. Update gathers input (skipped while time is paused), regenerates mana, flips the sprite
 * to face its velocity and, with auto-aim on, retargets the nearest visible enemy every tenth
 * frame. FixedUpdate applies the movement force. Collision callbacks can store a wall-sliding axis
 * in m_movingAxis, which the next FixedUpdate uses once and then clears. Start caches every
 * component, so the other members rely on it having run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using System;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(HealthBehaviour))]
    [RequireComponent(typeof(Parameters))]
    [RequireComponent(typeof(CastableSkills))]
    public class PlayerBehaviour : ObjectCounter<PlayerBehaviour>
    {
        /// <summary>
        /// Serializable so the clips can be set in the Inspector as one nested group.
        /// </summary>
        [Serializable] public class PlayerSounds
        {
            public AudioClip dead;
            public AudioClip damaged;
        }

        public PlayerSounds Sounds = new PlayerSounds();

        public GameObject BombPrefab;
        public SpriteAnimator DamageFx = null;
        public GameObject DeadFxPrefab;
        public float MovingForce = 10;
        /// <summary>
        /// Extra force per unit of velocity that opposes the stick, used in FixedUpdate.
        /// </summary>
        [HideInInspector]
        public float OppReactivity = 0.5f;
        /// <summary>
        /// Changes both aiming and button mapping. When on, spells aim at the nearest visible enemy
        /// or else the moving direction, and fire on Fire1/Fire2 or the virtual pad. When off,
        /// arrow keys or joystick buttons 0–3 choose a fixed direction. Start forces it on for
        /// handheld devices.
        /// </summary>
        public bool AutoAimingOn = false;
        /// <summary>
        /// Local-space origin for spells, bomb rays and line-of-sight checks; it is drawn as a
        /// small cyan cube when the object is selected.
        /// </summary>
        public Vector2 ProjectileOffset;
        public float AutoAimingSightDistance = 2.5f;
        public float ProjectileDamage = 1;
        public float ProjectileSpeed = 1;
        /// <summary>
        /// Half-width in degrees of the random cone that spells are rotated within.
        /// </summary>
        public float ProjectileSpreadAngle = 20f;

        [SerializeField] private int m_selectedSpellIdx = 0;
        [SerializeField] private float m_manaMax = 10;
        [SerializeField] private float m_manaGen = 1;
        /// <summary>
        /// Starts at 0 and fills at m_manaGen per second, up to m_manaMax.
        /// </summary>
        private float m_mana;

        private CreatureController m_nearestEnemy;
        private Rigidbody m_rigidBody;
        private HealthBehaviour m_healthBhv;
        private Parameters m_parameters;
        private CastableSkills m_casteableSkillBhv;

        /// <summary>
        /// Last direction the stick pushed beyond 0.1. It is kept when the stick is released, so
        /// bomb placement and the auto-aim fallback always have a direction.
        /// </summary>
        private Vector2 m_movingDir = Vector2.left;
        private Vector2 m_spellDir;
        /// <summary>
        /// Wall-slide override written by OnCollisionStay; a zero value means FixedUpdate uses the
        /// raw stick.
        /// </summary>
        private Vector3 m_movingAxis = Vector3.zero;

        public HealthBehaviour HealthBhv
        {
            get { return m_healthBhv; }
        }

        public ParameterContainer Params
        {
            get { return m_parameters.ParamsContainer; }
        }

        public float Mana
        {
            get { return m_mana; }
            set { m_mana = value; }
        }

        public float ManaMax
        {
            get { return m_manaMax; }
            set { m_manaMax = value; }
        }

        public float ManaGen
        {
            get { return m_manaGen; }
        }

        /// <summary>
        /// Keeps mana within 0..m_manaMax. For example, mana 9.5 with max 10 plus 1 gives 10, and
        /// mana 2 minus 3 gives 0. The Mana and ManaMax setters do not clamp.
        /// </summary>
        public void ApplyManaModifier(float value)
        {
            Mana = Mathf.Clamp(Mana + value, 0, m_manaMax);
        }

        public float SpellCost
        {
            get { return m_casteableSkillBhv.CasteableSkills[m_selectedSpellIdx].Cost; }
        }

        public float SpellCooldownProgress
        {
            get { return m_casteableSkillBhv.CasteableSkills[m_selectedSpellIdx].CooldownProgress; }
        }

        public float GetSpellCooldownProgress(int spellIdx)
        {
            return m_casteableSkillBhv.CasteableSkills[spellIdx].CooldownProgress;
        }

        public int SelectedSpell
        {
            get { return m_selectedSpellIdx; }
            // Clamped to a valid index of CastableSkills, so SpellCost and SpellCooldownProgress
            // never index out of range.
            set { m_selectedSpellIdx = Mathf.Clamp(value, 0, m_casteableSkillBhv.CasteableSkills.Count - 1); }
        }

        // Use this for initialization
        void Start()
        {
            m_rigidBody = GetComponent<Rigidbody>();
            m_parameters = GetComponent<Parameters>();
            m_casteableSkillBhv = GetComponent<CastableSkills>();
            m_healthBhv = GetComponent<HealthBehaviour>();
            // Paired with the unsubscribe in OnDestroy, so the health component holds no handler
            // after this object is destroyed.
            m_healthBhv.OnHealthModified += OnHealthModified;

            if (SystemInfo.deviceType == DeviceType.Handheld)
                AutoAimingOn = true;
        }

        void OnDestroy()
        {
            m_healthBhv.OnHealthModified -= OnHealthModified;
        }

        /// <summary>
        /// Health is shown scaled by 10 and rounded. For example, a drop from 5 to 4.7 gives a diff
        /// of -0.3 and the text -3 in red, at a random size of 60–79. The text drifts with part of
        /// the player's velocity plus an upward push.
        /// </summary>
        private void OnHealthModified(object source, float prevHealth, float newHealth)
        {
            float healthDiff = newHealth - prevHealth;
            string prefix = healthDiff < 0 ? string.Empty : "+";
            if (healthDiff != 0)
            {
                Color color = healthDiff < 0 ? Color.red : Color.green;
                string text = "<size=" + UnityEngine.Random.Range(60, 80) + ">" + prefix + Mathf.RoundToInt(healthDiff * 10) + "</size>";
                Vector3 position = transform.position + Vector3.right * UnityEngine.Random.Range(-0.05f, 0.05f) + Vector3.up * 0.22f;

                FloatingTextFactory.Instance.CreateText(text, position, 
                    m_rigidBody.velocity / UnityEngine.Random.Range(2f,3f) + Vector3.up * 0.35f, 1.4f,
                    color);
            }

            // Damage plays the flash and sound. At zero health or below, the sprite is hidden, the
            // body is frozen and the death effect spawns; the GameObject itself is not destroyed
            // here.
            if (healthDiff < 0)
            {
                DamageFx.PlayOnce();

                AudioSource.PlayClipAtPoint(Sounds.damaged, transform.position, 0.2f);

                if (m_healthBhv.Health <= 0)
                {
                    GetComponent<SpriteRenderer>().enabled = false;
                    m_rigidBody.isKinematic = true;
                    GhostMansionFactory.CreateFx(DeadFxPrefab, transform.position + Vector3.up * 0.08f, Quaternion.identity);
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawCube(transform.TransformPoint(ProjectileOffset), Vector3.one * 0.01f);
            Gizmos.color = Color.white;
        }

        /// <summary>
        /// Doubling before clamping means half deflection already gives full strength. For example,
        /// (0.3, 0) becomes (0.6, 0), and (0.6, 0) becomes (1, 0).
        /// </summary>
        private Vector2 CalculateMovingVector()
        {
            Vector2 axis = VirtualPad.SGetStickAxis(VirtualPad.ePadId.LeftSide);
            axis = Vector2.ClampMagnitude(2f * axis, 1);
            return axis;
        }

        void Update()
        {
            // No input is read while the game is paused with timeScale 0, but mana still
            // regenerates because deltaTime is then 0.
            if(Time.timeScale != 0)
                UpdateInputs();

            ApplyManaModifier(m_manaGen * Time.deltaTime);

            // Moving right gives a negative x scale and moving left a positive one. Speeds under
            // 0.01 keep the last facing.
            if (Mathf.Abs(m_rigidBody.velocity.x) > 0.01f)
            {
                transform.localScale = new Vector3(
                    m_rigidBody.velocity.x >= 0 ? -Mathf.Abs(transform.localScale.x) : Mathf.Abs(transform.localScale.x),
                    transform.localScale.y,
                    transform.localScale.z);
            }

            if (AutoAimingOn)
            {
                // Sampled every tenth frame; between samples, Unity's null check on a destroyed
                // enemy makes the aim fall back to m_movingDir.
                if(Time.frameCount%10 == 0)
                    FindNearestEnemy();

                Vector2 projectileDir = m_nearestEnemy ? (Vector2)(m_nearestEnemy.transform.TransformPoint(ProjectileOffset) - transform.TransformPoint(ProjectileOffset)) : m_movingDir;
                projectileDir = projectileDir.normalized;
                // A zero vector stays zero after normalizing, so m_spellDir keeps its previous
                // value when there is no direction.
                if (projectileDir.magnitude > 0.00001f)
                {
                    m_spellDir = projectileDir;
                }
            }
        }

        /// <summary>
        /// With auto-aim, Fire1 counts only when no touch is active (&amp;&amp; binds before ||),
        /// or the virtual pad button counts, and m_spellDir was already set by Update. Without
        /// auto-aim, the first key pressed in the order down, right, left, up sets the direction,
        /// and the method returns true only if one was pressed.
        /// </summary>
        bool _CheckPrimaryAttackDown()
        {
            if (AutoAimingOn)
                return Input.GetButtonDown("Fire1")&&Input.touchCount==0 || VirtualPad.SGetButtonDown(VirtualPad.eAxisId.Id0);

            // Cleared on every call, so a direction never carries over from an earlier frame.
            m_spellDir = Vector2.zero;

            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.Joystick1Button0))
            {
                m_spellDir = Vector2.down;
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.Joystick1Button1))
            {
                m_spellDir = Vector2.right;
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.Joystick1Button2))
            {
                m_spellDir = Vector2.left;
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Joystick1Button3))
            {
                m_spellDir = Vector2.up;
            }

            return m_spellDir != Vector2.zero;
        }

        bool _CheckSecondaryAttackDown()
        {
            if (AutoAimingOn)
                return Input.GetButtonDown("Fire2") && Input.touchCount==0 || VirtualPad.SGetButtonDown(VirtualPad.eAxisId.Id1);
            return (Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.Joystick1Button8));
        }

        private void UpdateInputs()
        {
            Vector2 movingAxis = CalculateMovingVector();
            if (movingAxis.magnitude > 0.1f)
                m_movingDir = movingAxis.normalized;

            // Fires only when the cooldown progress is exactly 1 and there is enough mana; the
            // cost is taken before activation.
            if (_CheckPrimaryAttackDown() && Mana >= SpellCost && SpellCooldownProgress == 1)
            {
                ApplyManaModifier(-SpellCost);

                var selSpellData = m_casteableSkillBhv.CasteableSkills[m_selectedSpellIdx];

                // Maps Perlin noise from 0..1 onto about -spread..+spread. With spread 20, a noise
                // value of 0.5 gives 0° and 0.75 gives +10°. Sampling by frame count makes the
                // angle of consecutive shots drift smoothly.
                float manaProjectileAngle = -ProjectileSpreadAngle + 2 * ProjectileSpreadAngle * Mathf.PerlinNoise(Time.frameCount / 11f, 0);
                Vector2 projectileDir = Quaternion.Euler(0, 0, manaProjectileAngle) * m_spellDir;
                selSpellData.Activate(gameObject, projectileDir, ProjectileOffset, selSpellData.Prefab.transform.rotation);
            }

            // drop bomb
            if ((_CheckSecondaryAttackDown()) && (Params.GetIntParam(eCollectibleType.Bomb.ToString()) > 0))
            {
                // Takes one bomb from the collectible parameters and refreshes the HUD so the
                // count updates.
                Params.AddValueToIntParam(eCollectibleType.Bomb.ToString(), -1);
                PlayerHUD.Instance.RefreshHUD();

                // move the bomb away from the player
                float finalBombDist = 0.1f; // distance of the bomb spawn point from the player, to place the bomb away from walls near to the player
                Ray ray = new Ray(transform.TransformPoint(ProjectileOffset), m_movingDir);
                RaycastHit[] hitList = Physics.RaycastAll(ray, finalBombDist);

                for (int i = 0; i < hitList.Length; ++i)
                {
                    // If any hit collider is on a layer that collides with the bomb's layer, the
                    // bomb spawns at the ray origin (distance 0). Otherwise it spawns 0.1 ahead
                    // along m_movingDir.
                    if (!Physics.GetIgnoreLayerCollision(BombPrefab.layer, hitList[i].collider.gameObject.layer))
                    {
                        finalBombDist = 0;
                        break;
                    }
                }

                GameObject obj = PoolManager.Instantiate(BombPrefab, ray.GetPoint(finalBombDist), new Quaternion());
                // The bomb inherits 1.25 times the player's velocity.
                obj.GetComponent<Rigidbody>().velocity = m_rigidBody.velocity * 1.25f;
            }

            if (Input.GetKeyDown(KeyCode.Joystick1Button4))
            {
                // Adding Count−1 and then taking the modulo below steps back one slot. With 4
                // skills, index 0 becomes 3 and index 2 becomes 5 % 4 = 1.
                m_selectedSpellIdx += m_casteableSkillBhv.CasteableSkills.Count - 1;
            }
            if (Input.GetKeyDown(KeyCode.Joystick1Button5))
            {
                m_selectedSpellIdx++;
            }

            // Direct picks wrap through the modulo below, so with 3 skills, Alpha4 selects index
            // 0.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                m_selectedSpellIdx = 0;
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                m_selectedSpellIdx = 1;
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                m_selectedSpellIdx = 2;
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                m_selectedSpellIdx = 3;
            }
            // Keeps the index within the skill list after any of the changes above.
            m_selectedSpellIdx = m_selectedSpellIdx % m_casteableSkillBhv.CasteableSkills.Count;
        }

        /// <summary>
        /// oppVel is positive when the velocity points against the stick, and the force grows by 1
        /// + OppReactivity·oppVel, capped at 4. For example, with stick (1, 0), velocity (−2, 0)
        /// and reactivity 0.5, the multiplier is 2.
        /// </summary>
        void FixedUpdate()
        {
            Vector2 movingAxis = CalculateMovingVector();
            float oppVel = -Vector2.Dot(movingAxis, m_rigidBody.velocity);
            float oppMult = oppVel > 0 ? (1 + OppReactivity * oppVel) : 1;
            oppMult = Mathf.Min(oppMult, 4);

            // Uses the wall-slide axis if a collision set one; it is cleared after use, so it
            // affects only one physics step.
            if (m_movingAxis == Vector3.zero)
                m_movingAxis = movingAxis;
            m_rigidBody.AddForce(m_movingAxis * MovingForce * oppMult);
            m_movingAxis = Vector3.zero;
        }

        /// <summary>
        /// With no contacts reported, the warning is logged and the object is deactivated and
        /// reactivated; the loop below then does nothing.
        /// </summary>
        public void OnCollisionStay(Collision other)
        {
            if (other.contacts.Length == 0)
            {
                Debug.LogWarning("Fixed Contacts Empty Bug for " + gameObject.name, gameObject);
                gameObject.SetActive(false);
                gameObject.SetActive(true);
            }

            Vector2 movingAxis = CalculateMovingVector();
            foreach (ContactPoint item in other.contacts)
            {
                // In-plane perpendicular to the contact normal, used as the slide direction along
                // the wall.
                Vector2 tangent = new Vector2(-item.normal.y, item.normal.x);
                float wallDot = Vector2.Dot(VirtualPad.SGetStickAxis(0), item.normal);
                // A negative dot product means the stick pushes into the wall. A later contact
                // overwrites the axis from an earlier one.
                if (wallDot < 0)
                {
                    m_movingAxis = Vector3.Project(movingAxis, tangent);
                    // The tangent component is rescaled to length (1 + m)/2. A full-strength 45°
                    // push has m ≈ 0.707, giving about 0.854. Pushing straight into the wall
                    // projects to zero and stays zero.
                    m_movingAxis = m_movingAxis.normalized * ((1 + m_movingAxis.magnitude) / 2f);
                    Debug.DrawRay(item.point, m_movingAxis);
                    Debug.DrawRay(item.point, movingAxis, Color.red);
                }
            }
        }

        /// <summary>
        /// Picks the closest enemy within AutoAimingSightDistance that has no collider on the Walls
        /// layer between it and the player. Both points are measured at ProjectileOffset, and
        /// distance is measured in XY. The result is null if no enemy qualifies.
        /// </summary>
        private void FindNearestEnemy()
        {
            float minDist = float.MaxValue;
            m_nearestEnemy = null;
            List<CreatureController> enemies = CreatureController.Instances;
            for (int i = 0; i < enemies.Count; i++)
            {
                CreatureController enemy = enemies[i];
                Vector2 dv = enemy.transform.TransformPoint(ProjectileOffset) - transform.TransformPoint(ProjectileOffset);
                Ray ray = new Ray(transform.TransformPoint(ProjectileOffset), dv);
                RaycastHit hit;
                bool seesEnemy = dv.magnitude <= AutoAimingSightDistance
                    && !Physics.Raycast(ray, out hit, dv.magnitude, 1 << LayerMask.NameToLayer("Walls"));
                if (seesEnemy)
                {
                    float dist = dv.magnitude;
                    if (dist < minDist)
                    {
                        m_nearestEnemy = enemy;
                        minDist = dist;
                    }
                }
            }
        }
    }
}
