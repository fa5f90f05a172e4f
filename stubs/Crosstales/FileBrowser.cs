// Stand-in for Crosstales' File Browser (Crosstales.FB.FileBrowser): a plain dialog stand-in. No
// window opens; the paths the "user" picks come from a static queue that typed input or a test fills
// beforehand (FileBrowser.EnqueueSelection). Each open dialog takes one entry from the queue; an
// empty queue means the user cancelled (empty path / no paths).
using System.Collections.Generic;

namespace Crosstales.FB
{
    public class FileBrowser
    {
        static readonly Queue<string[]> Selections = new Queue<string[]>();

        public static FileBrowser Instance { get; } = new FileBrowser();

        /// <summary>Queues the path(s) the next dialog returns, as if the user picked them.</summary>
        public static void EnqueueSelection(params string[] paths)
        {
            lock (Selections)
                Selections.Enqueue(paths ?? new string[0]);
        }

        public static void ClearSelections()
        {
            lock (Selections)
                Selections.Clear();
        }

        /// <summary>Title and filters of the last dialog opened.</summary>
        public string LastTitle { get; private set; }
        public string[] LastExtensions { get; private set; }

        public string OpenSingleFile(params string[] extensions)
        {
            string[] picked = Open("Open file", extensions);
            return picked.Length > 0 ? picked[0] : string.Empty;
        }

        public string[] OpenFiles(string title, string directory, string defaultName, params string[] extensions)
        {
            return Open(title, extensions);
        }

        string[] Open(string title, string[] extensions)
        {
            LastTitle = title;
            LastExtensions = extensions;
            lock (Selections)
                return Selections.Count > 0 ? Selections.Dequeue() : new string[0];
        }
    }
}
