// Stand-in for the Kinect v2 device SDK (Windows.Kinect; not the SDK's code). There is no device:
// the host side puts body frames in with BodyFrameSource.PutFrame, and the reader hands out the
// latest one once.
using System.Collections.Generic;

namespace Windows.Kinect
{
    public enum JointType
    {
        SpineBase, SpineMid, Neck, Head, ShoulderLeft, ElbowLeft, WristLeft, HandLeft, ShoulderRight, ElbowRight,
        WristRight, HandRight, HipLeft, KneeLeft, AnkleLeft, FootLeft, HipRight, KneeRight, AnkleRight, FootRight,
        SpineShoulder, HandTipLeft, ThumbLeft, HandTipRight, ThumbRight
    }

    [System.Flags]
    public enum FrameEdges { None = 0, Right = 1, Left = 2, Top = 4, Bottom = 8 }

    public struct Vector4
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float W { get; set; }
    }

    public struct CameraSpacePoint
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    public struct JointOrientation
    {
        public Vector4 Orientation { get; set; }
    }

    /// <summary>
    /// Only Position here; the SDK's Joint also has a JointType and a TrackingState.
    /// </summary>
    public struct Joint
    {
        public CameraSpacePoint Position { get; set; }
    }

    /// <summary>A body as the host sets it up: every joint starts unrotated at the origin.</summary>
    public class Body
    {
        public bool IsTracked { get; set; }
        public ulong TrackingId { get; set; }
        public FrameEdges ClippedEdges { get; set; }
        /// <summary>
        /// Writable here so the host can pose the body; the SDK's Body gives both as read-only
        /// dictionaries.
        /// </summary>
        public Dictionary<JointType, JointOrientation> JointOrientations { get; } = new Dictionary<JointType, JointOrientation>();
        public Dictionary<JointType, Joint> Joints { get; } = new Dictionary<JointType, Joint>();

        public Body()
        {
            for (var j = JointType.SpineBase; j <= JointType.ThumbRight; j++)
            {
                JointOrientations[j] = new JointOrientation { Orientation = new Vector4 { W = 1 } };
                Joints[j] = new Joint();
            }
        }
    }

    public class KinectSensor
    {
        static readonly KinectSensor sensor = new KinectSensor();
        public static KinectSensor GetDefault() => sensor;
        public BodyFrameSource BodyFrameSource { get; } = new BodyFrameSource();
        public bool IsOpen { get; private set; }
        public void Open() => IsOpen = true;
    }

    public class BodyFrameSource
    {
        internal BodyFrame latest;
        public int BodyCount => 6;
        public BodyFrameReader OpenReader() => new BodyFrameReader(this);

        /// <summary>Host side: the next frame a reader acquires.</summary>
        public void PutFrame(Body[] bodies, Vector4 floorClipPlane) =>
            latest = new BodyFrame { bodies = bodies, FloorClipPlane = floorClipPlane };
    }

    public class BodyFrameReader
    {
        readonly BodyFrameSource source;
        internal BodyFrameReader(BodyFrameSource source) { this.source = source; }

        public BodyFrame AcquireLatestFrame()
        {
            var frame = source.latest;
            source.latest = null;
            return frame;
        }
    }

    /// <summary>
    /// Not IDisposable here, unlike the SDK's BodyFrame, which is disposed after use.
    /// </summary>
    public class BodyFrame
    {
        internal Body[] bodies;
        public Vector4 FloorClipPlane { get; internal set; }

        public void GetAndRefreshBodyData(IList<Body> data)
        {
            for (int i = 0; i < data.Count; i++) data[i] = i < bodies.Length ? bodies[i] : new Body();
        }
    }
}
