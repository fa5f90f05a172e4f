/*
 * Builds the inspector panel for one structural element from a UXML template that is loaded once
 * and shared by all instances. The constructor locates the expandable header, two list views, a
 * colour button, a wireframe switch and two draggable add buttons. Bind must come after that: it
 * links the element and the control both ways, sets the title, makes the add buttons draggable and
 * wires the lists to the element's surface points and orientations. It then starts colour polling,
 * hooks the colour picker click and binds the wireframe switch.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.GeoModeling;
using WelveNia.Container.Advanced;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.InputControls;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Scripting;

namespace WelveNia.Advanced
{
    public class StructuralElementControl : WelveNixVisualElementInput
    {

        public ExpandDown ExpandDown;
        /// <summary>
        /// Static, so the first construction loads the template through the addressable loader and
        /// later instances reuse it.
        /// </summary>
        private static VisualTreeAsset _template;
        public readonly ListView surfacePointsList;
        public readonly ListView orientationsList;
        public StructuralElement _boundStructuralElement;
        private readonly IconButtonWithLabel _colorPickerButton;
        private readonly SwitchControl _wireframeSwitch;
        private readonly DraggableObjectControl _addSurfacePointButton;

        private readonly DraggableObjectControl _addOrientationButton;

        /// <summary>
        /// This must be assigned before the colour button is clicked. It receives the button and a
        /// getter, so the picker reads whichever element is bound at click time.
        /// </summary>
        public static Func<WelveNixVisualElementInput, Func<StructuralElement>, Task> OpenColorPickerAction;

        public StructuralElementControl()
        {
            var templateAddress = "GeomodelingUXML/structural-element.uxml";
            _template ??= MelveNexLoader.Addressable<VisualTreeAsset>(templateAddress);
            // Adds only the first child of the instantiated tree, not its container. First throws
            // InvalidOperationException if the template has no children.
            var elementFromUxml = _template.Instantiate().Children().First();
            hierarchy.Add(elementFromUxml);
            ExpandDown = this.Q<ExpandDown>();
            ExpandDown.ListElement.style.minWidth = 0;
            surfacePointsList = ExpandDown.contentContainer.Q<ListView>("surface-points-list");
            orientationsList = ExpandDown.contentContainer.Q<ListView>("orientations-list");
            // The foldouts inside both lists start collapsed.
            surfacePointsList.Q<Foldout>().value = false;
            orientationsList.Q<Foldout>().value = false;
            ExpandDown.ListElement.AddToClassList("dp12-solid");
            ExpandDown._expansionPanelLower.AddToClassList("dp02-solid");
            _colorPickerButton = ExpandDown.Q<IconButtonWithLabel>("color-picker-button");
            _colorPickerButton.RegisterToggleState();
            _wireframeSwitch = ExpandDown.Q<SwitchControl>("wireframe-switch");
            _addSurfacePointButton = ExpandDown.Q<DraggableObjectControl>("geomodeling-inspector-add-surface-point");
            _addOrientationButton = ExpandDown.Q<DraggableObjectControl>("geomodeling-inspector-add-orientation");


            ExpandDown.PostInit();
        }

        /// <summary>
        /// Binds a structural element to the control.
        /// </summary>
        public void Bind(StructuralElement structuralElement)
        {
            // Sets the back-reference so the element can reach this control.
            structuralElement.StructureElementControl = this;
            _boundStructuralElement = structuralElement;
            ExpandDown.ListElement._label1Text = structuralElement.Name;
            ExpandDown.ListElement.SetLabels();
            _addSurfacePointButton.MakeButtonDraggable(structuralElement.Object3D, Object3DType.SurfacePoint);
            _addOrientationButton.MakeButtonDraggable(structuralElement.Object3D, Object3DType.Orientation); 
            
            void PopulateList()
            {
                var surfacePointList = surfacePointsList;
                var orientationList = orientationsList;
                
                InterpolationInput interpolationInputPerElement = structuralElement.InterpolationInputPerElement;
                {
                    var pointsSource = interpolationInputPerElement._surfacePoints;;
                    // Lists are wired only while itemsSource is still null, so a second Bind on
                    // the same control keeps the first element's collections and callbacks.
                    if (surfacePointList.itemsSource == null)
                    {
                        surfacePointList.itemsSource = pointsSource;
                        // Rows come from makeItem, so the cast holds. A null entry leaves the
                        // row's previous title in place.
                        surfacePointList.bindItem = (e, i) =>
                        {
                            var item = (SurfacePointsControl)e;
                            var surfacePoint = (SurfacePoint)surfacePointList.itemsSource[i];
                            if (surfacePoint == null) 
                                return;
                            item.SetTitle(surfacePoint.Name);
                        };
                        // Captures the structuralElement argument of this Bind call, while the
                        // orientation rows below read the _boundStructuralElement field when each
                        // row is created.
                        surfacePointList.makeItem = () => new SurfacePointsControl(structuralElement);
                    }
                }

                {
                    var list = interpolationInputPerElement._orientations;
                    if (orientationList.itemsSource == null)
                    {
                        orientationList.itemsSource = list;
                        orientationList.bindItem = (e, i) =>
                        {
                            var item = (OrientationsControl)e;
                            var surfacePoint = (Orientation)orientationList.itemsSource[i];
                            if (surfacePoint == null) 
                                return;
                            item.SetTitle(surfacePoint.Name);
                        };
                        orientationList.makeItem = () => new OrientationsControl(_boundStructuralElement);
                    }
                }
            }

            PopulateList();


            // An exception thrown while scheduling or subscribing is logged instead of propagated,
            // so the wireframe switch is still set up.
            try
            {
                SetupColorPicker();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            SetupWireframeToggle();
        }

        private void SetupColorPicker()
        {
            // Reapplies the bound element's colour to the button icon, left border, header icon
            // and both add-button icons every 200 ms, so a colour change shows within that
            // interval.
            schedule.Execute(() =>
            {
                _colorPickerButton.Icon.style.unityBackgroundImageTintColor = _boundStructuralElement.Color;
                style.borderLeftColor = _boundStructuralElement.Color;
                ExpandDown.ListElement.Icon.style.unityBackgroundImageTintColor = _boundStructuralElement.Color;
                _addSurfacePointButton.Icon.style.unityBackgroundImageTintColor = _boundStructuralElement.Color;
                _addOrientationButton.Icon.style.unityBackgroundImageTintColor = _boundStructuralElement.Color;
            }).Every(200);

            // Subscribes with +=, so each Bind call adds one more handler and a click then runs
            // the action once per Bind.
            _colorPickerButton.Button.clicked += async () =>
            {
                await OpenColorPickerAction(_colorPickerButton, () => _boundStructuralElement);   
            };

        }

        private void SetupWireframeToggle()
        {
            // Keeps the switch in step with the bound element's WireframeSurface property, read
            // through the getter.
            _wireframeSwitch.BindToProperty(_boundStructuralElement, () => _boundStructuralElement.WireframeSurface);
        }

        public void SetTitle(string title)
        {
            // The label text alone does not refresh the display; SetLabels applies it.
            ExpandDown.ListElement._label1Text = title;
            ExpandDown.ListElement.SetLabels();
        }


        [Preserve]
        public new class UxmlFactory : UxmlFactory<ExplorerGroupControl, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new()
                { name = "IconAddress", defaultValue = "" };

            public UxmlTraits()
            {
            }

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
