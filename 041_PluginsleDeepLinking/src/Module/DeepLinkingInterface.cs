using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Branch;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.RemoteContent;
using Newtonsoft.Json;
using Plugins.leDeepLinking.AppState;
using UnityEngine;

namespace Plugins.leDeepLinking.Module
{
    /// <summary>
    /// Creates deep links through Branch.io and carries out the ones the app is opened with. A link
    /// holds its actions as link data under keys starting with LEAction; they run in alphabetical
    /// order: guest login fallback, space load, access request, zoom to a view.
    /// </summary>
    internal static class DeepLinkingInterface
    {
        /// <summary>
        /// Link data key of a link's expiry, in seconds since the Unix epoch; 0 or absent never
        /// expires.
        /// </summary>
        private const string ExpirationKey = "expiration";

        private static bool _started;

        public static Dictionary<string, Func<Task>> PossibleActions
        {
            get => Actions.PossibleActions ??= new Dictionary<string, Func<Task>>();
            set => Actions.PossibleActions = value;
        }

        /// <summary>
        /// Listens for links the app is opened with while it runs, and carries out the link it was
        /// started with, if any. Only the first call does anything.
        /// </summary>
        public static void Start()
        {
            if (_started)
            {
                return;
            }
            _started = true;

            Application.deepLinkActivated += DoDeepLinkActions;
            if (!string.IsNullOrEmpty(Application.absoluteURL))
            {
                DoDeepLinkActions(Application.absoluteURL);
            }
        }

        public static async Task<string> CreateDeepLink(SpaceMetaData projectMeta)
        {
            return await CreateDeepLink(SpaceActions(projectMeta.SpaceId), 0);
        }

        public static async Task<string> CreateDeepLink(AnnotationViewBlock view)
        {
            return await CreateDeepLink(ViewActions(view), 0);
        }

        /// <summary>
        /// Creates a link that opens the space and expires after the given number of days (0 never
        /// expires).
        /// </summary>
        public static async Task<string> CreateDeepLink(SpaceMetaData projectMeta, int daysUntilExpiration)
        {
            return await CreateDeepLink(SpaceActions(projectMeta.SpaceId), daysUntilExpiration);
        }

        /// <summary>
        /// Creates a link that opens the view's space and zooms to the view, expiring after the
        /// given number of days (0 never expires).
        /// </summary>
        public static async Task<string> CreateDeepLink(AnnotationViewBlock view, int daysUntilExpiration)
        {
            return await CreateDeepLink(ViewActions(view), daysUntilExpiration);
        }

        public static async Task<byte[]> CreateQRCode(string url)
        {
            return await BranchService.QRCode(url);
        }

        /// <summary>
        /// Reads the link's data from Branch.io and runs its actions. An expired link runs
        /// nothing.
        /// </summary>
        public static async void DoDeepLinkActions(string deepLink)
        {
            if (string.IsNullOrWhiteSpace(deepLink))
            {
                Debug.LogWarning("Deep link is empty.");
                return;
            }

            string response = await BranchService.LinkData(JsonConvert.SerializeObject(new ContentForPostAttribution(deepLink.Trim())));
            Dictionary<string, string> linkData = BranchAPIParsing.LinkData(response);

            if (linkData.TryGetValue(ExpirationKey, out string expiration)
                && ulong.TryParse(expiration, out ulong expirationSeconds)
                && expirationSeconds != 0
                && DateTime.UtcNow > DateTime.UnixEpoch.AddSeconds(expirationSeconds))
            {
                Debug.LogWarning("Deep link has expired.");
                return;
            }

            DeepLinkActivation.Instance = new DeepLinkActivation();
            Actions.DoActions(BranchAPIParsing.Actions(linkData));
        }

        private static List<string> SpaceActions(string spaceId)
        {
            return new List<string>
            {
                "FallbackToGuestViewerLogin",
                $"LoadProject,{spaceId}",
                "RequestAccessToSpace"
            };
        }

        /// <summary>
        /// The view is named as "annotationId-viewBlockId", the annotation id without its
        /// "annotation/" prefix.
        /// </summary>
        private static List<string> ViewActions(AnnotationViewBlock view)
        {
            const string annotationPrefix = "annotation/";
            string annotationId = view.AnnotationId ?? string.Empty;
            if (annotationId.StartsWith(annotationPrefix))
            {
                annotationId = annotationId.Substring(annotationPrefix.Length);
            }

            List<string> actions = SpaceActions(view.SpaceId);
            actions.Add($"ZoomToView,{annotationId}-{view.WelveNixResourceId}");
            return actions;
        }

        private static async Task<string> CreateDeepLink(List<string> actions, int daysUntilExpiration)
        {
            var data = new Dictionary<string, string>();
            for (int i = 0; i < actions.Count; i++)
            {
                data.Add($"{DeepLinkingCore.LeActionPrefix}{i}", actions[i]);
            }
            if (daysUntilExpiration > 0)
            {
                data.Add(ExpirationKey, ((ulong)(DateTime.UtcNow.AddDays(daysUntilExpiration) - DateTime.UnixEpoch).TotalSeconds).ToString());
            }

            string response = await BranchService.CreateLink(JsonConvert.SerializeObject(new ContentForPostCreateDeepLink(data)));
            return JsonConvert.DeserializeAnonymousType(response, new { url = "" }).url;
        }
    }
}
