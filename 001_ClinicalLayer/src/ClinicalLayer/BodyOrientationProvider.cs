/*
 * Base class for components that produce body orientation frames. Utilizers register in a
 * subscriber list. When data is ready, the producer calls NotifySubscribersAboutNewFrame, which
 * records the time and calls each subscriber's NewFrameAvailable. Subscribers then pull the frame
 * with GetLatestFrame.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Windows.Kinect;

namespace ClinicalLayer
{
    public abstract class BodyOrientationProvider : MonoBehaviour
    {

        public float lastFrameTimeStamp;

        public abstract void GetLatestFrame(out BodyOrientationFrame buffer);

        private List<BodyOrientationUtilizer> subscribers = new List<BodyOrientationUtilizer>();
        
        public void AddSubscriber(BodyOrientationUtilizer subscriber)
        {
            subscribers.Add(subscriber);
        }

        public void RemoveSubscriber(BodyOrientationUtilizer unsubscriber)
        {
            subscribers.Remove(unsubscriber);
        }

        public void NotifySubscribersAboutNewFrame()
        {
            lastFrameTimeStamp = Time.time;
            foreach (BodyOrientationUtilizer subscriber in subscribers)
            {
                subscriber.NewFrameAvailable();
            }
        }

        public float GetTimeSinceLastFrame()
        {
            // Measured in Unity game-time seconds. Before any notification the stamp is 0, so this
            // returns the time since start.
            return Time.time - lastFrameTimeStamp;
        }
	}

}
