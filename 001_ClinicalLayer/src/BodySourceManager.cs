using System.Collections.Generic;
using ClinicalLayer;
using UnityEngine;
using Windows.Kinect;

/// <summary>
/// Reads the Kinect's body frames each frame and hands them to the subscribed sensors, with the
/// floor plane and the sensor's tilt against it.
/// </summary>
public class BodySourceManager : MonoBehaviour
{
    static BodySourceManager m_instance;

    /// <summary>
    /// Found or made on first use, so it is there before any sensor's Awake.
    /// </summary>
    public static BodySourceManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<BodySourceManager>();
            }
            if (m_instance == null)
            {
                m_instance = new GameObject("BodySourceManager").AddComponent<BodySourceManager>();
            }
            return m_instance;
        }
    }

    public Windows.Kinect.Vector4 floorPlane;
    /// <summary>
    /// Turns up to the floor's normal; the sensor levels body positions with its inverse
    /// (posAdjuster).
    /// </summary>
    public Quaternion floorAdjustmentQuat = Quaternion.identity;
    /// <summary>
    /// The sensor reports no head rotation, so the head follows the neck of the first tracked body.
    /// </summary>
    public Windows.Kinect.Vector4 headRot;

    KinectSensor sensor;
    BodyFrameReader reader;
    Body[] bodies;
    List<KinectBodyOrientationSensor> subscribers = new List<KinectBodyOrientationSensor>();

    void Awake()
    {
        sensor = KinectSensor.GetDefault();
        if (sensor != null)
        {
            reader = sensor.BodyFrameSource.OpenReader();
            if (!sensor.IsOpen)
            {
                sensor.Open();
            }
        }
    }

    public void Subscribe(KinectBodyOrientationSensor subscriber)
    {
        subscribers.Add(subscriber);
    }

    public Body[] GetData()
    {
        return bodies;
    }

    void Update()
    {
        if (reader == null)
        {
            return;
        }
        BodyFrame frame = reader.AcquireLatestFrame();
        if (frame == null)
        {
            return;
        }
        if (bodies == null)
        {
            bodies = new Body[sensor.BodyFrameSource.BodyCount];
        }
        frame.GetAndRefreshBodyData(bodies);
        floorPlane = frame.FloorClipPlane;

        // The plane's normal, in Unity's space as the sensor turns positions into it (z flipped).
        Vector3 floorNormal = new Vector3(floorPlane.X, floorPlane.Y, -floorPlane.Z);
        floorAdjustmentQuat = floorNormal.sqrMagnitude > 0f
            ? Quaternion.AngleAxis(Vector3.Angle(Vector3.up, floorNormal), Vector3.Cross(Vector3.up, floorNormal))
            : Quaternion.identity;

        foreach (Body body in bodies)
        {
            if (body != null && body.IsTracked)
            {
                headRot = body.JointOrientations[JointType.Neck].Orientation;
                break;
            }
        }

        foreach (KinectBodyOrientationSensor subscriber in subscribers)
        {
            subscriber.NewBodyFrameArrived();
        }
    }
}
