/*
 * Shows a file prompt for a move file when the scene starts and again whenever Escape is pressed.
 * If the prompt is cancelled the current scene is reloaded; otherwise the chosen file is read as
 * JSON into a move that the tracker starts following.
 */
using UnityEngine;
using System.Collections;
using System.IO;

namespace ClinicalLayer
{
    public class MoveSelectorExample : MonoBehaviour
    {
        public MoveRepeatTracker tracker;
        bool picking;

        void Start()
        {
            StartCoroutine(MoveSelecting());
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape)) StartCoroutine(MoveSelecting());
        }
        IEnumerator MoveSelecting()
        {
            picking = true;
            // Yielding on the nested coroutine suspends this one until the prompt is answered, so
            // lastCancelled and lastSelection are read only after that.
            yield return StartCoroutine(FileBrowserManager.instance.PromptForFile(".clinicalMove", false, "newfile", ""));
            if (FileBrowserManager.instance.lastCancelled)
            {
                Application.LoadLevel(Application.loadedLevel);
                yield break;
            }
            picking = false;

            tracker.StartTrackingMove(ClinicalMove.CreateFromJson(File.ReadAllText(FileBrowserManager.instance.lastSelection.FullName)));

        }

    }
}
