using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ClinicalLayer
{
    public enum BodyOrientationFrameQuality { High }

    /// <summary>
    /// One body pose: the local rotation of each joint indexed by JointType, the root position, the
    /// joints left out of scoring and whether the body was tracked.
    /// </summary>
    [System.Serializable]
    public struct BodyOrientationFrame
    {
        public JointFrame[] jointFrames;
        public Vector3 rootPosition;
        public bool[] ignoredJoints;
        public bool isTracking;
        public BodyOrientationFrameQuality quality;

        /// <summary>
        /// Byte length of one frame per quality: quality and tracking bytes, the root position,
        /// 25 rotations and 25 ignored flags.
        /// </summary>
        public static Dictionary<BodyOrientationFrameQuality, int> frameSizes = new Dictionary<BodyOrientationFrameQuality, int>
        {
            { BodyOrientationFrameQuality.High, 1 + 1 + 3 * 4 + 25 * 4 * 4 + 25 }
        };

        /// <summary>
        /// Reads a frame written by ToBytes; the quality is the first byte.
        /// </summary>
        public BodyOrientationFrame(byte[] bytes)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
            quality = (BodyOrientationFrameQuality)reader.ReadByte();
            isTracking = reader.ReadBoolean();
            rootPosition = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            jointFrames = new JointFrame[25];
            for (int i = 0; i < 25; i++)
            {
                jointFrames[i] = new JointFrame(new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
            }
            ignoredJoints = new bool[25];
            for (int i = 0; i < 25; i++)
            {
                ignoredJoints[i] = reader.ReadBoolean();
            }
            reader.Close();
        }

        /// <summary>
        /// Missing joint frames are written as zero rotations and missing flags as not ignored.
        /// </summary>
        public byte[] ToBytes(BodyOrientationFrameQuality quality)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)quality);
            writer.Write(isTracking);
            writer.Write(rootPosition.x);
            writer.Write(rootPosition.y);
            writer.Write(rootPosition.z);
            for (int i = 0; i < 25; i++)
            {
                Quaternion q = jointFrames != null ? jointFrames[i].jointRotLocal : new Quaternion();
                writer.Write(q.x);
                writer.Write(q.y);
                writer.Write(q.z);
                writer.Write(q.w);
            }
            for (int i = 0; i < 25; i++)
            {
                writer.Write(ignoredJoints != null && ignoredJoints[i]);
            }
            writer.Flush();
            return stream.ToArray();
        }
    }
}
