/*
 * Loads the scene "kimmok_shared" additively if it is not already loaded, both on Start and
 * through the static method other classes call.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PersistentSceneLoader : MonoBehaviour
{
    private void Start()
    {
        LoadKimmokkerPersSceneIfNotLoaded();
    }

    public static void LoadKimmokkerPersSceneIfNotLoaded()
    {
        if (!SceneManager.GetSceneByName("kimmok_shared").isLoaded)
        {
            SceneManager.LoadScene("kimmok_shared", LoadSceneMode.Additive);
        }
    }
}
