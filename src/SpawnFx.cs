/*
 * Plays a spawn animation: a UI Image fills and slides up over SpawnTime while the particles
 * rotate. Then the image is hidden and SpawnPrefab is instantiated through PoolManager. The object
 * destroys itself once its particles have died out and the spawned object is null or inactive.
 * OnValidate copies the prefab's sprite into the Image and any SpriteRenderer on this object.
 */
using UnityEngine;
using UnityEngine.UI;
using CreativeSpore.SmartColliders;

public class SpawnFx : MonoBehaviour
{
    public GameObject SpawnPrefab;
    public Vector3 SpawnOffset;
    public float SpawnTime = 1f;
    public float ParticlesAngSpeed = -180f;
    public float ParticlesDyingPlaybackSpeed = 1;

    private float m_spawnTimer;

    [SerializeField] private Image              m_image;
    [SerializeField] private ParticleSystem     m_particles;

    private GameObject m_spawnObj;
    private bool m_isDying;
    // Use this for initialization
    void Start()
    {
        m_spawnTimer = SpawnTime;
        m_particles.Play();
        m_isDying = false;
        m_image.enabled = true;
    }

    private void OnValidate()
    {
        if (SpawnPrefab != null)
        {
            var srcSpriteRenderer = SpawnPrefab.GetComponent<SpriteRenderer>();
            if (m_image)
            {
                m_image.sprite = srcSpriteRenderer.sprite;
            }

            var myGfx = GetComponent<SpriteRenderer>();
            if (myGfx)
            {
                myGfx.sprite = srcSpriteRenderer.sprite;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The fill goes from 0 to 1 as the timer counts down. For example, SpawnTime 2 with 0.5 s
        // left gives 0.75; the Image keeps fillAmount within 0..1.
        m_image.fillAmount = 1f - m_spawnTimer / SpawnTime;
        var pos = m_image.rectTransform.anchoredPosition;
        // Raises the image by its own height times the fill, so it slides up as it fills.
        pos.y = m_image.rectTransform.rect.height * m_image.fillAmount;
        m_image.rectTransform.anchoredPosition = pos;

        m_particles.transform.rotation = m_particles.transform.rotation * Quaternion.Euler(0, 0, ParticlesAngSpeed * Time.deltaTime);

        m_spawnTimer -= Time.deltaTime;
        // The particles play while the fill runs and stop once it is full.
        if (m_image.fillAmount >= 1)
        {
            m_particles.Stop();
        }
        // when spawn completes, a little fadeout is trigger and the spawn prefab is instantiated
        if (m_spawnTimer <= 0 && !m_isDying)
        {
            m_isDying = true;
            m_particles.Stop();
            // Sets the playback speed of the remaining particles while they die out.
            m_particles.playbackSpeed = ParticlesDyingPlaybackSpeed;
            m_image.enabled = false;
            if (SpawnPrefab)
            {
                m_spawnObj = PoolManager.Instantiate(SpawnPrefab, m_image.rectTransform.position + SpawnOffset, new Quaternion());
            }
        }

        // destroy when there's no more particles to wait for
        if(!m_particles.IsAlive())
        {
            // m_spawnObj is null when no prefab was set. Otherwise destruction waits until the
            // spawned object has been deactivated.
            if(m_spawnObj == null || !m_spawnObj.activeSelf)
            {
                PoolManager.Destroy(gameObject);
            }
        }
    }
}
