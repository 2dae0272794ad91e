/*
 * Restores this object's position and rotation, and the main camera's rotation, from values
 * TriggHomeRocket.EndMap stored; a position near zero counts as none stored.
 */
using UnityEngine;

public class SetPosRotFromLastMapHack : MonoBehaviour
{
    public static Vector3 rememberedPos;
    public static Quaternion rememberedRot;
    public static Quaternion rememberedCamRot;

    private void Start()
    {
        if (rememberedPos.magnitude < 0.001f)
        {
            return;
        }
        transform.position = rememberedPos;
        transform.rotation = rememberedRot;
        Camera.main.transform.rotation = rememberedCamRot;

    }
}
