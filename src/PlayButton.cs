/*
 * Loads the scene named Main when Play is invoked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayButton : MonoBehaviour
{
    public void Play()
    {
        SceneManager.LoadScene("Main");
    }
}
