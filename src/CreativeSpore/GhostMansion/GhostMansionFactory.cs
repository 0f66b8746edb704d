/*
 * Creates gameplay objects from prefabs through PoolManager and returns their gameplay component.
 * For projectiles, it also fills in who fired them, their damage and their direction of travel.
 */
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    /// <summary>
    /// This class provides Factory Methods to create some game specific objects.
    /// It will use the PoolManager to reuse objects.
    /// </summary>
    public static class GhostMansionFactory
    {
        public static ProjectileBehaviour CreateProjectile(GameObject caster, float damage, Vector3 velocity, GameObject prefab, Vector3 position, Quaternion rotation = new Quaternion())
        {
            GameObject obj = PoolManager.Instantiate(prefab, position, rotation);
            var projBehaviour = obj.GetComponent<ProjectileBehaviour>();
            // If the prefab has no ProjectileBehaviour, nothing is set and null is returned. The
            // caster must be non-null whenever the component exists, because its tag is read.
            if(projBehaviour)
            {
                projBehaviour.Caster = caster;
                // The caster's tag is copied once, at spawn time, so a later tag change on the
                // caster does not reach this projectile.
                projBehaviour.FriendlyTag = caster.tag;
                projBehaviour.Damage = damage;
                projBehaviour.Direction = velocity;
            }
            return projBehaviour;
        }

        public static FxBehaviour CreateFx(GameObject prefab, Vector3 position, Quaternion rotation = new Quaternion())
        {
            GameObject obj = PoolManager.Instantiate(prefab, position, rotation);
            // This returns null when the prefab carries no FxBehaviour, even though the object has
            // already been placed.
            return obj.GetComponent<FxBehaviour>();
        }
    }
}
