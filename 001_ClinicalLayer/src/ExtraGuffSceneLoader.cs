/*
 * Handles debug keys and scene loading. F1–F4 load fixed scenes, holding T runs time at triple
 * speed, and in NoWayHome, falling below y = -200 while the main camera looks downward loads
 * konsl. While enabled, the object keeps the active scene's _extraguff scenes loaded additively.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExtraGuffSceneLoader : MonoBehaviour
{
    /// <summary>
    /// Being static, this survives scene loads; it is toggled by the main menu's Y key and read in
    /// OnEnable.
    /// </summary>
    public static bool skipextra1;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            SceneManager.LoadScene("mainmenu");
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            SceneManager.LoadScene("NoWayHome");
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            SceneManager.LoadScene("konsl");
        }
        if (Input.GetKeyDown(KeyCode.F4))
        {
            SceneManager.LoadScene("postConsol");
        }





        // timeScale is written every frame, so any value set elsewhere is reset to 1 while this
        // object updates.
        if (Input.GetKey(KeyCode.T))
        {
            Time.timeScale = 3;
        }
        else
        {
            Time.timeScale = 1f;
        }

        if (SceneManager.GetActiveScene().name == "NoWayHome")
        {
            // A negative forward.y means the main camera points below the horizon, and both
            // conditions must hold.
            if (transform.position.y < -200 && Camera.main.transform.forward.y < 0)
            {
                SceneManager.LoadScene("konsl");
            }
        }

    }


    /// <summary>
    /// Additively loads sceneName_extraguff0 to sceneName_extraguff4, where sceneName is the
    /// active scene's name; index 1 is skipped when skipextra1 is set.
    /// </summary>
    void OnEnable()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        for (int i = 0; i < 5; i++)
        {
            if (i == 1 && skipextra1)
            {
                continue;
            }
            // Additive LoadScene finishes on a later frame, so these scenes are not yet available
            // inside OnEnable.
            SceneManager.LoadScene(sceneName + "_extraguff" + i, LoadSceneMode.Additive);

        }
    }

    void OnDisable()
    {
        var sceneName = SceneManager.GetActiveScene().name;
        for (int i = 0; i < 5; i++)
        {
            // Only the loaded ones are unloaded, as index 1 may have been skipped on load.
            if (SceneManager.GetSceneByName(sceneName + "_extraguff" + i).isLoaded)
                SceneManager.UnloadScene(sceneName + "_extraguff" + i);
        }
    }
}
