/*
 * Slows a player in the web by halving its rigidbody velocity on every physics step it stays
 * inside.
 */
using UnityEngine;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpiderWeb : MonoBehaviour
    {
        private void OnTriggerStay(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                other.attachedRigidbody.velocity /= 2f;
            }
        }
    }
}
