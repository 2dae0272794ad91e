/*
 * Sets the Animator integer parameter Place to the given index, using the hash cached when the
 * component is created.
 */
using UnityEngine;

public class HomeEscape : MonoBehaviour
{
    public Animator Anim;
    int PLACE_HASH = Animator.StringToHash("Place");
    public void SetPlace(int index)
    {
        Anim.SetInteger(PLACE_HASH, index);
    }
}
