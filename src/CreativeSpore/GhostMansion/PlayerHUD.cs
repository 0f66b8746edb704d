/*
 * Draws the player's HUD each frame from the PlayerBehaviour found on Start: the mana bar and
 * spell-cost mark, the hearts, spell selection and cooldown fill, the bomb help icon for the
 * current aiming mode, and a minimap centred on the player. Item counts and book colours are
 * redrawn only on request: RefreshHUD sets a flag and the next Update calls UpdateHUD once. The
 * minimap keeps one Color32 buffer the size of its texture. Every tenth frame
 * Minimap.UpdateMinimap fills that buffer from the tilemaps, ghost and player dots and a grey
 * frame are painted over it, and the buffer is uploaded to the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CreativeSpore.SuperTilemapEditor;

namespace CreativeSpore.GhostMansion
{
    public class PlayerHUD : MonoBehaviour
    {
        private static PlayerHUD s_instance;

        /// <summary>
        /// Found on first read, and looked up again if the cached HUD has been destroyed.
        /// </summary>
        public static PlayerHUD Instance
        {
            get
            {
                if (!s_instance)
                {
                    s_instance = FindObjectOfType<PlayerHUD>();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Serializable so the three counter texts can be assigned together in the inspector.
        /// </summary>
        [System.Serializable]
        public class ItemTexts
        {
            public Text Keys;
            public Text Bombs;
            public Text Coins;
        }

        public GameObject HeartsGrid;
        public Sprite[] HeartSprites;
        public Slider ManaSlider;
        public RectTransform SpellCostMark;
        public Text ManInfoText;
        public Image[] BookImages;
        public Button[] SpellButtons;
        public Image[] BombHelpIcons;

        public ItemTexts ItemsHudTexts = new ItemTexts();
        public RawImage MinimapImg;

        PlayerBehaviour m_player;
        RectTransform m_manaSliderRectTrans;
        TilemapGroup m_tilemapGroup;
        Color32[] m_minimapColors;
        // Use this for initialization
        void Start()
        {
            m_player = FindObjectOfType<PlayerBehaviour>();
            m_tilemapGroup = FindObjectOfType<TilemapGroup>();
            m_manaSliderRectTrans = ManaSlider.GetComponent<RectTransform>();
            // Without an assigned texture, one is made with one texel per 4x4 UI pixels, so a
            // 200x120 rect gives a 50x30 texture; point filtering keeps the cells blocky.
            if(!MinimapImg.texture)
            {
                int iPixelSize = 4;
                var mapRecTrans = MinimapImg.gameObject.GetComponent<RectTransform>();
                MinimapImg.texture = new Texture2D((int)mapRecTrans.rect.width / iPixelSize, (int)mapRecTrans.rect.height/ iPixelSize, TextureFormat.ARGB32, false);
                MinimapImg.texture.filterMode = FilterMode.Point;
                MinimapImg.color = Color.white;
            }
            // The buffer holds width*height colours in rows from the bottom, so texel (x, y) is at
            // y*width+x.
            m_minimapColors = ((Texture2D)MinimapImg.texture).GetPixels32();

            RefreshHUD();
        }

        public void DoSelectSpell(int spellIdx)
        {
            m_player.SelectedSpell = spellIdx;
        }

        bool m_markForUpdateHUD = false;
        /// <summary>
        /// Only sets a flag, so several requests in one frame cost a single UpdateHUD on the next
        /// Update.
        /// </summary>
        public void RefreshHUD()
        {
            m_markForUpdateHUD = true;
        }

        float prevHealth;
        void Update()
        {
            if (m_markForUpdateHUD)
            {
                m_markForUpdateHUD = false;
                UpdateHUD();
            }

            // Exactly one of the two bomb help icons is shown, depending on the aiming mode.
            BombHelpIcons[0].gameObject.SetActive(!m_player.AutoAimingOn);
            BombHelpIcons[1].gameObject.SetActive(m_player.AutoAimingOn);

            float fInitialPosX = -3.0f;
            {
                // The mark width is the slider width scaled by spell cost over max mana, less 3.
                // For example, a width of 100, cost 20 and max 100 give 20-3=17.
                float fWidth = m_manaSliderRectTrans.sizeDelta.x * m_player.SpellCost / m_player.ManaMax;
                SpellCostMark.sizeDelta = new Vector2(fInitialPosX + fWidth, SpellCostMark.sizeDelta.y);
            }

            // Full mana gives 1 and empty mana gives 0.
            ManaSlider.value = m_player.Mana / m_player.ManaMax;

            // One heart per point of max health, rounded; the grid is resized only when its child
            // count differs.
            int iHealth = Mathf.RoundToInt(m_player.HealthBhv.MaxHealth);
            if (HeartsGrid.transform.childCount != iHealth)
            {
                UIUtils.ResizeGridItems(HeartsGrid, iHealth);
            }

            // Hearts are redrawn only when health changes; prevHealth starts at 0.
            if (prevHealth != m_player.HealthBhv.Health)
            {
                prevHealth = m_player.HealthBhv.Health;
                Image[] heartImages = HeartsGrid.GetComponentsInChildren<Image>();
                float fHudHealth = m_player.HealthBhv.Health;
                // Each heart takes one point of health. A whole point shows the last sprite, a
                // fraction picks a sprite in proportion to its size, and a negative remainder
                // shows the first. For example, with 2.5 health, 4 sprites and 4 hearts, the
                // hearts show full, full, index (int)(0.5*4)=2, then index 0.
                for (int i = 0; i < heartImages.Length; ++i)
                {
                    if (fHudHealth >= 1)
                    {
                        heartImages[i].sprite = HeartSprites[HeartSprites.Length - 1];
                    }
                    else if (fHudHealth >= 0)
                    {
                        // The fraction is below 1 here, so the index stays below
                        // HeartSprites.Length.
                        heartImages[i].sprite = HeartSprites[(int)(fHudHealth * HeartSprites.Length)];
                    }
                    else
                    {
                        heartImages[i].sprite = HeartSprites[0];
                    }

                    fHudHealth -= 1;
                }
            }


            for (int iSpellIdx = 0; iSpellIdx < SpellButtons.Length; ++iSpellIdx)
            {
                var spellButton = SpellButtons[iSpellIdx];
                if (iSpellIdx == m_player.SelectedSpell)
                {
                    // Buttons are only tinted here: the selected spell gets the highlighted colour
                    // and all others the disabled colour.
                    spellButton.image.color = spellButton.colors.highlightedColor;
                }
                else
                {
                    spellButton.image.color = spellButton.colors.disabledColor;
                }

                float fCooldownProgress = m_player.GetSpellCooldownProgress(iSpellIdx);
                // The fill amount is written only when the cooldown progress has changed.
                if (spellButton.image.fillAmount != fCooldownProgress)
                {
                    spellButton.image.fillAmount = fCooldownProgress;
                }
            }

            // The minimap is rebuilt and uploaded only every tenth frame.
            if (Time.frameCount % 10 == 0)
            {
                Texture2D mapTex2d = MinimapImg.texture as Texture2D;
                // iXPly and iYPly are the grid cell at the minimap's bottom-left corner, chosen so
                // the player sits at its centre; all positions use the first tilemap's cell size.
                int iXPly = BrushUtil.GetGridX(m_player.transform.position, m_tilemapGroup.Tilemaps[0].CellSize) - MinimapImg.texture.width / 2;
                int iYPly = BrushUtil.GetGridY(m_player.transform.position, m_tilemapGroup.Tilemaps[0].CellSize) - MinimapImg.texture.height / 2;
                Minimap.UpdateMinimap(m_minimapColors, mapTex2d.width, mapTex2d.height, iXPly, iYPly, m_tilemapGroup.Tilemaps);
                List<CreatureController> ghosts = ObjectCounter<CreatureController>.Instances;
                for(int i = 0; i < ghosts.Count; ++i)
                {
                    CreatureController ghost = ghosts[i];
                    // Ghost cells are made relative to the minimap corner, and those falling
                    // outside the texture are skipped.
                    int iX = BrushUtil.GetGridX(ghost.transform.position, m_tilemapGroup.Tilemaps[0].CellSize) - iXPly;
                    int iY = BrushUtil.GetGridY(ghost.transform.position, m_tilemapGroup.Tilemaps[0].CellSize) - iYPly;
                    if(iX >= 0 && iX < MinimapImg.texture.width && iY >= 0 && iY < MinimapImg.texture.height)
                    {
                        m_minimapColors[iY * MinimapImg.texture.width + iX] = new Color32(204, 255, 0, 255);
                    }
                }
                // The player's dot goes on the centre texel after the ghosts, so it stays on top.
                m_minimapColors[MinimapImg.texture.width / 2 + MinimapImg.texture.height / 2 * MinimapImg.texture.width] = new Color32(0, 255, 255, 255);

                var greyColor = new Color32(128, 128, 128, 128);
                for (int i = 0; i < MinimapImg.texture.width; ++i)
                {
                    // Fills the first row and, by mirrored index, the last row with grey.
                    m_minimapColors[i] = m_minimapColors[m_minimapColors.Length - i - 1] = greyColor;
                }
                for(int i = 0; i < MinimapImg.texture.height; ++ i)
                {
                    int off = i * MinimapImg.texture.width;
                    // Fills the left and right columns of each row with grey.
                    m_minimapColors[off] = m_minimapColors[off + MinimapImg.texture.width - 1] = greyColor;
                }

                mapTex2d.SetPixels32(m_minimapColors);
                // Apply uploads the changed pixels so the minimap shows them.
                mapTex2d.Apply();
            }
        }

        void UpdateHUD()
        {
            // Counts are padded to two digits, so 3 shows as "x03" and a missing parameter as
            // "x00".
            ItemsHudTexts.Keys.text = "x" + m_player.Params.GetIntParam(eCollectibleType.BlueKey.ToString(), 0).ToString("00");
            ItemsHudTexts.Bombs.text = "x" + m_player.Params.GetIntParam(eCollectibleType.Bomb.ToString(), 0).ToString("00");
            ItemsHudTexts.Coins.text = "x" + m_player.Params.GetIntParam(eCollectibleType.Coins.ToString(), 0).ToString("00");

            // A missing book parameter reads as -1; the order must match BookImages.
            int[] bookValues = new int[] {
                m_player.Params.GetIntParam(eCollectibleType.RedBook.ToString(), -1),
                m_player.Params.GetIntParam(eCollectibleType.GreyBook.ToString(), -1),
                m_player.Params.GetIntParam(eCollectibleType.BlueBook.ToString(), -1),
                m_player.Params.GetIntParam(eCollectibleType.GreenBook.ToString(), -1)
            };

            for (int i = 0; i < bookValues.Length; ++i)
            {
                // -1 shows the book faint, 1 shows it opaque and 0 shows it red; any other value
                // leaves its colour unchanged.
                switch (bookValues[i])
                {
                    case -1:
                        BookImages[i].color = new Color(1, 1, 1, 0.2f);
                        break;
                    case 1:
                        BookImages[i].color = new Color(1, 1, 1, 1);
                        break;
                    case 0:
                        BookImages[i].color = new Color(1.0f, 0, 0, 1);
                        break;
                }
            }
        }
    }
}
