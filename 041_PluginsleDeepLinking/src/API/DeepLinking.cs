using System;
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.RemoteContent;
using Plugins.leDeepLinking.Module;

namespace Plugins.leDeepLinking.API
{
    /// <summary>
    /// Public entry point that forwards every call to the internal interface.
    /// </summary>
    public static class DeepLinking
    {
        public static void Start()
        {
            DeepLinkingInterface.Start();
        }

        /// <summary>
        /// You can specify action routines here for the names used in deep link action definitions
        /// (currently LoadProject and ZoomToView). You should do this because the user might initiate a
        /// deep link at a time when a space is currently loading (and currently loading spaces
        /// for them to initially be defined). This should only be configured once, at app
        /// initialization.
        /// </summary>
        public static Dictionary<string, Func<System.Threading.Tasks.Task>> PossibleActions
        {
            // The same dictionary the action runner looks up by name, so keys must match the
            // action names used in links.
            get => DeepLinkingInterface.PossibleActions;
            set => DeepLinkingInterface.PossibleActions = value;
        }

        /// <summary>
        /// Returns the created link text for a project. Its argument becomes a LoadProject action.
        /// </summary>
        public static async System.Threading.Tasks.Task<string> CreateDeepLink(SpaceMetaData projectMeta)
        {
            return await DeepLinkingInterface.CreateDeepLink(projectMeta);
        }

        /// <summary>
        /// Returns the created link text for a saved view. Its argument becomes a ZoomToView
        /// action.
        /// </summary>
        public static async System.Threading.Tasks.Task<string> CreateDeepLink(AnnotationViewBlock view)
        {
            return await DeepLinkingInterface.CreateDeepLink(view);
        }

        /// <summary>
        /// Parses the given link and runs its actions through the registered handlers.
        /// </summary>
        public static void DoDeepLinkActions(string deepLink)
        {
            DeepLinkingInterface.DoDeepLinkActions(deepLink);
        }
    }
}
