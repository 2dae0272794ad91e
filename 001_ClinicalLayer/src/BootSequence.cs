/*
 * Plays a boot log on a TextMeshPro: a random script from justTexts is typed line by line with
 * random delays, and only the most recent lines stay visible. A script under 35 lines ends in a
 * failure banner and then echoes typed keys forever; the static lastFailed flag makes the next run
 * accept only scripts of 35 lines or more. A long enough script ends with a graphics-mode line,
 * sets isBooted and destroys the object. Pressing J or using the context menu restarts the
 * sequence.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class BootSequence : MonoBehaviour
{
    public Camera cam;
    public RenderTexture rt;
    public TextMeshPro tmpro;

    public List<TextAsset> textAssets = new List<TextAsset>();
    public List<string> justTexts;
    public int maxLines = 5;
    public int maxLineLen = 50;
    public AnimationCurve randomSpread;
    public static bool lastFailed;
    public bool isBooted;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.J))
        {
            RunSequence();
        }
    }

    [ContextMenu("RunSequence")]
    public void RunSequence()
    {
        // A second run restarts the sequence instead of typing over the first.
        StopAllCoroutines();
        StartCoroutine(SequenceRunning());
    }

    IEnumerator SequenceRunning()
    {
        string text = "NOTEXT";

        // Random.Range with ints excludes the upper bound, so any entry of justTexts can be picked.
        text = justTexts[Random.Range(0, justTexts.Count)];
        // After a failure, this keeps redrawing within the same frame until a script of at least
        // 35 lines comes up.
        while (lastFailed && text.Split('\n').Length < 35)
        {
            Debug.Log("too short, get new bootscript");
            text = justTexts[Random.Range(0, justTexts.Count)];
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder("ES OS 7.93.2 Starting up ...\n\n");
        string[] lines = text.Split('\n');

        for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            var line = lines[lineIndex];
            var clipped = ClipStr(line, maxLineLen);

            sb.AppendLine(clipped);

            tmpro.text = sb.ToString();

            // Trimming happens after the text is shown, so each frame displays one line more than
            // remains. Removal starts at lineIndex maxLines + 1 (the seventh script line with the
            // default 5) and takes the two header lines first.
            RemoveExtraLines(sb, lineIndex);
            // randomSpread maps a uniform 0–1 value to the wait in seconds, so the curve's shape
            // sets how the delays are spread.
            var lineWait = randomSpread.Evaluate(Random.value);
            yield return new WaitForSeconds(lineWait);
        }

        // This uses the same 35-line threshold as the redraw loop, so a script that fails here is
        // avoided next time.
        if (lines.Length < 35)
        {
            lastFailed = true;

            // Throwing before catching fills in the stack trace, so ex's text appended below shows
            // the exception type and trace.
            try
            {
                throw new ScriptTooShortException();
            }
            catch (System.Exception ex)
            {
                sb.Append("");
                sb.Append(ex);
                sb.AppendLine();
                sb.AppendLine();

                sb.AppendLine("################################################################################");
                sb.AppendLine("############## BOOT FAILURE - PLEASE STEP AWAY FROM THE COMPUTER ###############");
                sb.AppendLine("################################################################################");
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine();

                tmpro.text = sb.ToString();
            }

            // This loop never exits: the coroutine stays here appending each frame's typed
            // characters, so isBooted stays false and the object is kept.
            while (true)
            {
                sb.Append(Input.inputString);
                tmpro.text = sb.ToString();
                yield return null;
            }
        }

        // Clearing the flag lets the next run pick any script again.
        lastFailed = false;

        sb.AppendLine();

        sb.AppendLine("SWAP TO GRAPHICS MODE");

        tmpro.text = sb.ToString();

        yield return new WaitForSeconds(0.2f);

        // The flag is set before the one-frame wait, so other code can read isBooted before
        // Destroy removes the object.
        isBooted = true;
        yield return null;
        Destroy(gameObject);
    }

    /// <summary>
    /// Cuts v to its first maxLineLen characters, e.g. a 60-character line with a limit of 50
    /// becomes 50 characters; shorter strings are returned unchanged.
    /// </summary>
    public static string ClipStr(string v, int maxLineLen)
    {
        if (v.Length > maxLineLen)
            return v.Substring(0, maxLineLen);
        return v;
    }

    void RemoveExtraLines(System.Text.StringBuilder sb, int i)
    {
        if (i > maxLines)
        {
            // If sb holds no newline, IndexOf returns -1 and Remove(0, 0) does nothing.
            var index = sb.ToString().IndexOf('\n');

            sb.Remove(0, index + 1);
        }
    }


}
