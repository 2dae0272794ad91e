/*
 * Follows a user repeating a recorded ClinicalMove and scores how closely they match it. On each
 * Update while tracking, the latest user frame is compared with every frame of the move by mean
 * joint-direction angle, plus a penalty for distance from where progress is expected. The best
 * candidate becomes currentFrame, which also drives an attached MoveRepeater. Near the end of the
 * clip, CycleDone counts a repetition and notifies the parent recognizer. User frames collected
 * along the way feed CalculateLastRepeatError, which scores the whole repeat afterward and clears
 * them. Update does nothing until StartTracking or StartTrackingMove has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Windows.Kinect;
using System.Linq;
using System.Diagnostics;

namespace ClinicalLayer
{
    public class MoveRepeatTracker : BodyOrientationUtilizer
    {
        /// <summary>
        /// Changed only by Awake, StartTracking and StopTracking; Update returns at once while it
        /// is false.
        /// </summary>
        public bool trackingActive
        {
            get;
            private set;
        }
        public BodyOrientationProvider bodySource;
        public ClinicalMove currentlyTrackingMove;
        BodyOrientationFrame bodyOrientationFrameBuffer;
        public MoveRepeater attachedRepeater;
        private int cyclesCompleted;

        /// <summary>
        /// Ignore flags of the move frame at currentFrame. GetTotalPoseError skips joints by them
        /// only when updating visuals.
        /// </summary>
        private bool[] currentFrameIgnoredStates;

        /// <summary>
        /// For each move frame, holds the final error from the last time that frame won the search.
        /// CycleDone averages it, and StartTracking sizes it.
        /// </summary>
        private float[] frameScores;
        public bool trackingAcquired;

        /// <summary>
        /// offset between measured angle error and score, used for calculating final frame score
        /// </summary>
        public float maxError = 30f;

        /// <summary>
        /// A fractional frame position; the setter rounds it for the repeater.
        /// </summary>
        private float m_currentFrame;

        public GameObject trackingIndicator;
        public Text lastCyclePointsText;
        public Text currentCycleNumberText;
        public HeatGraphNewUI heatGraph;
        public HeatGraphNewUI lastRepeatScoringHeatMap;
        /// <summary>
        /// A copy of each user frame received since the last CalculateLastRepeatError.
        /// </summary>
        List<BodyOrientationFrame> lastRepeatUserFrames = new List<BodyOrientationFrame>();
        /// <summary>
        /// Smoothed advance in frames per update, eased toward the winning candidate's distance. It
        /// is zeroed when tracking is lost and at the start of a cooldown.
        /// </summary>
        public float currentSpeed
        {
            get;
            private set;
        }
        [HideInInspector]
        public MoveRecognizer parentRecognizer;
        public ModelControllerFollow liveBody;
        public ModelControllerFollow referenceBody;
        public float currentFrame
        {
            get
            {
                return m_currentFrame;
            }
            // Pushes the rounded frame to the repeater, so the reference body shows the matched
            // frame.
            set
            {
                m_currentFrame = value;

                if (attachedRepeater)
                {
                    attachedRepeater.SetFrame(Mathf.RoundToInt(value));
                }
            }
        }

        bool justGotNewFrame;

        public float moveProgressNormalized
        {
            get
            {
                // For example, frame 45 of a 90-frame clip gives 0.5.
                return currentFrame / currentClipLenght;
            }
        }

        int currentClipLenght
        {
            get
            {
                return currentlyTrackingMove.lenghtInFrames;
            }
        }

        float lastFrame;
        float lastProgressNormalized;

        public float frameProgressDelta
        {
            // lastFrame is the value from the start of this Update. After a wrap it is lowered by
            // the clip length, so the delta stays positive. For example, with a 90-frame clip,
            // lastFrame 88 becomes -2; with currentFrame at 0 the delta is 2.
            get
            {
                return currentFrame - lastFrame;
            }
        }

        public float normalizedProgressDelta
        {
            get
            {
                return moveProgressNormalized - lastProgressNormalized;
            }
        }

        /// <summary>
        /// Set by CycleDone and cleared in LateUpdate, so it reads true only for the rest of the
        /// frame in which the cycle finished.
        /// </summary>
        public bool completedCycleThisFrame;
        /// <summary>
        /// When set, CycleDone zeroes the speed and ignores further cycle ends for 0.5 s.
        /// </summary>
        public bool usePurkkaCooldown;
        public Action onPurkkaCoolDown;

        void Awake()
        {
            trackingActive = false;
        }

        /// <summary>
        /// Falls back to any sensor found in the scene. The repeater is taken from the reference
        /// body when none is attached.
        /// </summary>
        void Start()
        {
            if (bodySource == null)
            {
                UnityEngine.Debug.Log(this + ": no body source set, attempting to find and set to a KinectBodyOrientationSensor.");

                bodySource = FindObjectOfType<KinectBodyOrientationSensor>();
            }

            SubscribeTo(bodySource);

            if (referenceBody && !attachedRepeater)
            {
                attachedRepeater = referenceBody.GetComponent<MoveRepeater>();
            }

            if (lastCyclePointsText)
            {
                lastCyclePointsText.gameObject.SetActive(false);
            }
        }

        [ContextMenu("Resub")]
        void Resub()
        {
            SubscribeTo(bodySource);
        }

        public override void NewFrameAvailable()
        {
            bodySource.GetLatestFrame(out bodyOrientationFrameBuffer);
            justGotNewFrame = true;
        }

        void Update()
        {
            if (!trackingActive) return;

            // While no user is tracked, nothing advances, the indicator turns red and no user
            // frame is stored.
            if (bodyOrientationFrameBuffer.isTracking == false)
            {
                SetTrackingAcquired(false);
                return;
            }

            currentFrameIgnoredStates = currentlyTrackingMove.GetFrame((int)currentFrame).ignoredJoints;

            if (referenceBody)
            {
                referenceBody.SetIgnoredJoints(currentlyTrackingMove.GetFrame(Mathf.RoundToInt(currentFrame)).ignoredJoints, true);
            }

            if (liveBody)
            {
                liveBody.SetIgnoredJoints(currentlyTrackingMove.GetFrame(Mathf.RoundToInt(currentFrame)).ignoredJoints, true);
            }

            // These are stored before the search, so the delta properties measure this update's
            // advance.
            lastFrame = currentFrame;
            lastProgressNormalized = moveProgressNormalized;


            CandidateComparisonFrame winnerFrame = new CandidateComparisonFrame();
            // Starts above any realistic error, so the first candidate always replaces it.
            winnerFrame.finalCalculatedError = 10000;

            //find best total error among moves in a specified range around the middle.

            //range modifier based on keeping frame rate jitter smooth

            float shiftCenter = currentFrame + currentSpeed + 1f;
            // The expected frame is current + speed + 1. Past the last frame it wraps by the clip
            // length, or resets to 0 if the clip is shorter than three times the speed. For
            // example, with a 90-frame clip, frame 88 and speed 2: 91 > 89, so the center becomes
            // 1.
            if (shiftCenter > currentClipLenght - 1)
            {
                if (currentClipLenght < (currentSpeed * 3))
                {
                    shiftCenter = 0;
                }
                else
                {
                    shiftCenter -= currentClipLenght;
                }
            }

            float[] potentialFrameHeatMap = new float[currentClipLenght];

            for (int frameNum = 0; frameNum < currentClipLenght; frameNum++)
            {
                CandidateComparisonFrame candidate = new CandidateComparisonFrame();
                candidate.comparedToFrameNum = frameNum;
                candidate.distance = frameNum - currentFrame;
                candidate.rawAngleError = GetTotalPoseError(bodyOrientationFrameBuffer, frameNum, true);
                candidate.distancePenaltyMultiplier = 1;

                // Every earlier frame has a negative distance, which is always below 0.7 × length,
                // so all frames behind the current one get a fivefold penalty that discourages
                // backward jumps.
                if (frameNum < currentFrame && candidate.distance < 0.7f * currentClipLenght)
                {
                    candidate.distancePenaltyMultiplier = 5;
                }

                // Adds frames of distance to degrees of angle. For example, 8° raw error on frame
                // 40 with the center at 42 and the current frame at 43 gives 8 + 2 × 5 = 18.
                candidate.distancePenalty = Math.Abs(frameNum - shiftCenter);

                candidate.distancePenalty *= candidate.distancePenaltyMultiplier;

                candidate.finalCalculatedError = candidate.rawAngleError + candidate.distancePenalty;

                // Error 0 maps to 1. An error of maxError × 3.33 (99.9 with 30) maps to 0, and
                // larger errors go negative.
                potentialFrameHeatMap[frameNum] = 1 - (candidate.finalCalculatedError / (maxError * 3.33f));

                if (candidate.finalCalculatedError < winnerFrame.finalCalculatedError)
                {
                    winnerFrame = candidate;
                }
            }

            if (heatGraph)
            {
                heatGraph.UpdateHeatMap(potentialFrameHeatMap);
                heatGraph.UpdateMarkers(currentFrame / currentClipLenght, shiftCenter / currentClipLenght);
            }


            // Acceptance looks at the raw angle only, not the penalty. The speed eases at
            // deltaTime × 5, about 0.083 of the gap per update at 60 fps.
            if (winnerFrame.rawAngleError < maxError)
            {
                currentFrame = winnerFrame.comparedToFrameNum;
                SetTrackingAcquired(true);
                frameScores[winnerFrame.comparedToFrameNum] = winnerFrame.finalCalculatedError;
                float pushFactor = 5f;
                currentSpeed = Mathf.Lerp(currentSpeed, winnerFrame.distance, Time.deltaTime * pushFactor);
            }
            else
            {
                SetTrackingAcquired(false);
                currentSpeed = 0;
            }

            // For example, with a 90-frame clip and speed 2, the cycle ends once currentFrame
            // passes 80. At speed 0 the threshold equals the clip length, which a frame index
            // cannot exceed, so a stalled user never completes a cycle.
            if (currentFrame > currentClipLenght - currentSpeed * 5)
            {
                CycleDone();
            }


            if (justGotNewFrame)
            {
                // Frames are stored only once per received frame, so updates between frames add no
                // duplicates; CalculateLastRepeatError uses them. The joint array is copied, as the
                // source overwrites its buffer in place.
                BodyOrientationFrame userFrame = bodyOrientationFrameBuffer;
                userFrame.jointFrames = new JointFrame[25];
                Array.Copy(bodyOrientationFrameBuffer.jointFrames, userFrame.jointFrames, 25);
                lastRepeatUserFrames.Add(userFrame);
            }

            // Early returns above leave this set, so the next update that gets this far still
            // stores the frame.
            justGotNewFrame = false;
        }

        void LateUpdate()
        {
            completedCycleThisFrame = false;
        }

        /// <summary>
        /// Acts only on a change, tweening the indicator to green or red over 0.1 s.
        /// </summary>
        void SetTrackingAcquired(bool val)
        {
            if (val == trackingAcquired) return;

            trackingAcquired = val;

            if (!trackingIndicator) return;


            Color col = Color.red;

            if (val == true)
            {
                col = Color.green;
            }

            iTween.ColorTo(trackingIndicator, col, 0.1f);
        }

        /// <summary>
        /// For each reference frame, takes the closest user frame from the last repeat. The average
        /// is over the clip's frames, and the user frames are cleared afterward.
        /// </summary>
        public RepeatScore CalculateLastRepeatError()
        {
            // Costs clip length × stored frames pose comparisons. With no stored frames, every
            // entry stays at 100000.
            RepeatScore score = new RepeatScore();
            score.frameSpecificDeviationAngles = new float[currentlyTrackingMove.lenghtInFrames];
            float lastRepeatError = 0;
            float[] frameHeatValues = new float[currentlyTrackingMove.lenghtInFrames];

            Stopwatch sw = Stopwatch.StartNew();
            for (int i = 0; i < currentlyTrackingMove.lenghtInFrames; i++)
            {
                sw.Reset();
                sw.Start();
                float minError = 100000;
                for (int u = 0; u < lastRepeatUserFrames.Count; u++)
                {
                    float err = GetTotalPoseError(lastRepeatUserFrames[u], i, false);

                    if (err < minError)
                    {
                        minError = err;
                    }
                }
                sw.Stop();
                score.frameSpecificDeviationAngles[i] = (minError);
                lastRepeatError += minError;


                // Error 0 maps to 1 and 16.65° maps to 0.
                frameHeatValues[i] = 1 - (minError / (16.65f));
            }

            score.avgDeviationAngle = (lastRepeatError / currentlyTrackingMove.lenghtInFrames);

            if (lastRepeatScoringHeatMap)
            {
                lastRepeatScoringHeatMap.CreateGraph(currentlyTrackingMove.lenghtInFrames);
                lastRepeatScoringHeatMap.UpdateHeatMap(frameHeatValues);
            }

            print("REMEMBER TO FLUSH USER FRAMES");
            lastRepeatUserFrames.Clear();
            return score;
        }

        /// <summary>
        /// Returns the mean angle in degrees between user and reference joint directions, with
        /// SpineBase excluded. Ignored joints are skipped only when updateVisual is set, so repeat
        /// scoring counts every joint.
        /// </summary>
        float GetTotalPoseError(BodyOrientationFrame comparePose, int referenceFrameNum, bool updateVisual)
        {
            float totalPoseError = 0;
            int jointCount = 0;
            float[] visCompliance = null;
            if (updateVisual)
            {
                visCompliance = new float[25];
            }

            for (JointType curr = JointType.SpineBase; (int)curr < 25; curr++)
            {
                if (curr == JointType.SpineBase)
                {
                    continue;
                }

                if (updateVisual && currentFrameIgnoredStates != null && currentFrameIgnoredStates[(int)curr] == true)
                {
                    visCompliance[(int)curr] = -501;
                    continue;
                }

                Vector3 userV = GetJointDirectionVector(comparePose, curr);
                Vector3 refV = GetJointDirectionVector(currentlyTrackingMove.GetFrame(referenceFrameNum), curr);

                float angleErrorBetweenJoints = Vector3.Angle(userV, refV);

                if (updateVisual)
                {
                    // 1 at 0° and 0 at twice maxError (60° with the default of 30).
                    visCompliance[(int)curr] = 1 - ((angleErrorBetweenJoints) / (maxError * 2));
                }

                totalPoseError += angleErrorBetweenJoints;
                jointCount++;

            }

            // Only the candidate at the truncated currentFrame updates the displays, so they
            // refresh once per Update.
            if (updateVisual == true && liveBody && referenceFrameNum == (int)currentFrame)
            {
                if (liveBody.GetComponent<VertexColorJointHighlighter>())
                    liveBody.GetComponent<VertexColorJointHighlighter>().DisplayJointCompliance(visCompliance);
                if (liveBody.GetComponent<JointHighlightMeshManager>())
                    liveBody.GetComponent<JointHighlightMeshManager>().DisplayJointCompliance(visCompliance);

                FindObjectOfType<JointComplianceBars>().DisplayJointCompliance(visCompliance);
            }

            return totalPoseError / jointCount;
        }

        /// <summary>
        /// Picks one local axis per joint group: up for the spine, neck and head, down for knees
        /// and ankles, and left or right for each side's hip, shoulder, elbow and wrist. Any other
        /// type returns a constant forward, which always compares as 0° but still counts toward the
        /// mean.
        /// </summary>
        Vector3 GetJointDirectionVector(BodyOrientationFrame orientationFrame, JointType childType)
        {
            Quaternion rot = orientationFrame.jointFrames[(int)childType].jointRotLocal;

            if (childType == JointType.SpineMid || childType == JointType.SpineShoulder || childType == JointType.Neck || childType == JointType.Head)
            {
                return Utils.GetUpVector(rot);
            }
            else if (childType == JointType.KneeLeft || childType == JointType.AnkleLeft || childType == JointType.KneeRight || childType == JointType.AnkleRight)
            {
                return Utils.GetDownVector(rot);
            }
            else if (childType == JointType.HipLeft || childType == JointType.ShoulderLeft || childType == JointType.ElbowLeft || childType == JointType.WristLeft)
            {
                return Utils.GetLeftVector(rot);
            }
            else if (childType == JointType.HipRight || childType == JointType.ShoulderRight || childType == JointType.ElbowRight || childType == JointType.WristRight)
            {
                return Utils.GetRightVector(rot);
            }

            return Vector3.forward;
        }

        bool coolDown;

        /// <summary>
        /// During a cooldown this returns without resetting anything. The average covers the whole
        /// clip, including frames that never won and so still hold older scores or 0.
        /// </summary>
        void CycleDone()
        {
            if (coolDown == true) return;

            print("Cycle done, cycles done before:" + cyclesCompleted);
            cyclesCompleted++;

            if (currentCycleNumberText)
            {
                currentCycleNumberText.text = "Cycles competed: " + cyclesCompleted;
            }

            float sum = 0;
            int count = 0;
            float avgScore = 0;

            for (int a = 0; a < currentClipLenght; a++)
            {
                sum += frameScores[a];
                count++;
            }

            avgScore = sum / count;

            if (lastCyclePointsText)
            {
                lastCyclePointsText.text = "p:" + Math.Round(avgScore, 2) + " count:" + count + "l:" + currentClipLenght;
            }

            // lastFrame and lastProgressNormalized move back by one clip, so the deltas stay
            // continuous across the wrap.
            currentFrame = 0;
            lastFrame -= currentClipLenght;
            lastProgressNormalized--;

            if (parentRecognizer)
            {
                parentRecognizer.Recognized(currentlyTrackingMove);
            }

            completedCycleThisFrame = true;

            if (usePurkkaCooldown)
            {
                currentSpeed = 0;
                StartCoroutine(CoolDown());
            }
        }

        /// <summary>
        /// Blocks CycleDone for 0.5 s.
        /// </summary>
        IEnumerator CoolDown()
        {
            coolDown = true;

            yield return new WaitForSeconds(0.5f);
            coolDown = false;
        }

        public void StartTrackingMove(ClinicalMove moveToTrack)
        {
            currentlyTrackingMove = moveToTrack;
            StartTracking();
        }

        /// <summary>
        /// With a repeater attached, this needs a move loaded on it and then replaces
        /// currentlyTrackingMove with that move. maxError is read from the move set before that
        /// replacement.
        /// </summary>
        public void StartTracking()
        {
            print("orientationframes null CHECK REMOVED");

            if (attachedRepeater != null)
            {
                if (attachedRepeater.currentlyPlayingBack == null)
                {
                    print(this.GetType() + ": no move loaded!");
                    return;
                }

            }

            currentFrame = 0;

            maxError = currentlyTrackingMove.angleComparingStrictness;
            if (attachedRepeater)
            {
                currentlyTrackingMove = attachedRepeater.currentlyPlayingBack;
                attachedRepeater.currentPlayBackMode = PlayBackMode.Manual;
                attachedRepeater.SetFrame(0);
                attachedRepeater.Play();
            }

            // Sized from the final move, which is the one Update indexes.
            frameScores = new float[currentlyTrackingMove.lenghtInFrames];
            cyclesCompleted = 0;

            trackingActive = true;
            if (lastCyclePointsText)
            {
                lastCyclePointsText.gameObject.SetActive(true);
            }

            if (currentCycleNumberText)
            {
                currentCycleNumberText.gameObject.SetActive(true);
            }


            if (heatGraph)
            {
                heatGraph.CreateGraph(currentlyTrackingMove.lenghtInFrames);
            }

            if (currentCycleNumberText)
            {
                currentCycleNumberText.text = "Cycles competed: 0";
            }
        }

        /// <summary>
        /// Resets the vertex highlighter to -501 on all 25 joints. Stored user frames are kept.
        /// </summary>
        public void StopTracking()
        {
            trackingActive = false;

            if (lastCyclePointsText)
            {
                lastCyclePointsText.gameObject.SetActive(false);
            }

            if (currentCycleNumberText)
            {
                currentCycleNumberText.gameObject.SetActive(false);
            }

            if (heatGraph)
            {
                heatGraph.DestroyGraph();
            }

            if (liveBody && liveBody.GetComponent<VertexColorJointHighlighter>())
            {
                liveBody.GetComponent<VertexColorJointHighlighter>().DisplayJointCompliance(Enumerable.ToArray(Enumerable.Repeat(-501f, 25)));
            }
        }
    }
}
