/*
 * Decodes each incoming byte array into a frame, keeps it as the latest one and notifies
 * subscribers. GetLatestFrame returns that stored frame until new bytes arrive.
 */
using UnityEngine;
using LitJson;
using Windows.Kinect;

namespace ClinicalLayer
{
	public class BodyFrameReceiver : BodyOrientationProvider
    {
		//template for receiving body data

		private BodyOrientationFrame buffer;
		private long bytesReceived = 0;

		private void SetJointData(byte[] jointData)
		{
			bytesReceived += jointData.Length;
			buffer = new BodyOrientationFrame(jointData);
			NotifySubscribersAboutNewFrame ();
		}

		public override void GetLatestFrame(out BodyOrientationFrame returnbuffer)
		{
			returnbuffer = buffer;
		}
	}
}
