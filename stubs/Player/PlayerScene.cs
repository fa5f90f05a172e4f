// Stand-in for the Unity player's scene load: builds the scene objects that MelveNex finds by name, tag or type,
// gives each UIDocument its view from Assets/UIDocuments, and adds the program's start (UIToolkitManager) last,
// so that its Awake finds the whole scene, as when Unity loads the scene.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MelveNex.Core.Data;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.InputControls.ControllerBehaviours;
using MelveNex.UI.InputControls.GlobalInputActions;
using MelveNex.UI.MixedReality;
using MelveNex.UI.MixedReality.Panel;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Player
{
    public static class PlayerScene
    {
        /// <summary>The UIDocuments under "Whole" and "MixedReality": GameObject name and view file.</summary>
        public static readonly string[] Documents = { "Center" };

        /// <summary>
        /// The UIDocuments under "MixedReality" alone, each a world panel of MixedRealityGUI, listed before Center so that
        /// the code's lookups of their elements find them there.
        /// </summary>
        public static readonly string[] MixedRealityDocuments = { "XRDropdownPanel", "XRTooltipsPanel", "XRGuideFloatingPanel" };

        /// <summary>
        /// Builds the scene for the platform the player is built for (UIToolkitManager's serialized field) and starts
        /// the program (its Awake runs here); returns the "MelveNex" object.
        /// </summary>
        public static GameObject Build(string assetsRoot, Platform platform = Platform.Desktop)
        {
            var panelSettings = ScriptableObject.CreateInstance<PanelSettings>();
            panelSettings.name = "PanelSettings";

            var uiToolkit = new GameObject("MelveNex.Modules.UIToolkit");
            var uiDocuments = Child(uiToolkit, "UIDocuments");
            foreach (string set in new[] { "Whole", "MixedReality" })
            {
                var parent = Child(uiDocuments, set);
                foreach (string document in (set == "Whole" ? Documents : MixedRealityDocuments.Concat(Documents)))
                {
                    var uiDocument = Child(parent, document).AddComponent<UIDocument>();
                    // A MixedReality document is a world panel's: it draws into its own texture, which the panel's mesh shows.
                    uiDocument.panelSettings = set == "Whole" ? panelSettings : WorldPanelSettings(document);
                    uiDocument.visualTreeAsset = VisualTreeAsset.FromFile(Path.Combine(assetsRoot, "UIDocuments", document + ".uxml"));
                }
            }

            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 1, -10);
            var centerDocument = uiDocuments.transform.Find("Whole/Center").GetComponent<UIDocument>();

            var inputControls = SceneObject("MelveNex.UI.InputControls");
            Scripts(inputControls,
                "MelveNex.UI.InputControls.Components.GetPointerGeoLocatedCoordsComponent",
                "MelveNex.UI.InputControls.GlobalInputActions.GlobalInputActionManager",
                "MelveNex.UI.InputControls.CustomShortcutsComponent",
                "MelveNex.UI.InputControls.Components.ControlModesHelper");
            Scripts(SceneObject("ImageZoomExplorer"), "MelveNex.Modules.Annotations.Images.ImageZoomExplorer");
            Scripts(SceneObject("MelveNex.Modules.HighlightPlus"), "HighlightPlus.HighlightEffect", "MelveNex.Modules.HighlightPlus.HighlightPlusHelper");
            Scripts(SceneObject("GlobalXRInput"), "Microsoft.MixedReality.Toolkit.Input.InputActionHandler");
            // The RLD objects sit under "RLDApp", whose helper looks its focus camera up among its children.
            var rldApp = SceneObject("RLDApp");
            Scripts(SceneObject("RTObjectSelectionGizmos", rldApp), "RLD.RTObjectSelectionGizmos");
            Scripts(SceneObject("RTObjectSelection", rldApp), "RLD.RTObjectSelection");
            Scripts(SceneObject("RTFocusCamera", rldApp), "RLD.RTFocusCamera");
            Scripts(rldApp, "RLD.RLDApp", "RLD.RTScene", "RLD.RTSceneGrid", "RLD.RTInputDevice", "RLD.RTUndoRedo", "RLD.RTGizmosEngine",
                "MelveNex.Modules.RuntimeLevelDesign.Components.RuntimeLevelDesignHelper");
            Scripts(SceneObject("NetworkLogic", tag: "NetworkLogic"), "Unity.Netcode.NetworkManager", "Unity.Netcode.Transports.UTP.UnityTransport",
                "MelveNex.Modules.Multiplayer.LobbyFunctions.LobbyManagerComponent");
            Scripts(SceneObject("VoiceManager", tag: "VoiceManager"), "Dissonance.DissonanceComms");

            // Scripts that turn their own object off (off XR, while no sketch is selected) each sit on one of their own.
            var mixedRealityGUI = SceneObject("MixedRealityGUI");
            AddScripts(mixedRealityGUI, new UnityEngine.Object[0], "MelveNex.UI.MixedReality.MixedRealityGUI");
            if (platform == Platform.XR) MixedRealityPanels(mixedRealityGUI.GetComponent<MixedRealityGUI>(), camera, uiDocuments.transform.Find("MixedReality"));
            mixedRealityGUI.SetActive(true);
            var loadingCursor = SceneObject("LoadingCursor");
            var cursorImage = Child(loadingCursor, "LoadingCursorImage").AddComponent<UnityEngine.UI.Image>();
            cursorImage.enabled = false;
            Scripts(loadingCursor, new UnityEngine.Object[] { cursorImage, cursorImage.transform }, "MelveNex.UI.UGUI.LoadingCursorComponent");
            var sketchPen = SceneObject("SketchPen");
            var marker = Child(sketchPen, "Marker").AddComponent<MeshRenderer>();
            marker.sharedMaterial = new Material(Shader.Find("Standard"));
            Scripts(sketchPen, new UnityEngine.Object[] { marker }, "MelveNex.Modules.Annotations.Sketching.GameObjects.SketchPenHelper");

            // The developer tools' objects that DevToolsHelper holds: the performance monitor (Graphy's), the screen
            // console and the mixed reality console; the monitor and the mixed reality console start hidden.
            var performanceMonitor = SceneObject("[Graphy]");
            var screenConsole = SceneObject("Quantum Console");
            Scripts(screenConsole, "QFSW.QC.QuantumConsole");
            var mixedRealityConsole = SceneObject("MixedRealityConsole");
            AddScripts(mixedRealityConsole, new UnityEngine.Object[0], "MelveNex.Modules.DevTools.MixedRealityConsole");

            var melveNex = SceneObject("MelveNex");
            AddScripts(melveNex, new UnityEngine.Object[] { centerDocument, performanceMonitor, screenConsole.GetComponent<QFSW.QC.QuantumConsole>(),
                    mixedRealityConsole.GetComponent<MelveNex.Modules.DevTools.MixedRealityConsole>() },
                "MelveNex.Modules.DevTools.DevToolsHelper",
                "MelveNex.Modules.UIToolkitMelveNex.Components.GUIHelper",
                "MelveNex.API.Content.Server.ServerSyncerComponent",
                "MelveNex.API.Content.Allocation.Object3DSpawnerComponent",
                "MelveNex.UI.InputControls.ControllerBehaviours.SketchAtPointer",
                "MelveNex.UI.InputControls.ControllerBehaviours.TouchToTransform",
                "MelveNex.UI.Hotkeys.CustomShortcutsComponent",
                "MelveNex.UI.UIActions.Components.SyncAnnotationInspectorComponent",
                "MelveNex.Testing.MelveNexTestingManager",
                "MelveNex.Core.MelveNexRoutines.Components.UserLogWatcher",
                "MelveNex.API.Components.SyncAndCleanBeforeClose",
                // The start comes last, so that its Awake finds the whole scene.
                typeof(UIToolkitManager).FullName);
            typeof(UIToolkitManager).GetField("platform", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(melveNex.GetComponent<UIToolkitManager>(), platform);
            // The scene links the pointer's press and release to the sketch pen.
            var selectEvents = inputControls.GetComponent<GlobalInputActionManager>();
            selectEvents.SelectStartedEvent.AddListener(melveNex.GetComponent<SketchAtPointer>().GlobalInputActionSelectStart);
            selectEvents.SelectEndedEvent.AddListener(melveNex.GetComponent<SketchAtPointer>().GlobalInputActionSelectEnd);
            melveNex.SetActive(true);
            return melveNex;
        }

        private static PanelSettings WorldPanelSettings(string document)
        {
            var settings = ScriptableObject.CreateInstance<PanelSettings>();
            settings.name = document + " PanelSettings";
            settings.targetTexture = new RenderTexture(1024, 1024, 0);
            return settings;
        }

        /// <summary>
        /// MixedRealityGUI's anchors (the camera's near and far, the hands, the world) and a world panel for each
        /// MixedReality UIDocument: its mesh (the WorldUIToolkit that the pointers hit) and its grip, as the prefab holds them.
        /// </summary>
        private static void MixedRealityPanels(MixedRealityGUI gui, GameObject camera, Transform documents)
        {
            var mixedRealityGUI = gui.gameObject;
            gui.cameraNearAnchor = Child(camera, "CameraNearAnchor").transform;
            gui.cameraFarAnchor = Child(camera, "CameraFarAnchor").transform;
            gui.leftHandAnchor = Child(mixedRealityGUI, "LeftHandAnchor").transform;
            gui.rightHandAnchor = Child(mixedRealityGUI, "RightHandAnchor").transform;
            gui.worldAnchor = Child(mixedRealityGUI, "WorldAnchor").transform;
            gui.anchorToCameraAtStart = new System.Collections.Generic.List<Transform>();
            var templates = new MixedRealityGUIPanelTemplates { commonGUIMaterialTemplate = new Material(Shader.Find("MelveNex/CommonGUI")) };
            foreach (Transform document in documents)
            {
                var panel = Child(mixedRealityGUI, document.name + " panel").AddComponent<MixedRealityGUIPanel>();
                panel.uiDocument = document.GetComponent<UIDocument>();
                panel.templates = templates;
                panel.content = Child(panel.gameObject, "Content");
                panel.commonGUIPanel = Child(panel.content, "CommonGUIPanel").transform;
                panel.worldUIToolkit = panel.commonGUIPanel.gameObject.AddComponent<WorldUIToolkit>();
                panel.worldUIToolkit.mixedRealityGUIPanel = panel;
                panel.worldUIToolkit.interactable = panel.worldUIToolkit.gameObject.AddComponent<Interactable>();
                MeshObject(panel.commonGUIPanel.gameObject);
                panel.grip = Child(panel.content, "Grip").transform;
                panel.gripMeshRenderer = MeshObject(Child(panel.grip.gameObject, "GripRenderer")).GetComponent<MeshRenderer>();
                panel.gripMeshCollider = MeshObject(Child(panel.grip.gameObject, "GripCollider")).GetComponent<MeshCollider>();
                panel.gripRendererMeshBottomLeft = Child(panel.grip.gameObject, "GripRendererBottomLeft").transform;
                if (document.name == "XRDropdownPanel") gui.dropdownPanel = panel;
                if (document.name == "XRTooltipsPanel") gui.tooltipsPanel = panel;
                if (document.name == "XRGuideFloatingPanel") gui.guideFloatingPanel = panel;
            }
        }

        private static GameObject MeshObject(GameObject gameObject)
        {
            gameObject.AddComponent<MeshFilter>();
            gameObject.AddComponent<MeshRenderer>();
            gameObject.AddComponent<MeshCollider>();
            return gameObject;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>A scene object, inactive until its scripts are added and their references set.</summary>
        private static GameObject SceneObject(string name, GameObject parent = null, string tag = null)
        {
            var gameObject = new GameObject(name);
            gameObject.SetActive(false);
            if (tag != null) gameObject.tag = tag;
            if (parent != null) gameObject.transform.SetParent(parent.transform, false);
            return gameObject;
        }

        private static void Scripts(GameObject gameObject, params string[] typeNames) =>
            Scripts(gameObject, new UnityEngine.Object[0], typeNames);

        /// <summary>
        /// Adds the named scripts to the inactive object and points each script's public fields of another added
        /// script's type, or of a given scene object's type, at it, as the scene's references do; then activates the
        /// object, so that their Awake and OnEnable run with the references set, as when Unity loads the scene.
        /// </summary>
        private static void Scripts(GameObject gameObject, UnityEngine.Object[] references, params string[] typeNames)
        {
            AddScripts(gameObject, references, typeNames);
            gameObject.SetActive(true);
        }

        /// <summary>Adds the scripts and sets their references as <see cref="Scripts(GameObject, UnityEngine.Object[], string[])"/>, leaving the object inactive.</summary>
        private static void AddScripts(GameObject gameObject, UnityEngine.Object[] references, params string[] typeNames)
        {
            var types = typeNames.Select(FindType).Where(t => t != null).ToList();
            var added = types.Select(gameObject.AddComponent).ToList();
            var targets = added.Cast<UnityEngine.Object>().Concat(references).ToList();
            foreach (Component component in added)
            {
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    UnityEngine.Object target = targets.FirstOrDefault(a => field.FieldType.IsInstanceOfType(a) && a != component);
                    if (target != null && field.GetValue(component) == null) field.SetValue(component, target);
                }
            }
        }

        private static Type FindType(string name) =>
            new[] { typeof(UIToolkitManager).Assembly, typeof(GameObject).Assembly }
                .Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
    }
}
