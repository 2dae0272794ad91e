/*
 * Holding Home and pressing C moves the object named Player to this object's position.
 */
using UnityEngine;

public class CheatPos : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Home))
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                GameObject.Find("Player").transform.position = transform.position;
            }
        }
    }
}
