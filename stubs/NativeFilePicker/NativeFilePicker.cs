// Stand-in for yasirkula's NativeFilePicker (mobile file picker): a plain picker stand-in. No
// picker opens; the path the "user" picks comes from a static queue that typed input or a test
// fills beforehand (NativeFilePicker.EnqueueSelection). An empty queue means the user cancelled and
// the callback gets null, as the real picker does.
using System.Collections.Generic;

public static class NativeFilePicker
{
    public delegate void FilePickedCallback(string path);

    public enum Permission
    {
        Denied = 0,
        Granted = 1,
        ShouldAsk = 2
    }

    static readonly Queue<string> Selections = new Queue<string>();

    /// <summary>Queues the path the next pick returns (null for a cancelled pick).</summary>
    public static void EnqueueSelection(string path)
    {
        lock (Selections)
            Selections.Enqueue(path);
    }

    /// <summary>File types asked for by the last pick.</summary>
    public static string[] LastAllowedFileTypes { get; private set; }

    public static Permission PickFile(FilePickedCallback callback, params string[] allowedFileTypes)
    {
        LastAllowedFileTypes = allowedFileTypes;
        string path;
        lock (Selections)
            path = Selections.Count > 0 ? Selections.Dequeue() : null;
        callback?.Invoke(path);
        return Permission.Granted;
    }
}
