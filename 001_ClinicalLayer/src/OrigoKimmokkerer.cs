/*
 * Lets the player launch a ball from a fixed origin. Space at the origin sets its velocity along
 * origo's up axis, and Space anywhere else teleports it back. Escape also clears its velocity.
 * Holding B slows time to a tenth. Once haveWon is set, for example by
 * KimmokkererPersistentHandler.WinLevel, Update ignores all input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrigoKimmokkerer : MonoBehaviour
{
    public Rigidbody ball;
    public Transform origo;
    public float origVelocity = 5;

    public GameObject isInBaseHelp;
    public bool haveWon;
    public GameObject haveWonMarker;

    IEnumerator Start()
    {
        // OBS that this wait forones even for 0s do so that other scripts dont evalute us how wonder but now here we be
        yield return null;
        yield return null;
        yield return null;
        isInBaseHelp = GameObject.Find("isInBaseHelp");
        haveWonMarker = GameObject.Find("haveWonMarker");
        ResetAll();
    }

    private void Update()
    {
        if (haveWon)
        {
            return;
        }
        if (Input.GetKey(KeyCode.B))
        {
            Time.timeScale = 0.1f;
        }
        else
        {
            Time.timeScale = 1f;
        }
        // The ball counts as at origo within 0.01 units; GoToOrigo sets the exact position, so a
        // returned ball passes on later frames.
        bool isInOrigo = Vector3.Distance(origo.transform.position, ball.position) < 0.01f;
        if (isInOrigo && GetPressedMainButton())
        {
            GiveInitialVelocity();
        }

        // isInOrigo is computed once per frame, so one Space press takes only one of the two
        // branches.
        if (!isInOrigo && GetPressedMainButton())
        {
            GoToOrigo();
        }

        if (GetPressedResetButton())
        {
            ResetAll();
        }
    }

    private bool GetPressedResetButton()
    {
        return Input.GetKeyDown(KeyCode.Escape);
    }

    private bool GetPressedMainButton()
    {
        return Input.GetKeyDown(KeyCode.Space);
    }

    private void GiveInitialVelocity()
    {
        // With the default origVelocity of 5, the ball moves at 5 units per second along origo's
        // up.
        ball.velocity = origo.transform.up * origVelocity;
    }

    private void ResetAll()
    {
        // GoToOrigo alone keeps the current velocity, so the velocity is cleared first to leave
        // the ball resting at origo.
        ball.velocity = Vector3.zero;
        GoToOrigo();
    }

    private void GoToOrigo()
    {
        ball.transform.position = origo.position;
    }
}
