/*
 * Handles main menu input. Releasing Space starts the game once, fading out through FadeCanvas and
 * loading NoWayHome one second later. Y toggles the flag ExtraGuffSceneLoader reads to skip its
 * second extra scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HIWTHIMainMenu : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            StartGame();
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            // Flips once per press.
            ExtraGuffSceneLoader.skipextra1 = !ExtraGuffSceneLoader.skipextra1;
        }
    }

    private bool startd;

    public void StartGame()
    {
        // startd blocks repeat presses during the one-second delay before loading.
        if (startd)
            return;

        startd = true;

        FadeCanvas.instance.FadeInOutDie();

        Invoke("AccuallyLoadGam", 1);



    }

    void AccuallyLoadGam()
    {
        SceneManager.LoadScene("NoWayHome");
    }

    public void StartKimmoke()
    {
        SceneManager.LoadScene("kimmoklevel0");
    }

    public void StartConsol()
    {
        SceneManager.LoadScene("konsl");
    }

}
