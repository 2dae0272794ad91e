using UnityEngine;
using Windows.Kinect;

namespace ClinicalLayer
{
    public static class Utils
    {
        /// <summary>
        /// Where the app's files are; the host may point it elsewhere.
        /// </summary>
        public static string appFilesPath = Application.dataPath + "/AppFiles";

        /// <summary>
        /// Where recorded moves are saved; the host may point it elsewhere.
        /// </summary>
        public static string savedMovesFolder = appFilesPath + "/SavedMoves";

        public static Vector3 GetUpVector(Quaternion rot)
        {
            return rot * Vector3.up;
        }

        public static Vector3 GetDownVector(Quaternion rot)
        {
            return rot * Vector3.down;
        }

        public static Vector3 GetLeftVector(Quaternion rot)
        {
            return rot * Vector3.left;
        }

        public static Vector3 GetRightVector(Quaternion rot)
        {
            return rot * Vector3.right;
        }

        public static Vector3 GetBackwardVector(Quaternion rot)
        {
            return rot * Vector3.back;
        }

        /// <summary>
        /// The axis along the bone that ends at the joint, as MoveRepeatTracker scores it.
        /// </summary>
        public static Vector3 GetJointDirectionVector(Quaternion rot, JointType childType)
        {
            switch (childType)
            {
                case JointType.SpineMid: case JointType.SpineShoulder: case JointType.Neck: case JointType.Head:
                    return GetUpVector(rot);
                case JointType.KneeLeft: case JointType.AnkleLeft: case JointType.KneeRight: case JointType.AnkleRight:
                    return GetDownVector(rot);
                case JointType.HipLeft: case JointType.ShoulderLeft: case JointType.ElbowLeft: case JointType.WristLeft:
                    return GetLeftVector(rot);
                case JointType.HipRight: case JointType.ShoulderRight: case JointType.ElbowRight: case JointType.WristRight:
                    return GetRightVector(rot);
                default:
                    return Vector3.forward;
            }
        }

        /// <summary>
        /// Joints whose sensor rotation is bogus: hands, feet, hand tips and thumbs.
        /// </summary>
        public static bool JointTypeIgnored(JointType type)
        {
            switch (type)
            {
                case JointType.HandLeft: case JointType.HandRight: case JointType.FootLeft: case JointType.FootRight:
                case JointType.HandTipLeft: case JointType.HandTipRight: case JointType.ThumbLeft: case JointType.ThumbRight:
                    return true;
                default:
                    return false;
            }
        }

        public static bool KinectPossiblyAvailable()
        {
            return KinectSensor.GetDefault() != null;
        }

        public static string GetFilePathPrefixForWWW()
        {
            return "file://";
        }
    }
}
