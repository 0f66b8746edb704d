/*
 * Runs one session of the mansion level. On Start it finds the player, the tilemap group and the
 * exit portal. It then either builds a new dungeon sized from the saved "DungeonSize" preference,
 * or keeps the current map and only refreshes its lights, and applies the lighting and auto-aim
 * options. Each frame Update plays the game-over clip and loads the game-over scene when health
 * runs out, toggles the pause menu, and shows the exit portal only while no book circle remains.
 * LateUpdate turns the pause menu's visibility into the time scale, so Pause and Continue only
 * show or hide the menu. Any rebuild of the wall tilemap's mesh recomputes the lighting walls and
 * baked lights.
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using System.Linq;

namespace CreativeSpore.GhostMansion
{
    public class MansionManager : MonoBehaviour
    {
        public bool KeepCurrentMap = true;

        private static MansionManager s_instance;

        /// <summary>
        /// Finds the scene's MansionManager the first time it is read, and again whenever the
        /// cached object has been destroyed, since Unity objects test false once destroyed.
        /// </summary>
        public static MansionManager Instance
        {
            get
            {
                if (!s_instance)
                {
                    s_instance = FindObjectOfType<MansionManager>();
                }
                return s_instance;
            }
        }

        public AudioClip GameOverClip;
        public Canvas PauseMenu;
        public Canvas VPadHUD;

        bool m_isGameOver = false;
        [SerializeField]
        DungeonRoomGenerator m_dungeonGenerator;
        [SerializeField]
        LightingMap2D m_lightingMap2d;
        AudioSource m_audioSource;
        PlayerBehaviour m_player;
        // Use this for initialization
        void Start()
        {
            m_audioSource = GetComponent<AudioSource>();
            m_player = FindObjectOfType<PlayerBehaviour>();
            m_tilemapGroup = FindObjectOfType<TilemapGroup>();
            // Requires a tilemap named exactly "Walls" in the group, because the handler is
            // attached to it on the next line.
            var wallTileMap = m_tilemapGroup.Tilemaps.Find(x => x.name == "Walls");
            wallTileMap.OnMeshUpdated += OnWallTilemapMeshUpdated;
            ExitPortal = GameObject.Find("ExitPortalSpawner");
            if (!KeepCurrentMap)
            {
                GenerateDungeon();
            }
            else
            {
                m_dungeonGenerator.UpdateLights();
            }

            // Cached for Update's exit-portal check.
            BookCircles = FindObjectsOfType<BookCircleBehaviour>();

            PauseMenu.gameObject.SetActive(false);

            if (SystemInfo.deviceType == DeviceType.Handheld)
            {
                VPadHUD.gameObject.SetActive(true);
            }
            UpdateOptions();
        }

        /// <summary>
        /// Hides the pause menu and restores normal time, so disabling this manager or leaving the
        /// scene never leaves the game frozen at time scale 0.
        /// </summary>
        void OnDisable()
        {
            Continue();
            Time.timeScale = 1f;
        }

        // Update is called once per frame
        BookCircleBehaviour[] BookCircles;
        TilemapGroup m_tilemapGroup;
        void Update()
        {
            if (m_player.HealthBhv.Health <= 0 && !m_isGameOver)
            {
                // The flag latches, so the clip and the delayed scene load are scheduled once even
                // though health stays at or below zero on later frames.
                m_isGameOver = true;
                m_audioSource.Stop();
                m_audioSource.PlayOneShot(GameOverClip);
                // Invoke runs on scaled time, so the game-over scene loads after the clip's length
                // unless the game is paused meanwhile.
                Invoke("GoToGameOver", GameOverClip.length);
            }

            if (Input.GetKeyDown(KeyCode.Joystick1Button7) || Input.GetKeyDown(KeyCode.Escape))
            {
                // A time scale of 0 means paused, because LateUpdate sets it to 0 exactly while
                // the pause menu is shown.
                if (Time.timeScale == 0)
                {
                    Continue();
                }
                else
                {
                    Pause();
                }
            }

            // The exit opens only once every circle is destroyed. Key M regenerates the map
            // through the generator alone, so the circles are looked up again first. If the scene
            // has no circles at all, the exit is open from the first frame.
            if (!BookCircles.Any(x => x != null))
            {
                BookCircles = FindObjectsOfType<BookCircleBehaviour>();
            }
            bool areAllBooksCollected = !BookCircles.Any(x => x != null);
            ExitPortal.SetActive(areAllBooksCollected);
        }

        GameObject ExitPortal;
        private void LateUpdate()
        {
            // Runs after every Update, so a Pause or Continue from a key or a UI button this frame
            // changes the time scale before the next frame.
            Time.timeScale = PauseMenu.gameObject.activeSelf ? 0 : 1;
        }

        public void Pause()
        {
            PauseMenu.gameObject.SetActive(true);
        }

        public void Continue()
        {
            PauseMenu.gameObject.SetActive(false);
            UpdateOptions();
        }

        public void Exit()
        {
            Application.LoadLevel(0);
        }

        public void GoToGameOver()
        {
            Application.LoadLevel("mansionGameOver");
        }

        void UpdateOptions()
        {
            // Missing preferences mean lighting on and auto-aim off; only the exact string "On"
            // enables either option.
            bool useLighting = (PlayerPrefs.GetString("Lighting", "On") == "On");
            bool useAutoAiming = (PlayerPrefs.GetString("AutoAiming", "Off") == "On");

            if (m_lightingMap2d)
            {
                // Walls and baked lights are rebuilt only when the lighting map goes from inactive
                // to active, such as switching lighting on and then continuing; leaving it on
                // costs nothing.
                bool needToUpdateLights = useLighting && !m_lightingMap2d.gameObject.activeSelf;
                m_lightingMap2d.gameObject.SetActive(useLighting);
                if (needToUpdateLights)
                {
                    m_dungeonGenerator.UpdateLightingMapWalls();
                    m_dungeonGenerator.UpdateBakedLights();
                }
            }

            if (m_player)
            {
                m_player.AutoAimingOn = useAutoAiming;
            }
        }

        void GenerateDungeon()
        {
            // A size that matches no case leaves the generator's current HRooms and VRooms
            // unchanged.
            string dungeonSize = PlayerPrefs.GetString("DungeonSize");

            if (!m_dungeonGenerator)
            {
                m_dungeonGenerator = FindObjectOfType<DungeonRoomGenerator>();
            }

            switch (dungeonSize)
            {
                case "Small":
                    // The grids are square: Small is 4x4 rooms, Medium 5x5 and Big 6x6.
                    m_dungeonGenerator.HRooms = m_dungeonGenerator.VRooms = 4;
                    break;
                case "Medium":
                    m_dungeonGenerator.HRooms = m_dungeonGenerator.VRooms = 5;
                    break;
                case "Big":
                    m_dungeonGenerator.HRooms = m_dungeonGenerator.VRooms = 6;
                    break;
            }

            m_dungeonGenerator.GenerateDungeon();

            PixelPerfectCamera ppCam = FindObjectOfType<PixelPerfectCamera>();
            // The camera bounds are the grid size in cells times the lighting cell size, with
            // three extra cells of height. For example, cell 1x1 and grid 40x30 give 40 by 33.
            ppCam.BoundingBox.width = m_lightingMap2d.CellSize.x * m_dungeonGenerator.GridWidth;
            float fYDiff = 3 * m_lightingMap2d.CellSize.y;
            ppCam.BoundingBox.height = m_lightingMap2d.CellSize.y * m_dungeonGenerator.GridHeight + fYDiff;

            // Rescanned because generation creates new circles, and Update's exit check reads this
            // array.
            BookCircles = FindObjectsOfType<BookCircleBehaviour>();
        }

        /// <summary>
        /// Subscribed in Start, this keeps the lighting map's walls and baked lights in step with
        /// every change to the wall tilemap's mesh.
        /// </summary>
        private void OnWallTilemapMeshUpdated(Tilemap source)
        {
            m_dungeonGenerator.UpdateLightingMapWalls();
            m_dungeonGenerator.UpdateBakedLights();
        }
    }
}
