/*
 * Menu button actions: quit the application, load the next scene in build order, or load a scene
 * by name.
 */
using UnityEngine;

public class GameMenuBehaviour : MonoBehaviour {

    public void QuitApplication()
    {
        Application.Quit();
    }

    public void StartGame()
    {
        Application.LoadLevel(Application.loadedLevel + 1);
    }

    public void LoadLevel(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }

}
