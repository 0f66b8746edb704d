using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(SpawnContainer))]
    public class SpawnGenerator : MonoBehaviour
    {
        public int MaxInstances = 5;
        public float CreationDelay = 5;
        public bool HideOnPlay;

        List<GameObject> m_instances = new List<GameObject>();
        float m_timer;

        SpawnContainer m_spawnContainer;
        // Use this for initialization
        void Start()
        {
            // desync to avoid every instance to be created at same time
            m_timer = UnityEngine.Random.value * CreationDelay;
            m_spawnContainer = GetComponent<SpawnContainer>();
            // hide if necessary
            if (HideOnPlay)
                GetComponent<Renderer>().enabled = false;
        }

        // Update is called once per frame
        void Update()
        {
            // remove destroyed instances
            m_instances.RemoveAll(a => a == null || !a.activeSelf);

            m_timer -= Time.deltaTime;
            if (m_timer <= 0)
            {
                // Adding rather than resetting keeps the average period at CreationDelay even when
                // frames overshoot.
                m_timer += CreationDelay;
                // The cap is checked before activation, so one activation with several spawn
                // points can exceed MaxInstances.
                if (m_instances.Count < MaxInstances)
                {
                    List<GameObject> spawnedInstances = m_spawnContainer.Activate();
                    m_instances.AddRange(spawnedInstances);
                }
            }
        }
    }
}
