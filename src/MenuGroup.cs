/*
 * Switches between menu pages, which are the direct children of this object. ActivateMenu starts a
 * coroutine that finds the child by name, activates it and waits to the end of the frame. It then
 * deactivates all children, reactivates the chosen one and selects its first Selectable.
 * m_isActivatingMenu drops requests made during that wait. Any of BackKeys returns to the first
 * child page.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MenuGroup : MonoBehaviour {

    public List<KeyCode> BackKeys = new List<KeyCode>(){KeyCode.Escape, KeyCode.JoystickButton1};

    private GameObject m_currentMenu;
    private bool m_isActivatingMenu;

	// Update is called once per frame
	void Update () {
        for (int i = 0; i < BackKeys.Count; ++i)
        {
            if (Input.GetKeyDown(BackKeys[i]))
            {
                GoBack();
            }
        }
    }


    public void GoBack()
    {
        // No page opened yet is the first page: nothing to go back to.
        if (m_currentMenu && m_currentMenu.transform != transform.GetChild(0))
        {
            // The first child is treated as the root page.
            ActivateMenu(transform.GetChild(0).name);
        }
    }

    public GameObject FindMenu(string menuName)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            if (transform.GetChild(i).name == menuName)
            {
                return transform.GetChild(i).gameObject;
            }
        }

        return null;
    }

    public void ActivateMenu(string menuName)
    {
        // Requests made while a switch is running are ignored, not queued.
        if (!m_isActivatingMenu)
            StartCoroutine(ActivateMenuCo(menuName));
    }

    IEnumerator ActivateMenuCo(string menuName)
    {
        m_isActivatingMenu = true;

        // Set to null when no child has this name, which also makes GoBack do nothing.
        m_currentMenu = FindMenu(menuName);
        if (m_currentMenu)
        {
            m_currentMenu.SetActive(true);
            // Clears the selection so no item from the old page stays selected during the wait.
            EventSystem.current.SetSelectedGameObject(null);
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            m_currentMenu.SetActive(true);

            // Takes the first Selectable found on the page or below it.
            Selectable selectableItem = m_currentMenu.GetComponentInChildren<Selectable>();
            if(selectableItem)
                EventSystem.current.SetSelectedGameObject(selectableItem.gameObject);
        }

        m_isActivatingMenu = false;
    }
}
