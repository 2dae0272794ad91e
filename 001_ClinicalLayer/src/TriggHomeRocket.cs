/*
 * Starts the ending when an actor enters. The trigger disables itself, the home animation rockets
 * away, the second animator starts, the rest of the map and every CarriageRotEtc object are
 * hidden, collision blockers appear and the skybox darkens. After 12 seconds, EndMap saves the
 * player's pose for SetPosRotFromLastMapHack and loads "postConsol".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TriggHomeRocket : MonoBehaviour
{
    public Animator homeanim;
    public Animator bwanim;
    public GameObject restOfMap;
    public GameObject collpreventors;
    private void OnTriggerEnter(Collider other)
    {
        if(!other.GetComponentInParent<ActorController>())
        {
            return;
        }
        GetComponent<Collider>().enabled = false;
        homeanim.SetBool("shouldrocketaway", true);
        bwanim.enabled = true;
        restOfMap.SetActive(false);
        foreach(var p in FindObjectsOfType<CarriageRotEtc>())
        {
            p.gameObject.SetActive(false);
        }
        collpreventors.SetActive(true);
        StartCoroutine(SkyGettingOut());
        Invoke("EndMap", 12);
    }

    IEnumerator SkyGettingOut()
    {
        float prog = 0;
        // The fade edits a copy of the skybox, so the original material's exposure is left
        // unchanged.
        Material skymat = Instantiate(RenderSettings.skybox);
        RenderSettings.skybox = skymat;

        while (true)
        {
            // Exposure falls from 1.63 by 0.25 per second and nears 0 after about 6.5 s, before
            // EndMap runs at 12 s.
            prog += Time.deltaTime * 0.25f;
            skymat.SetFloat("_Exposure", 1.63f - prog);
            if (prog > 1.63f)
            {
                break;
            }
            yield return null;
        }
    }

    public void EndMap()
    {
        SetPosRotFromLastMapHack.rememberedPos = GameObject.Find("Player").transform.position;
        SetPosRotFromLastMapHack.rememberedRot = GameObject.Find("Player").transform.rotation;
        SetPosRotFromLastMapHack.rememberedCamRot = Camera.main.transform.rotation;
        SceneManager.LoadScene("postConsol");
    }
}
