/*
 * When any collider enters the trigger, starts a coroutine that waits for the right conditions and
 * then teleports player to telePoint.
 */
using UnityEngine;
using System.Collections;

public class HuijjFallPrevent : MonoBehaviour
{
    public Transform player;
    public Transform telePoint;
    public IsVisiblePollable mapVisiblePollable;
    void OnTriggerEnter(Collider other)
    {
        StartCoroutine(TeleWhenAble());
    }

    IEnumerator TeleWhenAble()
    {
        // Polls once per frame. Waiting stops at once if the player falls below y = -50000.
        // Otherwise the teleport needs the player below y = 200, mapVisiblePollable (if set) not
        // visible, and the camera pitched up between 42 and 50 degrees; e.g. eulerAngles.x 315
        // becomes -45 and passes.
        while (true)
        {
            yield return null;

            if (player.position.y < -50000)
            {
                break;
            }

            if (player.position.y < 200)
            {
                if (mapVisiblePollable != null)
                {
                    if (mapVisiblePollable.visible)
                    {
                        continue;
                    }
                }


                var angl = Camera.main.transform.eulerAngles.x;

                if (angl > 91)
                {
                    angl -= 360;
                }

                print(angl);

                if (angl < -42 && angl > -50)
                {
                    break;
                }
            }
        }

        player.position = telePoint.position;
    }


}
