/*
 * Spawns one randomly chosen prefab at each configured offset when activated on start, on disable
 * or by direct call. Each spawn point picks a prefab with probability proportional to its entry's
 * weight. Activate returns the spawned objects so callers can track them, and can also release the
 * container itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    public class SpawnContainer : MonoBehaviour
    {
        /// <summary>
        /// Global switch suppressing the on-disable activation for every container at once.
        /// </summary>
        public static bool DisableActivationOnDestroy = false;

        [Serializable]
        public class SpawnPoint
        {
            [Serializable]
            public class SpawnData
            {
                public GameObject prefab;
                [Range(0, 1)]
                public float probabilityFactor;
            }

            public Vector3 offset;

            public List<SpawnData> spawnObjects = new List<SpawnData>();

            public GameObject GetRandomPrefab()
            {
                // Entries are tried from lightest to heaviest, each taking a slice of the unit
                // range proportional to its weight. E.g. weights 0.2 and 0.6 give slices 0.25 and
                // 0.75, so a roll of 0.5 passes the first, drops to 0.25, and picks the second.
                List<SpawnData> orderedSpawnObjects = new List<SpawnData>(spawnObjects.OrderBy(x => x.probabilityFactor));
                float randomValue = UnityEngine.Random.value;
                // The epsilon floor avoids dividing by zero when all weights are zero; then slices
                // are zero and the loop almost always falls through.
                float sumProbFactor = Mathf.Max(GetSumProbabilityFactor(), float.Epsilon);
                foreach (SpawnData spawnData in orderedSpawnObjects)
                {
                    float normProbFactor = spawnData.probabilityFactor / sumProbFactor;
                    if (randomValue <= normProbFactor)
                    {
                        return spawnData.prefab;
                    }

                    randomValue -= normProbFactor;
                }

                // The heaviest entry is the fallback for rounding leftovers or all-zero weights,
                // and an empty list yields null, which Activate skips.
                return orderedSpawnObjects.Count > 0 ? orderedSpawnObjects[orderedSpawnObjects.Count - 1].prefab : null;
            }

            public float GetSumProbabilityFactor()
            {
                return spawnObjects.Sum(x => x.probabilityFactor);
            }
        }
        [SerializeField]
        private List<SpawnPoint> m_spawnPoints = new List<SpawnPoint>();
        [SerializeField]
        private bool m_activatedOnEnable;
        [SerializeField]
        private bool m_activatedOnDestroy;
        [SerializeField]
        private bool m_destroyOnActivation;
        /// <summary>
        /// Set on quit so the disable pass during shutdown spawns nothing.
        /// </summary>
        private bool m_isQuitting = false;

        private void OnApplicationQuit()
        {
            m_isQuitting = true;
        }


        public List<SpawnPoint> SpawnPoints { get { return m_spawnPoints; } }

        public bool IsActivatedOnEnable
        {
            get
            {
                return m_activatedOnEnable;
            }
            set
            {
                m_activatedOnEnable = value;
            }
        }

        public bool IsActivatedOnDestroy
        {
            get
            {
                return m_activatedOnDestroy;
            }
            set
            {
                m_activatedOnDestroy = value;
            }
        }

        public bool DestroyOnActivation
        {
            get
            {
                return m_destroyOnActivation;
            }
            set
            {
                m_destroyOnActivation = value;
            }
        }

        // Use this for initialization
        void Start()
        {
            if (m_activatedOnEnable)
                Activate();
        }

        void OnDisable()
        {
            // Disable-time spawning is limited to play mode outside level loads and quitting,
            // since scene teardown also disables objects.
            if (m_activatedOnDestroy && !m_isQuitting && Application.isPlaying && !Application.isLoadingLevel && !DisableActivationOnDestroy)
                Activate();
        }

        /// <summary>
        /// Activate the spawner
        /// </summary>
        public List<GameObject> Activate()
        {
            List<GameObject> spawnedObjects = new List<GameObject>();
            foreach (SpawnPoint spawnPoint in m_spawnPoints)
            {
                GameObject prefab = spawnPoint.GetRandomPrefab();
                if (prefab)
                {
                    GameObject spawnedObj = PoolManager.Instantiate(prefab, transform.TransformPoint(spawnPoint.offset), prefab.transform.rotation);
                    spawnedObjects.Add(spawnedObj);
                }
            }

            if (m_destroyOnActivation)
            {
                PoolManager.Destroy(gameObject, .0f);
            }

            return spawnedObjects;
        }
    }
}
