/*
 * Manages a fixed pool of MoveRepeatTracker components that each follow one ClinicalMove against
 * the live body. Start wires every tracker to this recognizer and the live body, then deactivates
 * them all. Pressing Space reads saved moves from a subfolder of Utils.savedMovesFolder, and
 * AddMoveToTrack hands each one to the first inactive tracker. When a tracker reports a match
 * through Recognized, every tracker's frame counter restarts.
 */
using System.IO;
using ClinicalLayer;
using UnityEngine;

public class MoveRecognizer : MonoBehaviour {

    public MoveRepeatTracker[] trackers;
    public string gesturesFolder;
    public ModelControllerFollow liveBody;

    // Use this for initialization
    void Start ()
    {
	    // Trackers get their references before ResetMoves deactivates them.
	    for (int i = 0; i < trackers.Length; i++)
	    {
	        trackers[i].parentRecognizer = this;
	        trackers[i].liveBody = liveBody;
	    }

	    ResetMoves();
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if (Input.GetKeyDown(KeyCode.Space))
	    {
	        // Pressing Space reloads the whole folder each time. A move that is already tracked is
	        // matched by name, so a freshly read copy is not added again.
	        var fileArray = Directory.GetFiles(Utils.savedMovesFolder + "/" + gesturesFolder);

	        for (int i = 0; i < fileArray.Length; i++)
	        {
	            // Skips Unity .meta files; any path containing ".meta" is skipped.
	            if (fileArray[i].Contains(".meta")) continue;

	            print(fileArray[i]);
	            AddMoveToTrack(new ClinicalMove(File.ReadAllBytes(fileArray[i])));
	        }
	    }
	}

    private void ResetMoves()
    {
        for (int i = 0; i < trackers.Length; i++)
        {
            trackers[i].gameObject.SetActive(false);
        }
    }

    private void StopTrackingMove(ClinicalMove move)
    {
        for (int i = 0; i < trackers.Length; i++)
        {
            // Matches with ==, while AddMoveToTrack matches by moveName.
            if (trackers[i].currentlyTrackingMove == move)
            {
                trackers[i].gameObject.SetActive(false);
                print("Stopped tracking " + move.moveName + ".");
                return;
            }
        }
        Debug.LogWarning("Not tracking " + move.moveName + "!");
    }

    private void AddMoveToTrack(ClinicalMove move)
    {
        for (int i = 0; i < trackers.Length; i++)
        {
            // Only active trackers are checked, so an inactive tracker still holding a move does
            // not block it.
            if (trackers[i].gameObject.activeSelf && trackers[i].currentlyTrackingMove.moveName == move.moveName)
            {
                Debug.LogWarning("Already tracking " + move.moveName + "!");
                return;
            }
        }

        // The pool size caps how many moves are tracked at once.
        for (int i = 0; i < trackers.Length; i++)
        {
            if (!trackers[i].gameObject.activeSelf)
            {
                trackers[i].gameObject.SetActive(true);
                trackers[i].currentlyTrackingMove = move;
                trackers[i].StartTracking();
                print("Started tracking " + move.moveName + "!");
                return;
            }
        }

        Debug.LogWarning("Cannot track " + move.moveName + "! Already tracking max amount of moves. Stop tracking something else first");
    }

    public void Recognized(ClinicalMove currentlyTrackingMove)
    {
        print("Recognized " + currentlyTrackingMove.moveName + "!");

        // Every tracker's frame is reset, inactive ones and the recognizing one included.
        foreach (var tracker in trackers)
        {
            tracker.currentFrame = 0;
        }
    }
}
