/*
 * Shows a UI Toolkit document, rendered into a texture, on a mesh in mixed reality, attaches that
 * panel to a camera, hand, world or parent-panel anchor, and reshapes the mesh every frame to
 * cover only the area the visible UI elements occupy. Awake builds a per-panel material, works out
 * the full-texture pixel and mesh bounds and fetches the mesh components. Start anchors the panel,
 * records its starting pose and calls Remesh, which must run before the first Update because
 * fitting stretches the unit vertices it stores. Each Update sets the root element's height from
 * the anchor, fits the flat GUI vertices to the element bounds, bends them onto a cylinder when
 * that shape is targeted, and, only when the vertices changed, rebuilds normals, bounds and the
 * grip collider and renderer meshes under the panel. The vertex arrays, the bounds objects and a
 * vertices-changed flag carry state between these steps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Helpers;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using WelveNia;
using MelveNex.Core.MelveNexRoutines.Helpers;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using IPanel = UnityEngine.UIElements.IPanel;
using UIEPickingMode = UnityEngine.UIElements.PickingMode;
using ListView = UnityEngine.UIElements.ListView;
using Math = System.Math;
using ScrollView = UnityEngine.UIElements.ScrollView;
using StyleLength = UnityEngine.UIElements.StyleLength;
using Length = UnityEngine.UIElements.Length;
using TemplateContainer = UnityEngine.UIElements.TemplateContainer;
using UIDocument = UnityEngine.UIElements.UIDocument;
using VisualElement = UnityEngine.UIElements.VisualElement;
using UIToolkitElements = MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements;

#pragma warning disable CS4014
namespace MelveNex.UI.MixedReality.Panel
{
    public class MixedRealityGUIPanel : MonoBehaviour
    {
        /// <summary>
        /// Anchor the panel uses when anchored to the user; Start attaches to it, and toggling
        /// switches between it and Anchor.World.
        /// </summary>
        public Anchor userAnchor = Anchor.CameraFar;
        public UIDocument uiDocument;
        public WorldUIToolkit worldUIToolkit;
        public GameObject content;
        /// <summary>
        /// When true, Awake moves the content so the full-texture mesh rectangle is centred on the
        /// content's parent.
        /// </summary>
        public bool shiftContentToCenterOnAwake = true;
        public Transform commonGUIPanel;
        [SerializeField]
        public MixedRealityGUIPanelTemplates templates;
        [SerializeField]
        private Material commonGUIMaterial;
        public GripSize gripRenderingSize;
        /// <summary>
        /// Height in mesh units of the grip collider strip attached below the GUI mesh; the
        /// rendered grip is derived from it unless gripRenderingSize is Large.
        /// </summary>
        public float gripColliderHeight = 0.032f;

        public Transform grip;
        public Transform gripRendererMeshBottomLeft;
        public Transform metaControls;
        public Transform metaControlsTopLeft;

        /// <summary>
        /// Panels whose ParentPanel is this one; the ParentPanel setter keeps the list in step and
        /// TargetMeshShape is pushed down through it.
        /// </summary>
        private readonly List<MixedRealityGUIPanel> _childPanels = new List<MixedRealityGUIPanel>();
        /// <summary>
        /// Negative infinity means the content position has not been recorded yet.
        /// </summary>
        private Vector3 _initialContentPosition = InvalidVector3;

        /// <summary>
        /// Static layer indices, filled from layer names in Awake by every instance.
        /// </summary>
        private static LayerMask _defaultLayerMask;
        private static LayerMask _overlayLayerMask;

        public float panelScaleFactor = 1;
        
        /// <summary>
        /// 16 segments reduces visual distortion at transition between mesh's two horizontal halves.
        /// The color theme UI element illustrates the distortion.
        /// </summary>
        public int horizontalSegments = 16;

        [SerializeField]
        private RenderingMode activeRenderingMode;

        public RenderingMode ActiveRenderingMode
        {
            get => activeRenderingMode;
            // Choosing AlwaysHide sets KeepHidden, which hides at once; any other mode clears
            // KeepHidden but leaves the panel hidden until something next sets Hidden to false.
            set
            {
                if (value == activeRenderingMode) return;
                activeRenderingMode = value;
                KeepHidden = value == RenderingMode.AlwaysHide;
            }
        }

        /// <summary>
        /// Compares the GUI renderer's layer index with the "Overlay" layer index found in Awake.
        /// </summary>
        internal bool LayerIsOverlay => CommonGUIMeshRenderer.gameObject.layer == _overlayLayerMask;

        private bool _hidden;
        internal bool Hidden
        {
            get => _hidden;
            private set
            {
                // While KeepHidden is set, a request to show is turned into hiding, so the panel
                // stays hidden.
                if (KeepHidden && !value)
                    _hidden = true;
                else
                    _hidden = value;
                // Runs on every assignment, even when the value does not change, and switches the
                // content object on or off.
                content.gameObject.SetActive(!_hidden);
            }
        }

        private bool _keepHidden;
        public bool KeepHidden
        {
            get => _keepHidden;
            set
            {
                // Setting false shows nothing by itself; FitCommonGUIMeshVerticesToGUIPixels sets
                // Hidden to false on every frame where the bounds are large enough, and that shows
                // the panel again.
                _keepHidden = value;
                if (value && !Hidden)
                    Hidden = true;
            }
        }

        private Transform Transform => transform;

        private MixedRealityGUIPanel _parentPanel;
        private bool _hasParent;
        private Image _commonGUIImage;

        internal MixedRealityGUIPanel ParentPanel
        {
            get => _parentPanel;
            set
            {
                // Assigning the current parent again does nothing, so the child list gets no
                // duplicates.
                if (value == _parentPanel) return;
                if (_hasParent)
                    _parentPanel._childPanels.Remove(this);
                _parentPanel = value;
                _hasParent = value != null;
                // With no parent the transform is detached and then anchored to None, which
                // reparents it under the MixedRealityGUI instance.
                if (value == null)
                {
                    Transform.SetParent(null, false);
                    PanelAnchor = Anchor.None;
                    return;
                }
                // _parentPanel must already be set here, because anchoring to ParentPanel reads
                // the parent's commonGUIPanel.
                PanelAnchor = Anchor.ParentPanel;
                value._childPanels.Add(this);
                TargetMeshShape = value.TargetMeshShape;
            }
        }

        public ButtonConfigHelper anchorToCameraButton;
        public ButtonConfigHelper anchorToHandButton;
        public ButtonConfigHelper anchorToWorldButton;
        public ButtonConfigHelper anchorToggle;

        private Anchor _panelAnchorBeforeKeyboardOpened;
        /// <summary>
        /// Proxy object that holds the panel's local pose relative to the user anchor while the
        /// panel is world-anchored, so returning to the user anchor restores that pose.
        /// </summary>
        internal GameObject UserAnchorLocal;
        private Anchor _panelAnchor;
        private Anchor _startAnchor;
        

        private Vector3 _startPosition;
        private Vector3 _startRotation;
        private Vector3 _startScale;
        private StyleLength _panelHeight;

        private static readonly StyleLength FullHeight = new StyleLength(Length.Percent(100));
        private static readonly StyleLength ShortHeight = new StyleLength(600);

        private string Name => gameObject.name;
        
        
        internal Anchor PanelAnchor
        {
            get => _panelAnchor;
            set => AnchorTo(value);
        }

        /// <summary>
        /// Both pose checks read PanelAnchor, which still holds the old anchor because _panelAnchor
        /// is only written at the end. Example: a CameraFar panel at local (0, 0, 1) toggled to
        /// World has that pose copied into the proxy and keeps its world placement; toggled back,
        /// it is reparented and the proxy pose (0, 0, 1) is copied back onto it.
        /// </summary>
        private void AnchorTo(Anchor targetAnchor)
        {
            // Leaving the user anchor for World copies the panel's current local transform into
            // the proxy.
            if (targetAnchor == Anchor.World && PanelAnchor == userAnchor)
            {
                var localTransform = transform;
                GameObjectsUtilities.CopyLocalTransform(in localTransform, UserAnchorLocal.transform);
            }

            Transform anchorTransform;
            switch (targetAnchor)
            {
                case Anchor.None:
                    anchorTransform = MixedRealityGUI.Instance.transform;
                    break;
                case Anchor.World:
                    anchorTransform = MixedRealityGUI.Instance.worldAnchor;
                    break;
                case Anchor.CameraNear:
                    anchorTransform = MixedRealityGUI.Instance.cameraNearAnchor;
                    break;
                case Anchor.CameraFar:
                    anchorTransform = MixedRealityGUI.Instance.cameraFarAnchor;
                    break;
                case Anchor.LeftHand:
                    anchorTransform = MixedRealityGUI.Instance.leftHandAnchor;
                    break;
                case Anchor.RightHand:
                    anchorTransform = MixedRealityGUI.Instance.rightHandAnchor;
                    break;
                case Anchor.ParentPanel:
                    anchorTransform = ParentPanel.commonGUIPanel.transform;
                    break;
                // Unknown anchor values fall back to the far camera anchor.
                default:
                    anchorTransform = MixedRealityGUI.Instance.cameraFarAnchor;
                    break;
            }

            var parentTransform = anchorTransform;
            // The world position is kept only when moving to World, so the panel stays where it
            // was; for every other anchor the local pose carries over relative to the new parent.
            transform.SetParent(parentTransform, targetAnchor == Anchor.World);
            // Coming back from World to the user anchor restores the local pose saved in the
            // proxy.
            if (targetAnchor == userAnchor && PanelAnchor == Anchor.World)
            {
                var localTransform = UserAnchorLocal.transform;
                GameObjectsUtilities.CopyLocalTransform(in localTransform, transform);
            }

            _panelAnchor = targetAnchor;
        }

        public bool AnchoredToUser
        {
            get => PanelAnchor == userAnchor;
            // Setting false always goes to World, not to any anchor used before.
            set => PanelAnchor = value ? userAnchor : Anchor.World;
        }

        public void ToggleAnchor()
        {
            PanelAnchor = PanelAnchor == userAnchor ? Anchor.World : userAnchor;
        }

        /// <summary>
        /// The anchor is restored first, because AnchorTo can overwrite the local pose when moving
        /// from World back to the user anchor; the recorded pose is then applied on top.
        /// </summary>
        internal void ResetAnchorAndTransform()
        {
            PanelAnchor = _startAnchor;
            transform.localPosition = _startPosition;
            transform.localRotation = Quaternion.Euler(_startRotation);
            transform.localScale = _startScale;
        }

        /// <summary>
        /// The layer indices are looked up here by every instance, and the material is copied from
        /// the template so assigning this panel's render texture touches neither the template nor
        /// other panels.
        /// </summary>
        private void Awake()
        {
            _defaultLayerMask = LayerMask.NameToLayer("Default");
            _overlayLayerMask = LayerMask.NameToLayer("Overlay");
            commonGUIMaterial = Instantiate(templates.commonGUIMaterialTemplate);
            commonGUIMaterial.mainTexture = uiDocument.panelSettings.targetTexture;
            if (worldUIToolkit is null)
            {
                Debug.LogError("MixedRealityGUIPanel must specify a WorldUIToolkit");
                return;
            }
            CommonGUIMeshRenderer = worldUIToolkit.GetComponent<MeshRenderer>();
            if (CommonGUIMeshRenderer is null)
            {
                Debug.LogError("MixedRealityGUIPanel requires a MeshRenderer component on the WorldUIToolkit game object. Disabling.");
                enabled = false;
                return;
            }
           
            CommonGUIMeshRenderer.material = commonGUIMaterial;
            UserAnchorLocal = new GameObject("XRGUI Panel proxy in camera-anchored space (" + Name + ")");
            // The maximum pixel bounds span the whole render texture.
            _maxGUIPixelBounds.CopyFrom(new RectBoundsInt
            {
                XMin = 0,
                XMax = uiDocument.panelSettings.targetTexture.width,
                YMin = 0,
                YMax = uiDocument.panelSettings.targetTexture.height
            });
            // Converted to mesh units at 0.001 per pixel; for example a 1920 × 1080 texture gives
            // bounds of 1.92 × 1.08.
            _maxGUIMeshBounds.CopyFrom(new RectBoundsFloat
            {
                XMin = _maxGUIPixelBounds.XMin * PixelToWorld,
                XMax = _maxGUIPixelBounds.XMax * PixelToWorld,
                YMin = _maxGUIPixelBounds.YMin * PixelToWorld,
                YMax = _maxGUIPixelBounds.YMax * PixelToWorld
            });
            
            CommonGUIMeshCollider = worldUIToolkit.GetComponent<MeshCollider>();
            
            _commonGUIMeshFilter = worldUIToolkit.GetComponent<MeshFilter>();
            // MeshFilter.mesh returns an instance owned by this filter; assigning it through
            // CommonGUIMesh also pushes its vertices to the collider and sets the changed flag.
            CommonGUIMesh = _commonGUIMeshFilter.mesh;

            _gripRendererMeshFilter = gripMeshRenderer.GetComponent<MeshFilter>();
            GripRendererMesh = _gripRendererMeshFilter.mesh;
            _gripColliderMeshFilter = gripMeshCollider.GetComponent<MeshFilter>();
            GripColliderMesh = _gripColliderMeshFilter.mesh;

            // Needs _maxGUIMeshBounds, which is filled above.
            if (shiftContentToCenterOnAwake)
                ShiftContentToCenter();
        }

        /// <summary>
        /// Sentinel for a position that has not been recorded.
        /// </summary>
        private static Vector3 InvalidVector3 => Vector3.negativeInfinity;

        /// <summary>
        /// The first call records the original content position so ResetContentTransform can
        /// restore it.
        /// </summary>
        internal void ShiftContentToCenter()
        {
            if (_initialContentPosition.Equals(InvalidVector3)) _initialContentPosition = content.transform.localPosition;
            var localScale = content.transform.localScale;

            // Moves the content back by half the scaled full-texture size, keeping z; for example
            // bounds of 1.92 × 1.08 at scale 1 give (-0.96, -0.54, z).
            content.transform.localPosition =
                new Vector3(-localScale.x * _maxGUIMeshBounds.Width / 2, -localScale.y * _maxGUIMeshBounds.Height / 2, content.transform.localPosition.z);
        }

        /// <summary>
        /// Does nothing if ShiftContentToCenter has never run.
        /// </summary>
        internal void ResetContentTransform()
        {
            if (!_initialContentPosition.Equals(InvalidVector3)) content.transform.localPosition = _initialContentPosition;
        }

        private void Start()
        {
            // Anchoring first means the start pose recorded below is local to the user anchor,
            // which is what ResetAnchorAndTransform restores.
            PanelAnchor = userAnchor;
            _startAnchor = PanelAnchor;

            var localTransform = Transform;
            _startPosition = localTransform.localPosition;
            _startRotation = localTransform.localEulerAngles;
            _startScale = localTransform.localScale;

            
            if (uiDocument.rootVisualElement is null)
            {
                Debug.LogError("MixedRealityGUIPanel has null root VisualElement. Disabling");
                enabled = false;
            }

            Remesh(); // populates _unitMeshVertices
        }
        

        private static float GlobalPanelScale => UIToolkitInterface.GlobalUIPanelScale;
#pragma warning restore CS4014

        /// <summary>
        /// Does nothing until the global settings have been applied once.
        /// </summary>
        private  void ResizePanelBasedOnAnchor()
        {
            if (!GlobalSettingsState.EverApplied) return;

            // Camera anchors use the full height, hand anchors a fixed 600 pixels; every branch
            // then jumps to the shared tail.
            switch (PanelAnchor)
            {
                case Anchor.CameraFar:
                    _panelHeight = FullHeight;
                    goto case Anchor.None;
                case Anchor.CameraNear:
                    _panelHeight = FullHeight;
                    goto case Anchor.None;

                case Anchor.LeftHand:
                case Anchor.RightHand:
                    _panelHeight = ShortHeight;
                    goto case Anchor.None;

                case Anchor.None:
                case Anchor.World:
                case Anchor.ParentPanel:
                    // Child panels get their original content position back and skip the height
                    // change; None and World keep whatever height was chosen last.
                    if (PanelAnchor == Anchor.ParentPanel)
                    {
                        ResetContentTransform();
                        return;
                    }

                    ShiftContentToCenter();
                    if (!_panelHeight.Equals(uiDocument.rootVisualElement.style.height))
                        uiDocument.rootVisualElement.style.height =
                            _panelHeight; // setting this every frame causes infinite geometry change
                    return;
            }
        }
        
        /// <summary>
        /// Each frame the height is updated first, then the meshes are refitted.
        /// </summary>
        private void Update()
        {
            ResizePanelBasedOnAnchor();
            UpdateMeshes();
        }

        private static void LogError(string message)
        {
            Debug.LogError(message);
        }

        #region WorldUI

        /// <summary>
        /// Fitting leaves flat vertices and MeshShape set to Flat whenever it refits, so a
        /// cylindrical target is bent again in the same frame; normals, bounds and grips are
        /// rebuilt only if the vertices were assigned.
        /// </summary>
        private void UpdateMeshes()
        {
            FitCommonGUIMeshVerticesToGUIPixels();
            if (MeshShape != TargetMeshShape)
                MeshShape = TargetMeshShape;
            UpdateMeshesWithNewVertices();
        }

        /// <summary>
        /// 1000 texture pixels make one mesh unit.
        /// </summary>
        private const float PixelToWorld = 0.001f;
        /// <summary>
        /// Latest fitted vertices before any bending; flattening and bending both start from them,
        /// so bends never stack.
        /// </summary>
        private Vector3[] _commonGUIMeshFlatVertices;

        /// <summary>
        /// The getter uses sharedMesh, which avoids the copy that MeshFilter.mesh can create; the
        /// setter assigns the mesh and passes its vertices through CommonGUIMeshVertices.
        /// </summary>
        internal Mesh CommonGUIMesh { get => _commonGUIMeshFilter.sharedMesh; private set { _commonGUIMeshFilter.mesh = value; CommonGUIMeshVertices = value.vertices; } }

        private Mesh GripRendererMesh { get => _gripRendererMeshFilter.sharedMesh; set { _gripRendererMeshFilter.mesh = value; GripRendererMeshVertices = value.vertices; } }
        /// <summary>
        /// The collider is cleared and then given the mesh again so that it takes up the new mesh.
        /// </summary>
        private Mesh GripColliderMesh { get => _gripColliderMeshFilter.sharedMesh; set { _gripColliderMeshFilter.mesh = value; gripMeshCollider.sharedMesh = null; gripMeshCollider.sharedMesh = value; GripColliderMeshVertices = value.vertices; } }

        /// <summary>
        /// Mesh.vertices returns a copy, so changes only take effect through the setter, which
        /// refreshes the collider and sets the changed flag.
        /// </summary>
        private Vector3[] CommonGUIMeshVertices
        {
            get => CommonGUIMesh.vertices;
            set { CommonGUIMesh.vertices = value; CommonGUIMeshCollider.sharedMesh = CommonGUIMesh; _commonGUIMeshVerticesChanged = true; }
        }

        private Vector3[] GripRendererMeshVertices { get => GripRendererMesh.vertices; set => GripRendererMesh.vertices = value; }
        private Vector3[] GripColliderMeshVertices { get => GripColliderMesh.vertices; set { GripColliderMesh.vertices = value; gripMeshCollider.sharedMesh = GripColliderMesh; } }

        internal MeshCollider CommonGUIMeshCollider;
        private MeshFilter _commonGUIMeshFilter;
        internal MeshRenderer CommonGUIMeshRenderer;

        public MeshRenderer gripMeshRenderer;
        private MeshFilter _gripRendererMeshFilter;

        public MeshCollider gripMeshCollider;
        private MeshFilter _gripColliderMeshFilter;

        /// <summary>
        /// Set by the CommonGUIMeshVertices setter and cleared by UpdateMeshesWithNewVertices.
        /// </summary>
        private bool _commonGUIMeshVerticesChanged;


        /// <summary>
        /// Vertices of the freshly created unit mesh; fitting stretches them to the fitted width
        /// and height and shifts them to the lower-left corner.
        /// </summary>
        private  Vector3[] _unitMeshVertices;

        /// <summary>
        /// Builds three separate meshes with the same segment count, one each for the GUI, the grip
        /// renderer and the grip collider, so that changing one never changes another.
        /// </summary>
        private void Remesh()
        {
            if (horizontalSegments < 1)
            {
                LogError("Mesh must have at least one segment in each direction. Disabling");
                enabled = false;
            }

            CommonGUIMesh = MeshUtilities.CreateUnitMesh(horizontalSegments);
            CommonGUIMesh.name = "GUI mesh for " + name;
            GripRendererMesh = MeshUtilities.CreateUnitMesh(horizontalSegments);
            GripRendererMesh.name = "Grip renderer mesh for " + name;
            GripColliderMesh = MeshUtilities.CreateUnitMesh(horizontalSegments);
            GripColliderMesh.name = "Grip collider mesh for " + name;


            // Until the first fit, the flat vertices are the unit vertices.
            _unitMeshVertices = CommonGUIMesh.vertices;
            _commonGUIMeshFlatVertices = CommonGUIMesh.vertices;
            MeshShape = MeshShape.Flat;
        }

        private void UpdateMeshesWithNewVertices()
        {
            if (!_commonGUIMeshVerticesChanged) return;
            // The flag is cleared before the rebuild, so the work runs once for each vertex
            // change.
            _commonGUIMeshVerticesChanged = false;
            CommonGUIMesh.RecalculateNormals();
            CommonGUIMesh.RecalculateBounds();
            UpdateGripMeshes();
        }

        /// <summary>
        /// The grips are built from the GUI mesh bounds, which must already be recalculated; the
        /// caller does that just before.
        /// </summary>
        private void UpdateGripMeshes()
        {
            // Avoids dividing by a near-zero height.
            if (CommonGUIMesh.bounds.size.y < float.Epsilon) return;

            //Collider
            var commonVertices = CommonGUIMeshVertices;
            // Scales the current GUI vertices, flat or bent, to the collider height. Example: a
            // GUI 0.64 high with a 0.032 grip gives a factor of 0.05.
            float xFactor = 1, yFactor = gripColliderHeight / CommonGUIMesh.bounds.size.y;
            float zFactor = 1;
            GripColliderMeshVertices = MeshUtilities.Stretch(in commonVertices, in xFactor, in yFactor, in zFactor);

            var colliderVertices = GripColliderMeshVertices;
            // Moves the collider down so its top meets the GUI's bottom. Example: a GUI spanning y
            // 0.2–0.84 scaled by 0.05 spans 0.01–0.042; a shift of 0.2 − 0.042 = 0.158 places it
            // at 0.168–0.2.
            Vector3 gripColliderTargetCenter = new Vector3(0, MeshUtilities.YMin(CommonGUIMeshVertices) - MeshUtilities.YMax(GripColliderMeshVertices), 0);
            GripColliderMeshVertices = MeshUtilities.Shift(in colliderVertices, in gripColliderTargetCenter);

            GripColliderMesh.RecalculateNormals();
            GripColliderMesh.RecalculateBounds();


            //Renderer
            switch (gripRenderingSize)
            {
                // A Large grip is drawn exactly where the collider is.
                case GripSize.Large:
                    GripRendererMeshVertices = GripColliderMeshVertices;
                    break;
                default:
                    // Other sizes draw a bar 70% as wide as the flat GUI and 30% as high as the
                    // collider (0.0096 for a 0.032 collider), centred across the flat GUI and
                    // vertically on the collider.
                    float gripRendererWidth = 0.7f;

                    float gripRendererHeight = .3f * gripColliderHeight;
                    xFactor = gripRendererWidth;
                    yFactor = gripRendererHeight / CommonGUIMesh.bounds.size.y;
                    zFactor = 1;
                    GripRendererMeshVertices = MeshUtilities.Stretch(in _commonGUIMeshFlatVertices, in xFactor, in yFactor, in zFactor);

                    var rendererVertices = GripRendererMeshVertices;
                    Vector3 gripRendererTargetCenter = new Vector3(MeshUtilities.XCenter(_commonGUIMeshFlatVertices) - MeshUtilities.XCenter(GripRendererMeshVertices),
                        MeshUtilities.YCenter(GripColliderMeshVertices) - MeshUtilities.YCenter(GripRendererMeshVertices), 0);
                    GripRendererMeshVertices = MeshUtilities.Shift(in rendererVertices, in gripRendererTargetCenter);

                    if (TargetMeshShape != MeshShape.Cylindrical)
                        return;

                    var subdividedVertices = GripRendererMeshVertices;
                    // Bent on the same radius and around the same full-texture centre as the GUI,
                    // then centred on the collider again, because bending pulls x toward the
                    // centre.
                    GripRendererMeshVertices = BendIntoSemiCylinder(subdividedVertices, curvatureRadius, _maxGUIMeshBounds);
                    subdividedVertices = GripRendererMeshVertices;
                    gripRendererTargetCenter = new Vector3(MeshUtilities.XCenter(GripColliderMeshVertices) - MeshUtilities.XCenter(GripRendererMeshVertices),
                        MeshUtilities.YCenter(GripColliderMeshVertices) - MeshUtilities.YCenter(GripRendererMeshVertices), 0);
                    GripRendererMeshVertices = MeshUtilities.Shift(in subdividedVertices, in gripRendererTargetCenter);

                    break;
            }


            GripRendererMesh.RecalculateNormals();
            GripRendererMesh.RecalculateBounds();
            // Marker at the smallest x and y of the rendered grip, with z taken from the vertex at
            // that minimum corner.
            gripRendererMeshBottomLeft.transform.localPosition =
                new Vector3(MeshUtilities.XMin(GripRendererMeshVertices), MeshUtilities.YMin(GripRendererMeshVertices),
                    MeshUtilities.ZAtMinXY(GripRendererMeshVertices));
        }


        /// <summary>
        /// Builds the flat GUI vertices covering only the on-screen element area and maps their UVs
        /// onto the matching texture region.
        /// </summary>
        private void FitCommonGUIMeshVerticesToGUIPixels()
        {
            var localContentRect = uiDocument.rootVisualElement.contentRect;

            // A NaN content rect means layout has not run yet; the mesh is left as it is.
            if (float.IsNaN(localContentRect.xMin)) return;

            var elementBounds = ElementBounds();


            // Element bounds are scaled by the panel settings scale into texture pixels and
            // converted to integers.
            _guiPixelBounds.CopyFrom(elementBounds.Scale(uiDocument.panelSettings.scale).ToRectBoundsInt());

            // A rectangle 3 pixels or less in either direction hides the panel.
            if (_guiPixelBounds.Width <= 3 || _guiPixelBounds.Height <= 3)
            {
                Hidden = true;
                return;
            }

            Hidden = false;

            // Unchanged bounds return here, so the vertices are not reassigned and the changed
            // flag stays false.
            if (_lastFitGUIPixelBounds != null && _guiPixelBounds.Equals(_lastFitGUIPixelBounds)) return;

            _guiMeshBounds.XMin = _guiPixelBounds.XMin * PixelToWorld;
            _guiMeshBounds.XMax = _guiPixelBounds.XMax * PixelToWorld;

            // UI y grows downward while mesh y grows upward, so y is flipped against the top.
            // Example: texture height 1080 gives a top of 1.08; pixels 100–500 become mesh y
            // 0.58–0.98.
            _guiMeshBounds.YMin = _maxGUIMeshBounds.YMax - _guiPixelBounds.YMax * PixelToWorld;
            _guiMeshBounds.YMax = _maxGUIMeshBounds.YMax - _guiPixelBounds.YMin * PixelToWorld;
            // Clamped with Limit against the full-texture mesh bounds.
            _guiMeshBounds.CopyFrom(_guiMeshBounds.Limit(_maxGUIMeshBounds));

            _lastFitGUIPixelBounds.CopyFrom(_guiPixelBounds);

            float xFactor = _guiMeshBounds.Width,
                yFactor = _guiMeshBounds.Height,
                zFactor = 1;
            // Stretches the unit vertices to the fitted size and shifts them to the fitted
            // lower-left corner.
            var vertices = MeshUtilities.Stretch(in _unitMeshVertices, in xFactor, in yFactor, in zFactor);
            Vector3 center = new Vector3(_guiMeshBounds.XMin, _guiMeshBounds.YMin, 0);
            vertices = MeshUtilities.Shift(in vertices, in center);
            CommonGUIMeshVertices = vertices;
            // UVs are taken relative to the full texture, so each vertex samples the pixel it
            // covers.
            CommonGUIMesh.uv = MeshUVs(CommonGUIMeshVertices, _maxGUIMeshBounds);
            // Stored as the new flat source, and the shape is reset to Flat so that UpdateMeshes
            // bends it again if the target is Cylindrical.
            _commonGUIMeshFlatVertices = CommonGUIMeshVertices;
            MeshShape = MeshShape.Flat;        }
        
        /// <summary>
        /// Pixel bounds of the elements in this frame.
        /// </summary>
        private readonly RectBoundsInt _guiPixelBounds = new RectBoundsInt();
        private readonly RectBoundsInt _maxGUIPixelBounds = new RectBoundsInt();
        /// <summary>
        /// Pixel bounds used in the last refit; comparing with them skips identical refits.
        /// </summary>
        private readonly RectBoundsInt _lastFitGUIPixelBounds = new RectBoundsInt();

        private readonly RectBoundsFloat _guiMeshBounds = new RectBoundsFloat();
        /// <summary>
        /// Full-texture bounds in mesh units; they are the reference for UVs and for the bend
        /// centre.
        /// </summary>
        private readonly RectBoundsFloat _maxGUIMeshBounds = new RectBoundsFloat();

        private IPanel UIToolkitPanel => uiDocument.rootVisualElement.panel;
        /// <summary>
        /// Reads a shared dictionary keyed by UI Toolkit panel; a panel with no entry counts as
        /// clean, so the element list is only filled once something marks the tree dirty.
        /// </summary>
        private bool TreeIsDirty
        {
            get => WelveNixVisualElement.TreeIsDirty.ContainsKey(UIToolkitPanel) && WelveNixVisualElement.TreeIsDirty[UIToolkitPanel];
            set => WelveNixVisualElement.TreeIsDirty[UIToolkitPanel] = value;
        }

        /// <summary>
        /// Static, so while any panel's query is pending, no panel starts another one.
        /// </summary>
        private static bool _queryingTree;
        /// <summary>
        /// Started without being awaited; after the given number of frames it rebuilds the element
        /// list and clears the dirty flag.
        /// </summary>
        private async Task QueryTree(int framesToDelay = 5)
        {
            _queryingTree = true;
            await Async.WaitForFrames(framesToDelay);
            _elementsAffectingBounds.Clear();
            _elementsAffectingBounds.AddRange(QueryElementsThatShouldAffectBounds(uiDocument.rootVisualElement));
            TreeIsDirty = false;
            _queryingTree = false;
        }

        private readonly List<VisualElement> _elementsAffectingBounds = new List<VisualElement>();

        /// <summary>
        /// Unions the world bounds of the cached elements; while a query is pending, the list from
        /// the last query is used.
        /// </summary>
        private RectBoundsFloat ElementBounds()
        {
            if (!_queryingTree && TreeIsDirty)
#pragma warning disable CS4014
                QueryTree();
#pragma warning restore CS4014

            RectBoundsFloat result = new RectBoundsFloat();

            bool rectInitialized = false;
            // Elements 1 pixel wide or less are ignored; if none remain, the new RectBoundsFloat
            // is returned untouched.
            foreach (var element in _elementsAffectingBounds.Where(item => Math.Abs(item.worldBound.xMax - item.worldBound.xMin) > 1f))
            {
                
                if (!rectInitialized)
                {
                    result.XMin = element.worldBound.xMin;
                    result.YMin = element.worldBound.yMin;
                    result.XMax = element.worldBound.xMax;
                    result.YMax = element.worldBound.yMax;
                    rectInitialized = true;
                }
                
                result.XMin = Mathf.Min(result.XMin, element.worldBound.xMin);
                result.XMax = Mathf.Max(result.XMax, element.worldBound.xMax);
                result.YMin = Mathf.Min(result.YMin, element.worldBound.yMin);
                result.YMax = Mathf.Max(result.YMax, element.worldBound.yMax);
            }

            return result;
        }

        /// <summary>
        /// Collects every element below the root and keeps those that pass
        /// ElementShouldAffectBounds.
        /// </summary>
        private static List<VisualElement> QueryElementsThatShouldAffectBounds(VisualElement parent)
            => UIToolkitUtilities.QueryAll<VisualElement>(parent).Where(ElementShouldAffectBounds).ToList();


        private static bool ElementShouldAffectBounds(VisualElement element)
        {
            if (element is TemplateContainer) return false;
            // Only elements whose picking mode is Position count; template containers and elements
            // that ignore picking are left out.
            if (element.pickingMode != UIEPickingMode.Position) return false;

            // Content inside list or scroll views is left out, except under the log list panel.
            if ((element.HasAncestorOfType<ListView>() || element.HasAncestorOfType<ScrollView>())
                && !element.HasAncestor(UIToolkitElements.LogListPanel))
                return false;

            if (element.name.Equals("dropdown-blocking-layer"))
                return false;

            return true;
        }

        /// <summary>
        /// Maps each vertex into the 0–1 range of the reference bounds. Example: x 0.96 in bounds
        /// 0–1.92 gives u 0.5.
        /// </summary>
        private static Vector2[] MeshUVs(in Vector3[] vertices, in RectBoundsFloat referenceUVBounds)
        {
            Vector2[] res = new Vector2[vertices.Length];
            for (var i = 0; i < res.Length; i++)
            {
                res[i].x = (vertices[i].x - referenceUVBounds.XMin) / referenceUVBounds.Width;
                res[i].y = (vertices[i].y - referenceUVBounds.YMin) / referenceUVBounds.Height;
            }

            return res;
        }


        /// <summary>
        /// Panels aim for a cylindrical mesh unless told otherwise.
        /// </summary>
        private MeshShape _targetMeshShape = MeshShape.Cylindrical;

        private MeshShape TargetMeshShape
        {
            get => _targetMeshShape;
            set
            {
                _targetMeshShape = value;
        
                // Every child is assigned the same shape, and each one passes it on to its own
                // children.
                foreach (var child in _childPanels)
                    child.TargetMeshShape = value;
            }
        }

        private MeshShape _meshShape;

        /// <summary>
        /// Rebuilds vertices only when the shape changes, with one exception: a cylinder is bent
        /// again when curvatureRadius differs from the radius last applied, so editing the radius
        /// takes effect on the next frame.
        /// </summary>
        private MeshShape MeshShape
        {
            get => _meshShape;
            set
            {
                //has shape actually changed?
                if (value == _meshShape)
                {
                    if (value != MeshShape.Cylindrical) return;
                    if (Math.Abs(curvatureRadius - _lastAppliedCurvatureRadius) < float.Epsilon) return;
                }
                _meshShape = value;

                switch (value)
                {
                    case MeshShape.Flat:
                        FlattenMesh();
                        break;
                    case MeshShape.Cylindrical:
                        CurveMeshToCylinder();
                        break;
                    case MeshShape.None:
                        break;
                }
            }
        }

        private void FlattenMesh()
        {
            CommonGUIMeshVertices = _commonGUIMeshFlatVertices;
        }

        public float curvatureRadius = 1f;
        private const float MinimumCurvatureRadius = 0.01f;
        private float _lastAppliedCurvatureRadius;

        private void CurveMeshToCylinder()
        {
            // Radii below 0.01 leave the vertices unbent and leave the last applied radius as it
            // was.
            if (curvatureRadius < MinimumCurvatureRadius) return;
            _lastAppliedCurvatureRadius = curvatureRadius;
            CommonGUIMeshVertices = BendIntoSemiCylinder(_commonGUIMeshFlatVertices, curvatureRadius, _maxGUIMeshBounds);
        }

        /// <summary>
        /// Wraps the mesh horizontally around a vertical cylinder centred on the reference bounds,
        /// keeping y; using the full-texture bounds puts every fitted rectangle on the same curve.
        /// </summary>
        private static Vector3[] BendIntoSemiCylinder(in Vector3[] vertices, in float radius, in RectBoundsFloat referenceBounds)
        {
            Vector3[] res = new Vector3[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                // The horizontal offset from the centre divided by the radius becomes an angle, so
                // arc length is kept. Example: radius 1, centre 0.96, vertex x 0 gives −0.96 rad,
                // x ≈ 0.141 and z ≈ −0.426; the centre stays at z 0.
                var z = (vertices[i].x - referenceBounds.Center.x) / radius;
                res[i].x = referenceBounds.Center.x + radius * Mathf.Sin(z);
                res[i].y = vertices[i].y;
                res[i].z = radius * (Mathf.Cos(z) - 1);
            }

            return res;
        }

        #endregion
    }
}
