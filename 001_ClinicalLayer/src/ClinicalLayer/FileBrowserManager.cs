using System.Collections;
using System.IO;
using UnityEngine;

namespace ClinicalLayer
{
    /// <summary>
    /// Prompts for a file; the browser view answers with Choose or Cancel.
    /// </summary>
    public class FileBrowserManager : MonoBehaviour
    {
        public static FileBrowserManager instance;
        public bool lastCancelled;
        public FileInfo lastSelection;
        public string promptFolder;
        bool answered;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Ends when a file is chosen or the prompt is cancelled.
        /// </summary>
        public IEnumerator PromptForFile(string extension, bool saving, string defaultName, string folder)
        {
            promptFolder = folder;
            answered = false;
            while (!answered)
            {
                yield return null;
            }
        }

        /// <summary>
        /// A file name is taken within the prompt's folder.
        /// </summary>
        public void Choose(string fileName)
        {
            lastSelection = new FileInfo(Path.Combine(promptFolder, fileName));
            lastCancelled = false;
            answered = true;
        }

        public void Cancel()
        {
            lastCancelled = true;
            answered = true;
        }
    }
}
