/*
 * Registers the UIDocuments of the active UI layout so other code can look them up. Setup picks
 * the Whole or MixedReality layout from the platform, switches on only that one, and records each
 * document under its GameObject name and its root element in both root lists. It has to run before
 * lookups through UIDocuments or the root lists, and only once, since a repeated name makes
 * Dictionary.Add throw.
 */
using System.Collections.Generic;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI
{
    public static class UIToolkitElementsInitializer
    {
        private static VisualElement ClosedRoot => GUIOptimization.ClosedTreeRoot;

        internal static readonly Dictionary<string, UIDocument> UIDocuments = new Dictionary<string, UIDocument>();
        /// <summary>
        /// The closed tree root is listed first and never added to OpenRoots, so searches over
        /// AllRoots also find elements moved out of the visible tree.
        /// </summary>
        internal static readonly List<VisualElement> AllRoots = new List<VisualElement> { ClosedRoot };
        internal static readonly List<VisualElement> OpenRoots = new();

        public static void Setup()
        {
            // The scene must contain this object with a UIDocuments child holding Whole and
            // MixedReality; if one is missing, a NullReferenceException follows.
            var uiDocuments = GameObject.Find("MelveNex.Modules.UIToolkit")
                .transform.Find("UIDocuments");

            var whole = uiDocuments.transform.Find("Whole").gameObject;
            var mixedReality = uiDocuments.transform.Find("MixedReality").gameObject;

            Transform documentsParent;
            switch (AppConfig.Platform)
            {
                case Platform.XR:
                    documentsParent = mixedReality.transform;
                    whole.SetActive(false);
                    mixedReality.SetActive(true);
                    break;
                default:
                    documentsParent = whole.transform;
                    whole.SetActive(true);
                    mixedReality.SetActive(false);
                    break;
            }


            // GetComponentsInChildren without includeInactive skips documents on inactive
            // GameObjects under the chosen layout.
            foreach (var uiDocument in documentsParent.GetComponentsInChildren<UIDocument>())
            {
                UIDocuments.Add(uiDocument.gameObject.name, uiDocument);
                var rootVisualElement = uiDocument.rootVisualElement;
                AllRoots.Add(rootVisualElement);
                OpenRoots.Add(rootVisualElement);
            }
        }
    }
}
