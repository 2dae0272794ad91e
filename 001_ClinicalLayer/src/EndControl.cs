/*
 * Runs the ending sequence: after three seconds it starts the animator, checks once per frame for
 * the last credit trigger, then fades the canvas, freezes time and quits.
 */
using UnityEngine;
using System.Collections;


public class EndControl : MonoBehaviour
{
    public Animator extendAnim;

    public CreditTrigg lasttrigg;


    IEnumerator Start()
    {
        yield return new WaitForSeconds(3);
        extendAnim.enabled = true;

        while (true)
        {
            if (lasttrigg.beenTrigged)
            {
                break;
            }

            yield return null;
        }

        //end the story!

        FadeCanvas.instance.FadeInOutDie();
        yield return new WaitForSeconds(1);

        print("QUIT");
        // Time is frozen only after the one-second wait, because WaitForSeconds uses scaled time
        // and would never finish at scale zero.
        Time.timeScale = 0;
        Application.Quit();
    }
}
