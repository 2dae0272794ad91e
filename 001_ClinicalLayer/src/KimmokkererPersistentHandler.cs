/*
 * Moves the game between numbered levels. A win marks the scene's OrigoKimmokkerer as won, then a
 * transition fades allFader in, unloads the scene holding that OrigoKimmokkerer and waits 30
 * frames. It then either hands off to a running console or loads the next level additively and
 * fades back out. StopAllCoroutines keeps only one transition running at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class KimmokkererPersistentHandler : MonoBehaviour
{
    public int levelIndex;
    public float fadeSpeed = 0.5f;
    public GameObject haveWonMarker;
    public CanvasGroup allFader;

    public void WinLevel()
    {
        print("WinLevel");
        FindObjectOfType<OrigoKimmokkerer>().haveWon = true;
        TransitionToNext();
    }

    private void Start()
    {
        allFader.alpha = 0;
        haveWonMarker.SetActive(false);
    }

    public void TransitionToNext()
    {
        StopAllCoroutines();
        StartCoroutine(Transitioning());
    }

    IEnumerator Transitioning()
    {
        haveWonMarker.SetActive(false);
        print("Transitioning");
        RunningKimmokkerConsole consol = FindObjectOfType<RunningKimmokkerConsole>();

        // When a console exists, this loop breaks at once and no fade happens; otherwise, at
        // fadeSpeed 0.5, alpha reaches 1 in about two seconds.
        do
        {
            if (consol)
            {
                break;
            }
            allFader.alpha += Time.deltaTime * fadeSpeed;
            yield return null;
        } while (allFader.alpha <= 0.999f);

        string nameOFWasLoaded = "kimmoklevel" + levelIndex;
        nameOFWasLoaded = FindObjectOfType<OrigoKimmokkerer>().gameObject.scene.name;
        // unload the last

        yield return SceneManager.UnloadSceneAsync(nameOFWasLoaded);
        for (int q = 0; q < 30; q++)
        {
            yield return null;
        }

        // With a console, its WonThis is called and no further level is loaded.
        if (consol != null)
        {
            consol.WonThis();
            yield break;
        }

        // For example, levelIndex 2 becomes 3 and loads "kimmoklevel3".
        levelIndex++;
        yield return SceneManager.LoadSceneAsync("kimmoklevel" + levelIndex, LoadSceneMode.Additive);

        do
        {
            allFader.alpha -= Time.deltaTime * fadeSpeed;
            yield return null;
        } while (allFader.alpha >= 0.001f);
    }
}
