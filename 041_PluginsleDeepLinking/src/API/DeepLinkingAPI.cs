using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.RemoteContent;
using Plugins.leDeepLinking.Module;
using UnityEngine;

namespace Plugins.leDeepLinking.API
{
    /// <summary>
    /// Sharing links for the app: public links to a space or a saved view, their QR codes, and the
    /// processing of a link the user brings in.
    /// </summary>
    public static class DeepLinkingAPI
    {
        /// <summary>
        /// The routines the link actions run, by action name; the same dictionary as
        /// DeepLinking.PossibleActions.
        /// </summary>
        public static Dictionary<string, Func<Task>> PossibleActions
        {
            get => DeepLinkingInterface.PossibleActions;
            set => DeepLinkingInterface.PossibleActions = value;
        }

        /// <summary>
        /// A new link to the space that expires after the given number of days (0 never expires),
        /// or null when no link could be made.
        /// </summary>
        public static async Task<SharingLink> GetNewSharingLink(SpaceMetaData spaceMeta, int daysUntilExpiration)
        {
            string url = await DeepLinkingInterface.CreateDeepLink(spaceMeta, daysUntilExpiration);
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            var link = new SharingLink { Url = url };
            link.ExpirationDaysFromNow = daysUntilExpiration;
            return link;
        }

        /// <summary>
        /// Makes a new link to the view and sets it, with its expiry, in the view's sharing link.
        /// </summary>
        public static async Task GetNewUrlAndSetInSharingLink(AnnotationViewBlock view, int daysUntilExpiration)
        {
            string url = await DeepLinkingInterface.CreateDeepLink(view, daysUntilExpiration);
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            view.SharingLink.Url = url;
            view.SharingLink.ExpirationDaysFromNow = daysUntilExpiration;
        }

        public static void ProcessDeepLink(string deepLink)
        {
            DeepLinkingInterface.DoDeepLinkActions(deepLink);
        }

        /// <summary>
        /// A texture holding the QR code of the url.
        /// </summary>
        public static async Task<Texture2D> GetNewQRCode(string url)
        {
            byte[] png = await DeepLinkingInterface.CreateQRCode(url);
            var texture = new Texture2D(2, 2);
            texture.LoadImage(png);
            return texture;
        }
    }
}
