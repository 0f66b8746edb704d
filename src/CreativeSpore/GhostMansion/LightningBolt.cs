/*
 * A projectile that keeps rebuilding a tree of lightning links from its caster to tagged targets
 * while it lives. It damages each linked target every DamageTimer seconds. On each rebuild, Update
 * collects targets by tag and links each node to every unclaimed target in range with no blocking
 * collider between. It then walks the tree applying damage. Activate schedules release after
 * Duration only when a caster is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CreativeSpore.GhostMansion
{
    public class LightningBolt : ProjectileBehaviour
    {
        [Header("LightningBolt Settings")]
        public float Duration = 2;
        public float DamageDispersion = .5f;
        public int MaxJumps = 3;
        public float JumpMaxDist = 1f;
        public float DamageTimer = 1;
        public List<string> TargetingTags = new List<string>();

        public GameObject LightningBoltFx;
        
        /// <summary>
        /// Targets still unclaimed during a rebuild; linking removes a target, so none appears
        /// twice in one tree.
        /// </summary>
        private List<GameObject> m_listOfTargets = new List<GameObject>();
        private ChainNode m_chainNode;
        private float m_damageTimer;
        
        public LayerMask BlockingLayers;

        // Use this for initialization
        void Start()
        {
            Activate();
        }

        void FixedUpdate()
        {
        }

        void Update()
        {
            // The timer is reset only after UpdateChain, so the damage check inside
            // UpdateChainNode still sees it at zero or below on this frame.
            if (m_damageTimer <= 0)
            {
                UpdateTargetList();
                CreateChainOfNodes();
                UpdateChain();
                m_damageTimer = DamageTimer;
            }
            m_damageTimer -= Time.deltaTime;
        }

        public void Activate()
        {
            if (Caster != null)
            {
                m_damageTimer = 0;

                PoolManager.Destroy(gameObject, Duration);
            }
        }

        void UpdateTargetList()
        {
            m_listOfTargets.Clear();

            foreach (string tag in TargetingTags)
            {
                m_listOfTargets.AddRange(GameObject.FindGameObjectsWithTag(tag));
            }
        }

        void UpdateChain()
        {
            if (m_chainNode != null)
            {
                UpdateChainNode(m_chainNode);
            }
        }

        void UpdateChainNode(ChainNode node)
        {
            if (node.transform != null)
            {
                foreach (ChainNode childNode in node.childNodes)
                {
                    if (childNode.transform != null)
                    {
                        Color color = Color.red;
                        if (node.jumpsLeft == 3)
                            color = Color.red;
                        else if (node.jumpsLeft == 2)
                            color = Color.green;
                        else if (node.jumpsLeft == 1)
                            color = Color.blue;
                        else
                            color = Color.white;

                        Debug.DrawLine(node.transform.position, childNode.transform.position, color);

                        if (m_damageTimer <= 0)
                        {
                            // A child killed here has its transform cleared, so the recursive call
                            // just below skips its whole subtree.
                            HealthBehaviour healthBhv = HealthBehaviour.ApplyHealthModifier(childNode.transform.gameObject, -node.damage, this);
                            if (healthBhv && healthBhv.Health <= 0)
                                childNode.transform = null;
                        }

                        UpdateChainNode(childNode);
                    }
                }
            }
        }

        /// <summary>
        /// One link of the tree: the object it sits on, the jumps allowed below it, and the damage
        /// its children take.
        /// </summary>
        class ChainNode
        {
            public Transform transform;

            public int jumpsLeft;
            public float damage;

            public LightningBoltFx lightningBoltFx;

            public List<ChainNode> childNodes = new List<ChainNode>();
        }

        /// <summary>
        /// Without a node this starts a fresh tree at the caster. Each level has one jump fewer and
        /// damage times DamageDispersion. E.g. MaxJumps 3, Damage 4 and dispersion 0.5 give hops of
        /// 4, 2 and 1 damage, and nodes left with 0 jumps get no children.
        /// </summary>
        void CreateChainOfNodes(ChainNode node = null)
        {
            if (node == null)
            {
                m_chainNode = node = new ChainNode()
                {
                    transform = Caster.transform,
                    jumpsLeft = MaxJumps,
                    damage = Damage
                };
            }

            int jumpsLeft = node.jumpsLeft - 1;

            if (jumpsLeft >= 0)
            {
                List<GameObject> excludedList = new List<GameObject>();
                foreach (GameObject targetGo in m_listOfTargets)
                {
                    Vector2 dirToTarget = targetGo.transform.position - node.transform.position;
                    // The range test and raycast use the 2D offset, so depth differences between
                    // source and target are ignored.
                    if (dirToTarget.magnitude <= JumpMaxDist && !Physics.Raycast(node.transform.position, dirToTarget, dirToTarget.magnitude, BlockingLayers))
                    {
                        // Each link spawns a pooled visual released after one damage period,
                        // matching the rebuild interval.
                        LightningBoltFx boltFx = PoolManager.Instantiate(LightningBoltFx).GetComponent<LightningBoltFx>();
                        boltFx.Source = node.transform;
                        boltFx.Target = targetGo.transform;
                        boltFx.SourceOffset = boltFx.TargetOffset = Vector3.up * .08f;

                        PoolManager.Destroy(boltFx.gameObject, DamageTimer);

                        node.childNodes.Add(new ChainNode
                        {
                            transform = targetGo.transform,
                            jumpsLeft = jumpsLeft,
                            damage = node.damage * DamageDispersion,
                            lightningBoltFx = boltFx
                        });
                    }
                    else
                    {
                        excludedList.Add(targetGo);
                    }
                }
                // All of this node's targets are claimed before any child recurses, so deeper
                // nodes can only reach targets not yet taken.
                m_listOfTargets = excludedList;

                foreach (ChainNode childNode in node.childNodes)
                {
                    CreateChainOfNodes(childNode);
                }
            }
        }
    }
}
