/*
 * A pickup item that can also be sold in a shop. Start restores the visuals, starts a pickup delay
 * and launches the child CollectibleSprite halfway into a jump; it is also re-run later as a
 * reset. Update moves the jump under Gravity, fades this object's own sprite with height, counts
 * down the delay and plays the dying animation. Any Player trigger or collision after the delay
 * goes through DoCollisionCheck. That charges Price in coins if set, starts the dying animation
 * and applies the effect for Type to the player's health, mana or params. Free items are pooled
 * after DyingTime; priced items go back to their saved position and reset, so they can be bought
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using CreativeSpore.SuperTilemapEditor;

namespace CreativeSpore.GhostMansion
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class CollectibleBehaviour : MonoBehaviour
    {
        public eCollectibleType Type;
        public AudioClip PickupSound;
        public AudioClip CantBuySound;
        public SpriteRenderer CollectibleSprite;
        [SortingLayerAttribute]
        public int DyingSortingLayer;
        public float PickupDelay = 1;

        private bool m_isDying = false;
        private float m_pickupDelayTimer;
        private float m_jumpSpeed;
        public float JumpingSpeed = 5f;
        public float Gravity = 1.0f;
        private float m_maxHeight;

        private float m_dyingTimer;
        public float DyingTime = 1;
        private Vector3 m_savedPos;

        private SpriteRenderer m_spriteRenderer;

        //Shop items
        [Header("Shop Item Settings")]
        public int Price;
        public Text PriceText;
        private int m_savedSortingLayer;

        void OnEnable()
        {
            // Recorded on every enable, before Start changes the sprite's sorting layer.
            m_savedSortingLayer = CollectibleSprite.sortingLayerID;
        }

        /// <summary>
        /// Keeps the price label in step with Price in the editor while the object is selected.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            if (PriceText)
            {
                PriceText.gameObject.SetActive(Price > 0);
                // For example, Price 5 shows "5$"; zero or negative hides the label.
                PriceText.text = Price > 0 ? Price.ToString() + "$" : string.Empty;
            }
        }

        // Use this for initialization
        void Start()
        {            
            //reset pick up delay
            m_pickupDelayTimer = PickupDelay;

            //reset dying timer
            m_isDying = false;
            GetComponent<Collider>().enabled = true;
            CollectibleSprite.sortingLayerID = m_savedSortingLayer;
            CollectibleSprite.color = Color.white;
            CollectibleSprite.transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            m_spriteRenderer = GetComponent<SpriteRenderer>();
            m_spriteRenderer.enabled = true;

            //set jumping
            if (JumpingSpeed > 0)
            {
                m_jumpSpeed = JumpingSpeed;
                // maxT is the time to the top of the jump, where speed reaches zero; m_maxHeight
                // works out to v²/(2g), so JumpingSpeed 5 with Gravity 1 gives maxT 5 and a height
                // of 25 - 12.5 = 12.5.
                float maxT = JumpingSpeed / Gravity;

                m_maxHeight = JumpingSpeed * maxT - 0.5f * Gravity * maxT * maxT;

                // The item starts already airborne at half the rise time: with the numbers above,
                // desired_t is 2.5, the remaining speed is 2.5 and the sprite is raised by 12.5 -
                // 3.125 = 9.375.
                float desired_t = maxT / 2;
                m_jumpSpeed = JumpingSpeed - Gravity * desired_t;
                Vector3 pos = CollectibleSprite.transform.localPosition;
                pos.y += JumpingSpeed * desired_t - 0.5f * Gravity * desired_t * desired_t;
                CollectibleSprite.transform.localPosition = pos;
            }

            // Draws the child sprite on the same layer, one order above this object's sprite.
            CollectibleSprite.sortingLayerID = m_spriteRenderer.sortingLayerID;
            CollectibleSprite.sortingOrder = m_spriteRenderer.sortingOrder + 1;

            //shop text
            if (PriceText)
            {
                PriceText.gameObject.SetActive(Price > 0);
                PriceText.text = Price > 0 ? Price.ToString() + "$" : string.Empty;
            }
        }

        // Update is called once per frame
        void Update()
        {            
            Vector3 collectibleSpriteLocalPos = CollectibleSprite.transform.localPosition;
            // Keeps simulating while the sprite is above ground or still moving upward.
            if (collectibleSpriteLocalPos.y > 0 || m_jumpSpeed > 0)
            {
                m_jumpSpeed -= Gravity * Time.deltaTime;
                collectibleSpriteLocalPos.y += m_jumpSpeed * Time.deltaTime - 0.5f * Gravity * Time.deltaTime * Time.deltaTime;
                CollectibleSprite.transform.localPosition = collectibleSpriteLocalPos;

                // Alpha goes from 0.5 at ground level to 0 at m_maxHeight; at 9.375 of 12.5 it is
                // 0.5 × 0.25 = 0.125.
                m_spriteRenderer.color = new Color(1, 1, 1, 0.5f * (1 - collectibleSpriteLocalPos.y / m_maxHeight) );
            }
            else
            {
                // When the sprite is back at or below ground and falling, it snaps to zero, which
                // also removes any overshoot below ground.
                CollectibleSprite.transform.localPosition = Vector3.zero;
                m_spriteRenderer.color = new Color(1, 1, 1, 0.5f);
            }

            //pick up delay
            if(m_pickupDelayTimer > 0)
            {
                m_pickupDelayTimer -= Time.deltaTime;
            }            

            //Dying
            if (m_isDying)
            {                
                m_spriteRenderer.enabled = false;
                transform.position = new Vector3(transform.position.x, transform.position.y + 15 * Time.deltaTime*Time.deltaTime , transform.position.z);
                // Slerp by deltaTime/DyingTime each frame eases the scale toward 3 without a fixed
                // end.
                transform.localScale = Vector3.Slerp(transform.localScale, Vector3.one * 3, Time.deltaTime / DyingTime);
                Color spriteColor = m_spriteRenderer.color;
                // Reads the alpha Update set on the base sprite earlier this frame; at rest (0.5)
                // with DyingTime 1 the lerp factor is 0.5 + deltaTime, giving an alpha just under
                // 0.5.
                spriteColor.a = Mathf.Lerp(1, 0f, 1 - (spriteColor.a * DyingTime) + Time.deltaTime / DyingTime);
                CollectibleSprite.color = spriteColor;

                m_dyingTimer -= Time.deltaTime;

                if (m_dyingTimer < 0)
                {
                    // Restores the position saved at pickup and re-runs Start to reset the item;
                    // this reset is what brings a bought shop item back.
                    transform.position = m_savedPos;
                    Start();
                }
            }
        }

        /// <summary>
        /// Priced items react only on enter, so standing on one does not retry the purchase every
        /// physics step; free items also check while overlapping, so a player already touching one
        /// picks it up as soon as the delay ends.
        /// </summary>
        void OnTriggerStay(Collider other)
        {
            if (Price <= 0)
            {
                DoCollisionCheck(other.gameObject);
            }
        }

        void OnCollisionStay(Collision other)
        {
            if (Price <= 0)
            {
                DoCollisionCheck(other.gameObject);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            DoCollisionCheck(other.gameObject);
        }

        void OnCollisionEnter(Collision other)
        {            
            DoCollisionCheck(other.gameObject);
        }

        void DoCollisionCheck(GameObject other)
        {
            // Until the pickup delay runs out, contacts are ignored.
            if (m_pickupDelayTimer <= 0 && other.CompareTag("Player"))
            {
                PlayerBehaviour player = ObjectCounter<PlayerBehaviour>.GetComponent(other);

                //check price
                if (Price > 0)
                {
                    string coinParamName = eCollectibleType.Coins.ToString();
                    // For example, with 7 coins and Price 5 the player pays and keeps 2; with 4
                    // coins only the refusal sound plays and the item stays.
                    if (player.Params.GetIntParam(coinParamName, 0) >= Price)
                    {
                        player.Params.AddValueToIntParam(coinParamName, -Price);
                    }
                    else
                    {
                        if (CantBuySound)
                        {
                            AudioSource.PlayClipAtPoint(CantBuySound, transform.position, 0.2f);
                        }
                        return; //do nothing when you can't buy
                    }
                }

                //init dying
                m_isDying = true;
                // Turning the collider off stops further callbacks while dying; Start turns it
                // back on.
                GetComponent<Collider>().enabled = false;
                // Needs a Rigidbody on this object; it stops the item's physics motion during the
                // dying animation.
                GetComponent<Rigidbody>().velocity = Vector3.zero;
                CollectibleSprite.sortingLayerID = DyingSortingLayer;
                m_dyingTimer = DyingTime;
                m_savedPos = transform.position;
                if (Price <= 0)
                {
                    // Free items go back to the pool after DyingTime, while priced ones stay and
                    // are reset when m_dyingTimer runs out.
                    PoolManager.Destroy(gameObject, DyingTime);
                }

                //play sound
                if (PickupSound)
                {
                    AudioSource.PlayClipAtPoint(PickupSound, transform.position, 0.2f);
                }

                // apply modifier depending on collectible type
                switch(Type)
                {
                    case eCollectibleType.Heart:
                        // Adds one to maximum health, caps it at 16, then heals fully.
                        player.HealthBhv.MaxHealth += 1;
                        player.HealthBhv.MaxHealth = Mathf.Min(player.HealthBhv.MaxHealth, 16);
                        player.HealthBhv.SetHealth(player.HealthBhv.MaxHealth);
                        break;
                    case eCollectibleType.HealthVial:
                        player.HealthBhv.ApplyHealthModifier(0.5f, null);
                        break;
                    case eCollectibleType.ManaVial:
                        player.ApplyManaModifier(5);
                        break;
                    case eCollectibleType.ManaCauldron:
                        player.ManaMax += 2;
                        player.Mana = player.ManaMax;                        
                        break;
                    case eCollectibleType.GreyBook:
                    case eCollectibleType.RedBook:
                    case eCollectibleType.BlueBook:
                    case eCollectibleType.GreenBook:
                        // The books are stored under their enum name, the key BookCircleBehaviour
                        // reads as an int and clears.
                        player.Params.AddParam(Type.ToString(), 1);
                        break;
                    case eCollectibleType.Bomb:
                    case eCollectibleType.Coins:
                    case eCollectibleType.BlueKey:
                        player.Params.AddValueToIntParam(Type.ToString(), 1);
                        break;
                }

                // The HUD is refreshed after every pickup, including types with no case above.
                PlayerHUD.Instance.RefreshHUD();
            }
        }
    }
}
