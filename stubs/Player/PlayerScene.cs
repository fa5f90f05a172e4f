// Stand-in for the Unity player's scene load: builds the scene objects that MelveNex finds by name, tag or type,
// gives each UIDocument its view from Assets/UIDocuments, and adds the program's start (UIToolkitManager) last,
// so that its Awake finds the whole scene, as when Unity loads the scene.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MelveNex.Modules.UIToolkitMelveNex;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Player
{
    public static class PlayerScene
    {
        /// <summary>The UIDocuments under "Whole" and "MixedReality": GameObject name and view file.</summary>
        public static readonly string[] Documents = { "Center" };

        /// <summary>Builds the scene and starts the program (its Awake runs here); returns the "MelveNex" object.</summary>
        public static GameObject Build(string assetsRoot)
        {
            var panelSettings = ScriptableObject.CreateInstance<PanelSettings>();
            panelSettings.name = "PanelSettings";

            var uiToolkit = new GameObject("MelveNex.Modules.UIToolkit");
            var uiDocuments = Child(uiToolkit, "UIDocuments");
            foreach (string set in new[] { "Whole", "MixedReality" })
            {
                var parent = Child(uiDocuments, set);
                foreach (string document in Documents)
                {
                    var uiDocument = Child(parent, document).AddComponent<UIDocument>();
                    uiDocument.panelSettings = panelSettings;
                    uiDocument.visualTreeAsset = VisualTreeAsset.FromFile(Path.Combine(assetsRoot, "UIDocuments", document + ".uxml"));
                }
            }

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 1, -10);

            Scripts(new GameObject("MelveNex.UI.InputControls"), "MelveNex.UI.InputControls.Components.GetPointerGeoLocatedCoordsComponent");
            Scripts(new GameObject("ImageZoomExplorer"), "MelveNex.Modules.Annotations.Images.ImageZoomExplorer");
            var highlight = new GameObject("MelveNex.Modules.HighlightPlus");
            Scripts(highlight, "HighlightPlus.HighlightEffect", "MelveNex.Modules.HighlightPlus.HighlightPlusHelper");
            Scripts(new GameObject("GlobalXRInput"), "Microsoft.MixedReality.Toolkit.Input.InputActionHandler");
            Scripts(new GameObject("RLDApp"), "RLD.RLDApp");
            Scripts(new GameObject("RTObjectSelectionGizmos"), "RLD.RTObjectSelectionGizmos");
            Scripts(new GameObject("RTObjectSelection"), "RLD.RTObjectSelection");
            Scripts(new GameObject("RTFocusCamera"), "RLD.RTFocusCamera");
            Scripts(new GameObject("NetworkLogic") { tag = "NetworkLogic" }, "Unity.Netcode.NetworkManager", "Unity.Netcode.Transports.UTP.UnityTransport");
            Scripts(new GameObject("VoiceManager") { tag = "VoiceManager" }, "Dissonance.DissonanceComms");

            var melveNex = new GameObject("MelveNex");
            Scripts(melveNex,
                "MelveNex.Modules.DevTools.DevToolsHelper",
                "MelveNex.Modules.UIToolkitMelveNex.Components.GUIHelper",
                "MelveNex.UI.UGUI.LoadingCursorComponent",
                "MelveNex.UI.MixedReality.MixedRealityGUI",
                "MelveNex.Modules.RuntimeLevelDesign.Components.RuntimeLevelDesignHelper",
                "MelveNex.API.Content.Server.ServerSyncerComponent",
                "MelveNex.UI.InputControls.ControllerBehaviours.SketchAtPointer",
                "MelveNex.Modules.Annotations.Sketching.GameObjects.SketchPenHelper",
                "MelveNex.UI.InputControls.ControllerBehaviours.TouchToTransform",
                "MelveNex.Testing.MelveNexTestingManager");
            melveNex.AddComponent<UIToolkitManager>();
            return melveNex;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Adds the named scripts whose classes are in the build (parts still out of it add none), and points
        /// each script's fields of another added script's type at it, as the scene's references do.
        /// </summary>
        private static void Scripts(GameObject gameObject, params string[] typeNames)
        {
            var types = typeNames.Select(FindType).Where(t => t != null).ToList();
            var added = types.Select(gameObject.AddComponent).ToList();
            foreach (Component component in added)
            {
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    Component target = added.FirstOrDefault(a => field.FieldType.IsInstanceOfType(a) && a != component);
                    if (target != null && field.GetValue(component) == null) field.SetValue(component, target);
                }
            }
        }

        private static Type FindType(string name) =>
            new[] { typeof(UIToolkitManager).Assembly, typeof(GameObject).Assembly }
                .Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
    }
}
