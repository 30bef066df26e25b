/*
 * Wraps the Crosstales FileBrowser dialogs behind a single scene-wide instance. Each public method
 * builds an extension filter from a FileType and shows a native open, save or folder dialog.
 * Unless the result is empty, it then stores the given callback as the event's only handler and
 * invokes it with the chosen path or paths.
 */
using Crosstales.FB.Demo.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace Crosstales.FB.Demo
{
    /// <summary>Filemanager for file dialogs with several examples (used in demo scenes only).</summary>
    public class FileManager : MonoBehaviour
    {
        public static FileManager Instance { get; private set; }

        /// <summary>
        /// The first instance to wake becomes Instance. Any later one removes only this component
        /// and leaves its GameObject in place.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        #region Public methods

        public void OpenFile(FileType fileType, Action<string> output)
        {
            string path = FileBrowser.OpenSingleFile("Open Files", string.Empty, TypeToString(fileType));
            // An empty path means the dialog was cancelled, so the callback is neither stored nor
            // called.
            if (path.Length == 0)
                return;
            // Assigning the event from inside the class replaces every earlier subscriber, so only
            // this call's output receives the path until a later call swaps it out.
            FilePath = output;
            FilePath(path);
        }

        /// <summary>
        /// Same as the overload above, but the dialog starts in folderPath instead of an empty
        /// location.
        /// </summary>
        public void OpenFile(FileType fileType, Action<string> output, string folderPath)
        {
            string path = FileBrowser.OpenSingleFile("Open Files", folderPath, TypeToString(fileType));
            if (path.Length == 0)
                return;
            FilePath = output;
            FilePath(path);
        }

        public void OpenFiles(FileType fileType, Action<string[]> output)
        {
            string[] paths = FileBrowser.OpenFiles("Open Files", string.Empty, TypeToString(fileType));
            // No selection yields an empty array, which returns without replacing the FilesPath
            // handler.
            if (paths.Length == 0)
                return;
            FilesPath = output;
            FilesPath?.Invoke(paths);
        }

        public void SaveFile(FileType fileType, Action<string> output)
        {
            // "MySaveFile" is the file name suggested in the save dialog.
            string savePath = FileBrowser.SaveFile("Save File", string.Empty, "MySaveFile", TypeToString(fileType));
            if (savePath.Length == 0)
                return;
            FilePath = output;
            FilePath(savePath);
        }

        public void OpenFolder(Action<string> output, string folderPath)
        {
            string path = FileBrowser.OpenSingleFolder("Open Folder", folderPath);
            if (path.Length == 0)
                return;
            FilePath = output;
            FilePath(path);
        }

        #endregion

        /// <summary>
        /// Returns filter arrays, not strings. For example, FileType.image_video yields one filter
        /// accepting png, jpg, jpeg and mp4, so images and videos are listed together.
        /// </summary>
        private ExtensionFilter[] TypeToString(FileType fileType)
        {
            ExtensionFilter[] filter = new ExtensionFilter[1];

            switch (fileType)
            {
                case FileType.image:
                    filter = new[] { new ExtensionFilter("Image Files", "png", "jpg", "jpeg") };
                    break;
                case FileType.video:
                    filter = new[] { new ExtensionFilter("Video Files", "mp4") };
                    break;
                case FileType.image_video:
                    filter = new[] { new ExtensionFilter("Image & Video Files", "png", "jpg", "jpeg", "mp4") };
                    break;
                case FileType.audio:
                    filter = new[] { new ExtensionFilter("Audio Files", "mp3") };
                    break;
            }

            return filter;
        }

        /// <summary>
        /// Both events start with an empty delegate, so invoking them directly never hits a null
        /// handler.
        /// </summary>
        public event Action<string> FilePath = delegate { };
        public event Action<string[]> FilesPath = delegate { };
    }
}
