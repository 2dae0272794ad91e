/*
 * Plays back a ClinicalMove as a frame source. While playing, Update advances a time counter and
 * converts it to a frame index at the clip's frame rate. Each index change notifies subscribers,
 * who fetch that frame with GetLatestFrame. Clips arrive directly through SetMoveToPlay or from
 * disk through LoadClip's coroutine. The playback mode sets the looping: Automatic and Manual wrap
 * to the start, and EditPreview loops within the cutting tool's active range and reports progress
 * to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;
using Windows.Kinect;
using System;
using System.Linq;

namespace ClinicalLayer
{
    //Plays an animation
	//Also can tell what it's doing right now
    public class MoveRepeater : BodyOrientationProvider
    {
		public PlayBackMode currentPlayBackMode = PlayBackMode.Automatic; //mostly redundant

		private int m_currentFrameNumber;

		public ClinicalMove currentlyPlayingBack {get; private set; }

		public int currentFrameNumber
        {
            get
            {
                return m_currentFrameNumber;
            }
            private set
            {
				// Setting the current index does nothing, so subscribers hear only about real
				// changes. Only indices above the last frame are rejected.
				if (value == m_currentFrameNumber)
                    return;
				else if (currentlyPlayingBack == null)
                {
					Debug.LogWarning(this + ": Nothing playing!");
                    return;
                }
				else if (value > currentlyPlayingBack.lenghtInFrames-1)
                {
                    Debug.LogWarning("Attempted to set frame number out of bounds");
                    return;
                }

                m_currentFrameNumber = value;
                NotifySubscribersAboutNewFrame();
            }
        }

		//for trimming
        private float currentTime;

		private float m_frameRate = 30;
		public float frameRate
		{
			get
			{
				return m_frameRate;
			}
			set
			{
				// Rescaling keeps the frame position. At 30 fps, 2 s is frame 60; switching to 60
				// fps sets the time to 1 s, which is still frame 60.
				currentTime *= m_frameRate / value; //scale time
				m_frameRate = value;
			}
		}

		private float frameTime
		{
			get
			{
				return 1f/frameRate;
			}
		}

		//used for (but not only for) synchronous playback
        private float timer;
        public bool playing = false;

        public string juryRigClip = "kadetheiluu.clinicalMove";

		public bool juryRig;

		private BodyOrientationFrame buffer;
		private string clipToLoadPath;

		[HideInInspector]
		public float clipLoadProgress=0;

		private void Start()
		{
			if (juryRig)
			{
				JuryRig ();
			}
		}

		[ContextMenu("Jury rig")]
		/// Jury rig.
		/// juryrig loads the default animation into the repeater
		/// have a ModelControllerFollow on it's own -> set the mode to recording.
		void JuryRig()
		{
			SetMoveToPlay (ClinicalMove.CreateFromJson (File.ReadAllText (Utils.appFilesPath + "/" + juryRigClip)));
			if (GetComponent<ModelControllerFollow> ()) {
				print ("juryrigging played clip");
				if (GetComponent<ModelControllerFollow> ())
				{
					GetComponent<ModelControllerFollow> ().currentFollowMode = FollowMode.Recording;
				}
			}
			Play ();
		}
			

		public void SetMoveToPlay(ClinicalMove move)
        {
			//if two clips would share the same recordings this would be a horrible thing...
			currentlyPlayingBack = move;
            SetFrame(0);
            frameRate = move.frameRate;
        }

		public void LoadClip(string fileName)
		{

			print("Clip loading path:\n"+fileName);
			Stop();
			// Cleared so Update does nothing until the coroutine sets a new move.
			currentlyPlayingBack = null;
			clipToLoadPath = fileName;
			// Started by name; LoadClipAsync reads clipToLoadPath when it runs.
			StartCoroutine ("LoadClipAsync");
		}


        public void SetFrame(int frame)
        {
            currentFrameNumber = frame;
            if (currentlyPlayingBack != null)
            {
                currentTime = frame / frameRate;
            }
            else
            {
                currentTime = 0;
            }
        }

        public void SetTime(float time)
        {
            currentTime = time;
            currentFrameNumber = Mathf.FloorToInt(time * frameRate);
        }

        public void Play()
        {
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            SetFrame(0);
        }

        //load anim file from an array of bytes
        IEnumerator LoadClipAsync()
        {
			string filePath = Utils.GetFilePathPrefixForWWW() + clipToLoadPath;
			// Spaces are percent-encoded because WWW takes the path as a URL.
			filePath = filePath.Replace (" ", "%20");

			print (name + ": Loading clip from path:" + filePath + " asynchronously");

			using WWW asyncLoader = new WWW (filePath);

			// Yields once per Unity frame and reports progress from 0 to 1 in clipLoadProgress.
			while(!asyncLoader.isDone)
			{
				
				clipLoadProgress = asyncLoader.progress;
                print("loading WWW... "+clipLoadProgress*100+"%");
				yield return null;
			}
			clipLoadProgress = 1f;
			if (!string.IsNullOrEmpty (asyncLoader.error))
			{
				Debug.LogError (name + ": Could not load clip: " + asyncLoader.error);
				yield break;
			}
			print (name + ": Loading WWW done, now deserializing");

			// A path containing ".move" is decoded with the byte constructor. Any other path only
			// logs an error and still reaches Play with no move set.
			bool isNewFormat = clipToLoadPath.Contains (".move");
			print ("is new format:" + isNewFormat);
			
			if (isNewFormat) 
			{
				SetMoveToPlay (new ClinicalMove (asyncLoader.bytes));
			} 
			else 
			{
				Debug.LogError ("Support for this old crap is gone!");
			}

			print (name + ": Deserializing done, clip loaded");
			Play ();
		}

        public override void GetLatestFrame(out BodyOrientationFrame returnbuffer)
        {
            returnbuffer = currentlyPlayingBack.GetFrame(currentFrameNumber);
        }

        void Update()
        {
			// A move with an empty name is treated as no move.
			if (currentlyPlayingBack == null || currentlyPlayingBack.moveName == "")
            {
                return; //to not break shit at start
            }
			if (currentPlayBackMode == PlayBackMode.Automatic|| currentPlayBackMode == PlayBackMode.EditPreview)
			{
				if (playing)
				{
					currentTime += Time.deltaTime;
					// Example: at 30 fps, 1.05 s floors to frame 31. The clamp holds the index at
					// the last frame until the wrap check below.
					if (Mathf.FloorToInt(currentTime * frameRate) != currentFrameNumber)
					{
						currentFrameNumber = Mathf.Clamp(Mathf.FloorToInt(currentTime * frameRate), 0,currentlyPlayingBack.lenghtInFrames-1);
					}
				}
			}
			if (currentPlayBackMode == PlayBackMode.Automatic || currentPlayBackMode == PlayBackMode.Manual)
			{
				// Wraps once the time passes the clip length; for example, 90 frames at 30 fps
				// wrap after 3 s. In Manual mode the time does not advance here, but this check
				// still runs.
				if (currentTime > currentlyPlayingBack.lenghtInFrames / frameRate)
				{
					SetTime(0);
					return;
				}
			} 
			else if (currentPlayBackMode == PlayBackMode.EditPreview)
			{
				// Jumps back to the start of the cut range when its end is reached. The tick then
				// gets the playhead as a 0 to 1 fraction of the whole clip.
				if (currentFrameNumber >= ClinicalMovePropertiesControl.instance.cuttingTool.activeEndFrame)
				{
					SetFrame ((int)ClinicalMovePropertiesControl.instance.cuttingTool.activeStartFrame);
				}
				ClinicalMovePropertiesControl.instance.cuttingTool.PlayingTick (currentTime * frameRate / currentlyPlayingBack.lenghtInFrames);
			}
        }
    }
}
