/*
 * A drop-off circle for one colour of book. When a Player enters its trigger holding at least one
 * matching book, it clears that count, refreshes the HUD and pools itself away. On the way out it
 * shows a tinted effect and plays a jingle. The book count is a player int parameter named after
 * Type. In the editor, OnDrawGizmos draws a yellow line to the matching book. It looks first for a
 * scene CollectibleBehaviour of the same Type. Failing that, it looks for a SpawnContainer whose
 * only spawn point spawns one prefab holding that collectible.
 */
using System;
using UnityEngine;
using System.Linq;

namespace CreativeSpore.GhostMansion
{      
    public class BookCircleBehaviour : MonoBehaviour
    {
        public eCollectibleType Type = eCollectibleType.RedBook;
        public GameObject DestroyFx;
        public AudioClip JingleSound;

        void OnDrawGizmos()
        {
            CollectibleBehaviour[] allCollectibles = FindObjectsOfType<CollectibleBehaviour>();
            // Takes the first collectible in the scene with this Type; stays null when there is
            // none.
            CollectibleBehaviour collectible = allCollectibles != null ? allCollectibles.FirstOrDefault(x => x.Type == Type) : null;
            GameObject gizmosObj = collectible ? collectible.gameObject : null;
            if (!gizmosObj)
            {
                SpawnContainer[] allContainer = FindObjectsOfType<SpawnContainer>();
                // Keeps only containers with exactly one spawn point holding exactly one non-null
                // prefab, so there is a single prefab to inspect.
                if(allContainer != null) allContainer = allContainer.Where(x => x.SpawnPoints.Count == 1 && x.SpawnPoints[0].spawnObjects.Count == 1 && x.SpawnPoints[0].spawnObjects[0].prefab != null).ToArray();
                if(allContainer != null)
                {
                    foreach(SpawnContainer container in allContainer)
                    {
                        // Passing true also finds collectibles on inactive objects inside the
                        // prefab.
                        CollectibleBehaviour[] allSpawnCollectibles = container.SpawnPoints[0].spawnObjects[0].prefab.GetComponentsInChildren<CollectibleBehaviour>(true);                        
                        // Only the first collectible found in the prefab's hierarchy is compared
                        // with Type.
                        if(allSpawnCollectibles != null && allSpawnCollectibles.Length > 0 && allSpawnCollectibles[0].Type == Type)
                        {
                            gizmosObj = container.gameObject;
                            break;
                        }
                    }
                }
            }
            if (gizmosObj)
            {                
                Gizmos.color = new Color(1, 1, 0, 0.8f);
                Gizmos.DrawLine(transform.position, gizmosObj.transform.position);
                Gizmos.color = Color.white;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                PlayerBehaviour player = ObjectCounter<PlayerBehaviour>.GetComponent(other.gameObject);
                // The key is the enum name, for example "RedBook", the same key
                // CollectibleBehaviour adds 1 to on pickup; the default 0 means a player without
                // that parameter is ignored.
                if(player.Params.GetIntParam(Type.ToString(), 0) > 0)
                {
                    // Sets the count to 0 instead of decrementing, so all held books of this
                    // colour are used up at once.
                    player.Params.SetParam(Type.ToString(), 0);
                    PlayerHUD.Instance.RefreshHUD();

                    // Any Type not listed here still has its count cleared, but the circle stays
                    // in place.
                    switch (Type)
                    {
                        case eCollectibleType.RedBook:
                            Destroy(Color.red);
                            break;
                        case eCollectibleType.BlueBook:
                            Destroy(Color.blue);
                            break;
                        case eCollectibleType.GreenBook:
                            Destroy(Color.green);
                            break;
                        case eCollectibleType.GreyBook:
                            // The grey book's effect is tinted white.
                            Destroy(Color.white);
                            break;
                    }
                }
            }
        }

        private void Destroy(Color bookColor)
        {            
            PoolManager.Destroy(gameObject);

            //destruction fx
            if (DestroyFx)
            {
                FxBehaviour fx = GhostMansionFactory.CreateFx(DestroyFx, transform.position , new Quaternion());
                // The effect reuses this circle's own sprite.
                fx.GetComponent<SpriteRenderer>().sprite = GetComponent<SpriteRenderer>().sprite;                
                fx.GetComponent<SpriteRendererAnimator>().SpriteRenderer.color = bookColor;
                // The jingle is inside the DestroyFx check, so it only plays when an effect is
                // set.
                AudioSource.PlayClipAtPoint(JingleSound, transform.position);
            }
        }
    }
}
