/*
 * Keeps the latest instance from Start in a static field. FadeInOutDie keeps the object across
 * scene loads, enables its Animator, and destroys the object two seconds later.
 */
using UnityEngine;
using System.Collections;

public class FadeCanvas : MonoBehaviour
{
    public static FadeCanvas instance;

    void Start()
    {
        instance = this;
    }

    public void FadeInOutDie()
    {
        StartCoroutine(FadingInOutDying());
    }

    IEnumerator FadingInOutDying()
    {
        DontDestroyOnLoad(gameObject);


        GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(1);

        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }


}
