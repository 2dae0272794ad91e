using UnityEngine;
using LitJson;
using Windows.Kinect;

namespace ClinicalLayer
{
    //could be used for MoCap data input, not used right now except for accidental testing
    public class BodyFrameBroadcaster : BodyOrientationUtilizer
    {
        

        public BodyOrientationProvider liveBodySource;
        public MoveRepeater reBroadcastSource;

        /// Which current dataSource
		private BroadcastMode m_currentBroadcastMode;
		/// <summary>
		/// Switching mode first unsubscribes from the old source, which is read from the old mode,
		/// so the mode must change only after that.
		/// </summary>
		public BroadcastMode currentBroadcastMode
		{
			get{return m_currentBroadcastMode;}
			set
			{
				UnSubscribeFrom (currentBodySource);
				m_currentBroadcastMode = value;
				switch (value) 
				{
				case BroadcastMode.Live:
					SubscribeTo (liveBodySource);
					break;
				case BroadcastMode.Rebroadcast:
					SubscribeTo (reBroadcastSource);
					break;
				}
			}
		}
		/// returns the source of data that we are currently using.
		public BodyOrientationProvider currentBodySource
		{
			get
			{
				// Any mode other than Live counts as rebroadcast.
				if (currentBroadcastMode == BroadcastMode.Live)
					return liveBodySource;
				else 
					return reBroadcastSource;
			}
		}

		public bool alterFPS;
		public bool autoStart;
        public bool autoServerStart;

		//legacy stuff (this is getting a bit unwieldy!
        public BodyOrientationFrameQuality broadcastQuality = BodyOrientationFrameQuality.High;

        //desired framerate
        public float frameRate = 30;
        public bool broadcasting = true;

		//for checking performanceistuff
		private float timer;
		/// <summary>
		/// Update, NewFrameAvailable and SendJointData are empty, so subscribing only registers
		/// this object and frames are never sent.
		/// </summary>
		private bool trackedLastFrame;

        // Use this for initialization
        void Start()
        {
            if (autoStart && Utils.KinectPossiblyAvailable())
            {
                broadcasting = true;
                currentBroadcastMode = BroadcastMode.Live;
            }
        }




		private BodyOrientationFrame jointFramesBuffer;
		private byte[] dataBuffer;

        float frameTime { get { return 1f / frameRate; } }

		// Update is called once per frame
		void Update ()
		{
			
	    }

		public override void NewFrameAvailable ()
		{
			
		}
		void SendJointData ()
		{
			
		}


    }
}
