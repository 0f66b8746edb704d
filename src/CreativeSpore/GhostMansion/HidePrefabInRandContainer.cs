/*
 * At start-up, hides each listed prefab inside a different randomly chosen container in the scene.
 * Each chosen container's SpawnContainer is rewritten so that it can only ever spawn that one
 * prefab.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CreativeSpore.GhostMansion
{
    public class HidePrefabInRandContainer : MonoBehaviour
    {

        public GameObject[] PrefabToBeHidden;

        void Start()
        {
            // Containers are removed from this list as they are used, so no container receives two
            // prefabs.
            List<ContainerController> listOfFreeContainers = new List<ContainerController>(GameObject.FindObjectsOfType<ContainerController>());
            foreach (GameObject prefab in PrefabToBeHidden)
            {
                if (listOfFreeContainers.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so with 3 free containers
                    // it yields 0, 1 or 2.
                    int iRandContainer = Random.Range(0, listOfFreeContainers.Count);
                    ContainerController rndContainerController = listOfFreeContainers[iRandContainer];
                    listOfFreeContainers.RemoveAt(iRandContainer);

                    // This assumes every ContainerController object also has a SpawnContainer.
                    var spawnContainerComponent = rndContainerController.GetComponent<SpawnContainer>();
                    if (spawnContainerComponent.SpawnPoints.Count > 0)
                    {
                        // The first spawn point's choices are replaced by this prefab alone, with
                        // probability factor 1.
                        spawnContainerComponent.SpawnPoints[0].spawnObjects = new List<SpawnContainer.SpawnPoint.SpawnData>() { new SpawnContainer.SpawnPoint.SpawnData() { prefab = prefab, probabilityFactor = 1 } };
                        // All spawn points after index 0 are removed; for example, with 4 points,
                        // 3 are removed.
                        spawnContainerComponent.SpawnPoints.RemoveRange(1, spawnContainerComponent.SpawnPoints.Count - 1);
                    }
                    else
                    {
                        // The container has already been taken from the list, so this prefab stays
                        // unhidden and the container is not reused.
                        Debug.LogError("Found container with no SpawnPoints " + rndContainerController.name);
                    }
                }
                else
                {
                    Debug.LogError("Not enough containers found!");
                }
            }
        }
    }
}
