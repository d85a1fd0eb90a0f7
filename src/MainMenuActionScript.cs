/*
 * Button handlers for the main menu. Each plays the click sound at the world origin, then loads a
 * scene, quits, or shows or hides the credits object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuActionScript : MonoBehaviour
{
    public GameObject CreditsGameObject;
    public AudioClip ClickSound;
    public void NewGameButtonChangeScene(string sceneName)
    {
        AudioSource.PlayClipAtPoint(ClickSound, Vector3.zero);
        SceneManager.LoadScene(sceneName);
    }

    public void OpenCredits()
    {
        AudioSource.PlayClipAtPoint(ClickSound, Vector3.zero);
        CreditsGameObject.SetActive(true);
    }

    public void ExitGame()
    {
        AudioSource.PlayClipAtPoint(ClickSound, Vector3.zero);
        // Application.Quit has no effect when run inside the Unity editor.
        Application.Quit();
    }

    public void CloseCredits()
    {
        AudioSource.PlayClipAtPoint(ClickSound, Vector3.zero);
        CreditsGameObject.SetActive(false);
    }
}
