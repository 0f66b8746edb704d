/*
 * A door that blocks the player with its collider until opened, swapping sprites and playing a
 * sound on each open or close. When a player touches it, the door either opens freely or checks
 * the player's count of a key item. With a counter label and a positive threshold, the count must
 * reach that threshold and no keys are spent. Otherwise one key is spent and the HUD refreshed.
 * Update keeps the label showing the threshold.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CreativeSpore.GhostMansion
{
    /// <summary>
    /// Running in edit mode lets Update keep the label in step while the door is edited.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(BoxCollider))]
    [RequireComponent(typeof(SpriteRenderer))]
    public class DoorBehaviour : MonoBehaviour
    {
        public Sprite OpenedSprite;
        public Sprite ClosedSprite;
        public AudioClip OpenSound;
        public AudioClip CloseSound;

        public eCollectibleType KeyItem = eCollectibleType.BlueKey;
        public int KeysToOpen = 5;
        public bool NeedsItemToOpen = false;
        public Text KeysToOpenText;

        private SpriteRenderer m_spriteRenderer;
        private BoxCollider m_collider;

        // Use this for initialization
        void Start()
        {
            m_collider = GetComponent<BoxCollider>();
            m_spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // Update is called once per frame
        void Update()
        {
            if (KeysToOpenText)
            {
                // Once the threshold is zero or below, the label hides, which also moves the door
                // onto the spend-one-key path.
                KeysToOpenText.enabled = KeysToOpenText && KeysToOpen > 0;
                if (KeysToOpenText.enabled)
                {
                    KeysToOpenText.text = KeysToOpen.ToString();
                }
            }
        }

        void OnCollisionEnter(Collision other)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                PlayerBehaviour player = ObjectCounter<PlayerBehaviour>.GetComponent(other.gameObject);
                if (NeedsItemToOpen)
                {
                    if (KeysToOpenText && KeysToOpen > 0)
                    {
                        // Keys are only counted here, not consumed, e.g. threshold 5 with 6 keys
                        // opens, while 4 keys does nothing.
                        if (player.Params.GetIntParam(KeyItem.ToString(), 0) >= KeysToOpen)
                            Open();
                    }
                    else if (player.Params.GetIntParam(KeyItem.ToString(), 0) > 0)
                    {
                        player.Params.AddValueToIntParam(KeyItem.ToString(), -1, true);
                        PlayerHUD.Instance.RefreshHUD();
                        Open();
                    }
                }
                else
                {
                    Open();
                }
            }
        }

        public void Open()
        {
            m_collider.enabled = false;
            m_spriteRenderer.sprite = OpenedSprite;
            AudioSource.PlayClipAtPoint(OpenSound, transform.position);
        }

        public void Close()
        {
            m_collider.enabled = true;
            m_spriteRenderer.sprite = ClosedSprite;
            AudioSource.PlayClipAtPoint(CloseSound, transform.position);
        }
    }
}
