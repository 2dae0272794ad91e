/*
 * Runs a level inside an in-world screen. On enable, a boot-sequence prefab from Resources is
 * shown on the screen until it reports isBooted. Next, the shared scene is loaded, the current
 * main-camera image is frozen into a texture that a Blitt component holds while the level loads
 * additively, and the level's objects are moved onto the CONSOLEWORLD layer. The camera named
 * levelcam then renders them into a 1024x576 texture shown on the screen. On disable, a temporary
 * object runs the teardown, and WonThis powers the attached cable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RunningKimmokkerConsole : MonoBehaviour
{
    public string levelName;
    public Renderer screen;
    private RenderTexture renderTex; //tex pers generated
    public PowerDeliveringCable cable;

    private void OnEnable()
    {
        StartCoroutine(Activating());
    }

    RenderTexture tempmainRT;
    BootSequence lastBooter;

    IEnumerator Activating()
    {
        var booterPrefab = Resources.Load<BootSequence>("bootSequence");
        lastBooter = Instantiate(booterPrefab);
        screen.material.mainTexture = lastBooter.rt;
        lastBooter.cam.targetTexture = lastBooter.rt;
        lastBooter.RunSequence();

        while (!lastBooter.isBooted)
        {
            yield return null;
        }
        // DARK / CHROMA
        PersistentSceneLoader.LoadKimmokkerPersSceneIfNotLoaded();

        if (tempmainRT == null)
        {
            // The screen-sized texture is created on the first activation and reused after that.
            tempmainRT = new RenderTexture(Screen.width, Screen.height, 24);
        }

        Camera maincam = Camera.main;
        // A single manual render captures the current view. The target is then cleared so the main
        // camera draws to the display again.
        maincam.targetTexture = tempmainRT;
        maincam.Render();
        maincam.targetTexture = null;
        Blitt blitter = maincam.gameObject.AddComponent<Blitt>();
        blitter.toBlit = tempmainRT;

        yield return SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);

        yield return new WaitForEndOfFrame();

        // The Blitt is removed only after the level load completes and one frame has ended.
        Destroy(blitter);

        // NORMAL / DAYLIGHT

        Scene newScene = SceneManager.GetSceneByName(levelName);
        var rootz = newScene.GetRootGameObjects();
        foreach (var r in rootz)
        {
            SetLayerRecursively(r, LayerMask.NameToLayer("CONSOLEWORLD"));
        }

        renderTex = new RenderTexture(1024, 576, 16);


        Camera levelCam = GameObject.Find("levelcam").GetComponent<Camera>();
        // levelcam draws only CONSOLEWORLD, which is why the new scene's objects were moved onto
        // that layer above.
        levelCam.cullingMask = LayerMask.GetMask("CONSOLEWORLD");
        levelCam.targetTexture = renderTex;
        levelCam.enabled = true;

        screen.material.mainTexture = renderTex;


    }

    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    public void WonThis()
    {
        cable.StartFeedingPower();
    }


    private void OnDisable()
    {
        // The teardown coroutine runs on a new object, so it does not depend on this component.
        // WinTrigger only serves as a MonoBehaviour to host it, and the object is destroyed when
        // Unloading ends.
        GameObject coroDummy = new GameObject("coroutunner");
        coroDummy.AddComponent<WinTrigger>().StartCoroutine(Unloading(coroDummy));
    }

    IEnumerator Unloading(GameObject coroDummy)
    {
        Debug.Log("start unloading", this);
        // Waits one frame before disabling levelcam, freeing renderTex and unloading the level.
        yield return null;
        if (GameObject.Find("levelcam"))
        {
            GameObject.Find("levelcam").GetComponent<Camera>().enabled = false;
        }
        Destroy(renderTex);

        if (lastBooter)
        {
            Destroy(lastBooter.gameObject);
        }

        // If the level scene is not loaded at this point, unloading is skipped.
        if (SceneManager.GetSceneByName(levelName).isLoaded)
        {
            SceneManager.UnloadSceneAsync(levelName);
        }
        Destroy(coroDummy);
    }
}
