// Stand-in for Unity's UnityEngine.GUIUtility (UnityEngine.IMGUIModule): the clipboard, kept in memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
        public static int hotControl { get; set; }
        public static int keyboardControl { get; set; }
    }
}
