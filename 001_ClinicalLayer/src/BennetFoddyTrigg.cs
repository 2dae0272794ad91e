/*
 * Reports player entries in the NoWayHome scene to FirstLevelBennetFoddy as a found-out or a
 * stairs-end event, chosen by isFoundOutTrigg; colliders without an ActorController in their
 * parents are ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BennetFoddyTrigg : MonoBehaviour
{
    public bool isFoundOutTrigg;
    void OnTriggerEnter(Collider other)
    {
        if (!other.GetComponentInParent<ActorController>())
            return;
        if (TriggedRecentlyCheck())
            return;

        if (SceneManager.GetActiveScene().name == "NoWayHome")
        {
            if (isFoundOutTrigg)
            {
                FindObjectOfType<FirstLevelBennetFoddy>().TriggedAtFoundOut();
            }
            else
            {
                FindObjectOfType<FirstLevelBennetFoddy>().TriggedAtStairsEnd();
            }
        }

    }

    /// <summary>
    /// This cooldown is shared by every caller, CreditTrigg included. It returns true within 2 s of
    /// the last accepted call; otherwise it records the current time and returns false. For
    /// example, after a call at 10.0, a call at 11.5 is blocked and one at 12.1 passes.
    /// </summary>
    public static bool TriggedRecentlyCheck()
    {
        if (Time.time - lastTrigged < 2)
        {
            return true;
        }
        lastTrigged = Time.time;
        return false;
    }

    /// <summary>
    /// Starting at -100 lets the first check pass right at game start.
    /// </summary>
    static float lastTrigged=-100;
}
