/*
 * Keeps one shared set of deep-link values in static fields that any code can read or overwrite.
 */
using UnityEngine;


namespace MelveNex.Core.GlobalAppState
{
    public static class DeepLinkActivation
    {
        /// <summary>
        /// Each field is null until some code assigns it, so readers should expect null.
        /// </summary>
        public static string ProjectUri;
        public static string AnnotationId;
        public static string ViewBlockId;
        public static MelveNex.Core.Data.MelveNexContent.MelveNexSpace MelveNexSpace;
    }
}
