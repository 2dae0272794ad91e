/*
 * Each frame, places a camera from the positions of two hand transforms. When the hands' midpoint
 * is near the head, the camera sits two units from this object along the head-to-hands direction
 * and looks along the horizontal normal of the line between the hands. Otherwise the camera is
 * left where it is and a null value is logged.
 */
using VelriTo;
using UnityEngine;

public class CameraMode : MonoBehaviour
{
    /// <summary>
    /// This is compared against a squared distance, so 100 allows the hands' midpoint to be up to
    /// 10 units from the head.
    /// </summary>
    public float handDistanceTolerance = 100;
    [Header("Head will be this transform if null")]
    public Transform head;
    public Transform leftHand;
    public Transform rightHand;
    public Transform camera;

    void Update()
    {
        if (head == null)
            head = transform;

        var handAveragePos = HandAveragePosition(leftHand.position, rightHand.position);

        var cameraVec = CalculateCameraDirectionVector(head.position, handAveragePos, handDistanceTolerance);

        if (cameraVec.HasValue)
        {
            MiviRix.CurrentCustomLog.LogDynamic("kamera vektori: ", cameraVec);

            var vec = cameraVec.Value;

            // The offset starts from this object's position rather than head's; the two differ
            // only when head is assigned.
            camera.position = transform.position + (vec * 2);


            // Example: left hand at x = -1 and right hand at x = 1 give a left-minus-right
            // direction of (-1,0,0), and the negated cross product with up is (0,0,1).
            var normalRemapped = Vector3.Cross((leftHand.position - rightHand.position).normalized, Vector3.up) * -1;

            RandomUtils.DrawDebugPoint(camera.position + (normalRemapped), radius: .5f, drawPoint: true);

            camera.LookAt(camera.position + normalRemapped);





        }
        else
        {
            MiviRix.CurrentCustomLog.LogDynamic("kamera vektori: ", (string)null);

        }
    }

    /// <summary>
    /// Returns the unit vector from the head to the hand midpoint, or null when the squared
    /// distance exceeds the tolerance. For example, head (0,0,0) and midpoint (0,0,3) give 9 ≤ 100
    /// and return (0,0,1); equal positions return Vector3.zero.
    /// </summary>
    public static Vector3? CalculateCameraDirectionVector(Vector3 headPos, Vector3 handAveragePos, float handDistanceTolerance)
    {
        if ((headPos - handAveragePos).sqrMagnitude > handDistanceTolerance)
        {
            return null;
        }
        else
        {
            return -(headPos - handAveragePos).normalized;
        }
    }

    public static Vector3 HandAveragePosition(Vector3 leftHandPos, Vector3 rightHandPos)
    {
        return new Vector3(leftHandPos.x + rightHandPos.x, leftHandPos.y + rightHandPos.y, leftHandPos.z + rightHandPos.z) / 2;
    }
}
