/*
 * Records a ClinicalMove from a body-orientation source chosen by currentRecordingSourceMode: the
 * local sensor or the network receiver. Frames are captured either as each source frame arrives
 * or, with alterFPS, on an Update timer at frameRate. Between StartRecording and StopRecording,
 * CaptureFrame appends copies of the source's frames to a buffer list. StopRecording hands the
 * buffer to the move and clears it, and AbandonRecording clears it without storing anything.
 * Changing the mode unsubscribes from the old source first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Windows.Kinect;
using System.Diagnostics;

namespace ClinicalLayer
{
    public class MoveRecorder : BodyOrientationUtilizer
    {
        /// <summary>
        /// Used only with alterFPS. For example, 30 gives a frameTime of about 0.0333 s between
        /// captures.
        /// </summary>
        public float frameRate = 30f;
        public KinectBodyOrientationSensor sensorSource;
        public BodyFrameReceiver networkBodySource;
        /// <summary>
        /// Backing field only: assign through currentRecordingSourceMode so the subscriptions
        /// follow.
        /// </summary>
        private RecordingSourceMode m_currentRecordingSourceMode;
        public bool recording;
        public ClinicalMove currentlyRecording;
        public bool alterFPS;
        private List<BodyOrientationFrame> buffer = new List<BodyOrientationFrame>();
        BodyOrientationFrame bodyOrientationFrameBuffer;
        private Stopwatch frameTimer = new Stopwatch();
        private float timer;
        /// <summary>
        /// Set by StartRecording. When it is null, captured frames mark every joint ignored except
        /// WristRight.
        /// </summary>
        private ModelControllerFollow ignoreJointsReferenceBody;

        /// <summary>
        /// Returns null for any mode other than FromNetwork or FromLocal, and both capture paths
        /// then do nothing.
        /// </summary>
        BodyOrientationProvider bodySource
        {
            get
            {
                if(currentRecordingSourceMode == RecordingSourceMode.FromNetwork)
                {
                    return networkBodySource;
                }
                else if(currentRecordingSourceMode == RecordingSourceMode.FromLocal)
                {
                    return sensorSource;
                }

                return null;
            }
        }

        public RecordingSourceMode currentRecordingSourceMode
        {
            get => m_currentRecordingSourceMode;

           set
            {
                print(value);
                // The unsubscribe has to happen before the field changes, because bodySource reads
                // the current mode.
                UnSubscribeFrom(bodySource);

                m_currentRecordingSourceMode = value;
                switch (value)
                {
                    case RecordingSourceMode.FromLocal:
                        SubscribeTo(sensorSource);
                        break;
                    case RecordingSourceMode.FromNetwork:
                        SubscribeTo(networkBodySource);
                        break;
                }
            }
        }

        void Start()
        {
            // Subscribes to the source of the mode the recorder starts in.
            currentRecordingSourceMode = m_currentRecordingSourceMode;
        }

        float frameTime
        {
            get
            {
                return 1 / frameRate;
            }
        }

        public override void NewFrameAvailable()
        {
            frameTimer.Reset();
            frameTimer.Start();

            // Without alterFPS, exactly one frame is captured per source frame while recording.
            if (alterFPS == false && recording)
            {
                CaptureFrame();
            }
        }

        void Update()
        {
            if (alterFPS && recording && bodySource != null)
            {
                timer -= Time.deltaTime;

                if (timer < 0)
                {
                    // Adding frameTime instead of resetting carries the leftover time into the
                    // next interval, so the average rate holds. Only one frame is captured per
                    // Update, however long the update took.
                    timer += frameTime;
                    CaptureFrame();
                }
            }
        }

        /// <summary>
        /// Copies the 25 joints into a new array so later source updates cannot change what was
        /// recorded. The source frame needs at least 25 entries.
        /// </summary>
        void CaptureFrame()
        {
            bodySource.GetLatestFrame(out bodyOrientationFrameBuffer);

            BodyOrientationFrame recordedFrame = new BodyOrientationFrame();
            recordedFrame.jointFrames = new JointFrame[25];
            Array.Copy(bodyOrientationFrameBuffer.jointFrames, recordedFrame.jointFrames, 25);
            recordedFrame.rootPosition = bodyOrientationFrameBuffer.rootPosition;

            if (ignoreJointsReferenceBody)
            {
                // The ignore flags are read at each capture, so changes to the reference body
                // during recording go into the clip.
                recordedFrame.ignoredJoints = ignoreJointsReferenceBody.GetIgnoredJoints();
            }
            else
            {
                recordedFrame.ignoredJoints = new bool[25];

                for (int i = 0; i < 25; i++)
                {
                    recordedFrame.ignoredJoints[i] = true;
                }
                recordedFrame.ignoredJoints[(int)JointType.WristRight] = false;
            }

            recordedFrame.isTracking = bodyOrientationFrameBuffer.isTracking;

            recordedFrame.quality = BodyOrientationFrameQuality.High;

            buffer.Add(recordedFrame);
        }

        public void StartRecording(string moveName)
        {
            StartRecording(moveName, null);
        }
        public void StartRecording(string moveName, ModelControllerFollow jointsFromBody)
        {
            // With alterFPS the clip takes the sampling rate; otherwise the sensor's 30 fps.
            currentlyRecording = new ClinicalMove();
            currentlyRecording.moveName = moveName;
            currentlyRecording.frameRate = alterFPS ? frameRate : 30f;
            ignoreJointsReferenceBody = jointsFromBody;
            currentlyRecording.clipQuality = BodyOrientationFrameQuality.High;

            recording = true;

            // This only warns; recording is still switched on.
            if (bodySource == null)
            {
                UnityEngine.Debug.LogWarning("Recording start requested but recorder has no source! It might not record any frames.");
            }
        }

        public void AbandonRecording()
        {
            recording = false;
            buffer.Clear();
            print("Abandoned recording");
        }

        public void StopRecording()
        {
            recording = false;
            // currentlyRecording must have been created by StartRecording. The buffer is copied to
            // an array before it is cleared.
            currentlyRecording.SetFrames(buffer.ToArray());
            buffer.Clear();
            currentlyRecording.moveNotes = "Recorded using Kinect on " + System.DateTime.Now.ToString("d.M.yyyy H:mm") + ".";
            print("Stopped recording, lenght:" + currentlyRecording.lenghtInFrames);
        }
    }
}
