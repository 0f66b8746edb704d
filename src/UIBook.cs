/*
 * Shows one child of PagesRootObj at a time as a page, stepping forward or back with wrap-around
 * when any configured key is pressed.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBook : MonoBehaviour
{
    public Transform PagesRootObj;

    public List<KeyCode> LeftKeys = new List<KeyCode>() { KeyCode.LeftArrow, KeyCode.Joystick1Button4 };
    public List<KeyCode> RightKeys = new List<KeyCode>() { KeyCode.RightArrow, KeyCode.Joystick1Button5 };

    int m_curIdx = 0;
    List<GameObject> m_pages;

    // Use this for initialization
    void Start()
    {
        m_pages = new List<GameObject>(PagesRootObj.childCount);
        for (int i = 0; i < PagesRootObj.childCount; ++i)
        {
            GameObject page = PagesRootObj.GetChild(i).gameObject;
            m_pages.Add(page);
            page.SetActive(false);
        }

        m_curIdx = 0;
        // Needs at least one child under PagesRootObj; with none, this index is out of range.
        m_pages[m_curIdx].SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        // Right keys are handled before left ones, so pressing one of each in the same frame ends
        // on the starting page.
        for (int i = 0; i < RightKeys.Count; ++i)
        {
            if (Input.GetKeyDown(RightKeys[i]))
            {
                NextPage();
            }
        }

        for (int i = 0; i < LeftKeys.Count; ++i)
        {
            if (Input.GetKeyDown(LeftKeys[i]))
            {
                PrevPage();
            }
        }
    }

    public void NextPage()
    {
        m_pages[m_curIdx].SetActive(false);
        ++m_curIdx;
        m_curIdx  %= m_pages.Count;
        m_pages[m_curIdx].SetActive(true);
    }

    public void PrevPage()
    {
        m_pages[m_curIdx].SetActive(false);
        // Adding Count − 1 before the modulo steps back without going negative, e.g. with 3 pages
        // index 0 becomes (0 + 2) % 3 = 2.
        m_curIdx += m_pages.Count - 1;
        m_curIdx %= m_pages.Count;
        m_pages[m_curIdx].SetActive(true);
    }
}
