/*
 * Runs deep link action strings one by one, in list order. Each string is an action name followed
 * by comma-separated arguments. For LoadProject and ZoomToView, the arguments are first written
 * into DeepLinkActivation state and then the routine registered under that name is awaited.
 * PossibleActions must be filled before DoActions runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.GlobalAppState;

namespace Plugins.leDeepLinking.Module
{
    /// <summary>
    /// Parsing and invocation logic for WelveNix-specific deep link action definitions.
    /// </summary>
    internal static class Actions
    {
        /// <summary>
        /// Routines take no parameters, so they can only read their arguments from
        /// DeepLinkActivation.
        /// </summary>
        public static Dictionary<string, Func<Task>> PossibleActions { get; set; }
        
        /// <summary>
        /// Calls the function named by each of the actions in `actionNames`. 
        /// actionNames is assumed to be sorted alphabetically (so that the actions
        /// are invoked in order).
        /// </summary>
        public static async void DoActions(List<string> actionNames)
        {
            // Log for debugging deep link tests.
            if (actionNames.Count == 0)
            {
                Debug.Log("Deep link specifies no WelveNix app actions.");
                return;
            }
            Debug.Log("Deep linked WelveNix app actions:");
            foreach (string action in actionNames)
            {
                Debug.Log(action);
            }
    
            foreach (string actionAndArgs in actionNames)
            {
                string[] actionCallTokens = actionAndArgs.Split(',');
                string actionName = actionCallTokens[0];
                // An unregistered name is skipped, and the actions after it still run.
                if (!PossibleActions.ContainsKey(actionName))
                {
                    Debug.LogWarning($"Deep link specified unavailable action");
                    continue;  
                }
                // Names other than these two skip the switch and run without storing any
                // arguments.
                switch (actionName)
                {
                    case "LoadProject":
                        if (actionCallTokens.Length < 2)
                        {
                            Debug.LogWarning("Deep link action is missing its arguments");
                            continue;
                        }
                        DeepLinkActivation.ProjectUri = actionCallTokens[1];
                        break;
                    case "ZoomToView":
                        if (actionCallTokens.Length < 2)
                        {
                            Debug.LogWarning("Deep link action is missing its arguments");
                            continue;
                        }
                        // For example, "ZoomToView,abc-def" gives AnnotationId "annotation/abc"
                        // and ViewBlockId "def". Any further dash-separated parts are ignored.
                        var tokens = actionCallTokens[1].Split('-');
                        if (tokens.Length < 2)
                        {
                            Debug.LogWarning("Deep link action is missing its arguments");
                            continue;
                        }
                        DeepLinkActivation.AnnotationId = $"annotation/{tokens[0]}";
                        DeepLinkActivation.ViewBlockId = $"{tokens[1]}";
                        break;
                }
                // Each action is awaited before the next one starts, so a later action sees the
                // state left by earlier ones.
                await PossibleActions[actionName]();
            }
        }

    }
}
