/*
 * Runs a level timer shown through timerText and reacts to trigger reports. The timer panel
 * appears after 120 seconds or on the third stairs-end report, which also plays voRepeating if
 * set; the tip panel appears on the fourth report, and a found-out report hides both.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FirstLevelBennetFoddy : MonoBehaviour
{
    public int risenCount;
    public float timer;
    public GameObject timerroot;
    public GameObject tipRoot;

    public Text timerText;
    public AudioClip voRepeating;

    void Start()
    {
        timerroot.SetActive(false);
        tipRoot.SetActive(false);
    }

    void Update()
    {
        timer += Time.deltaTime;



        // Splits timer into whole seconds and milliseconds for the TimeSpan, e.g. 75.25 gives 75 s
        // and 250 ms, shown as 00:01:15.2500000.
        var milliseconds = (int)((timer - Math.Floor(timer)) * 1000);
        var span = new TimeSpan(0, 0, 0, Mathf.FloorToInt(timer), milliseconds);
        timerText.text = span.ToString();

        // This runs every frame, so after 120 s the timer panel comes back on the next frame even
        // if a found-out report hid it.
        if (timer > 120)
        {
            timerroot.SetActive(true);
        }
    }

    public void TriggedAtFoundOut()
    {
        timerroot.SetActive(false);
        tipRoot.SetActive(false);
    }

    public void TriggedAtStairsEnd()
    {
        risenCount++;
        if (risenCount == 3)
        {
            timerroot.SetActive(true);

            if (voRepeating)
            {
                AudioSource.PlayClipAtPoint(voRepeating, Vector3.zero);
            }
        }
        if (risenCount == 4)
        {
            tipRoot.SetActive(true);
        }
    }


}
