/*
 * Builds an icon control with an optional shortened label from a UXML template, and lets a pointer
 * pick up a 3D object template from it. Outside XR, one static ghost copy is shared by all
 * instances. It jumps onto whichever control the pointer enters, takes that control's icon and
 * tint, and is moved by a Dragger. The static ActiveObject3D and IsDragging carry the picked
 * object and the drag state between the ghost's pointer handlers. In XR, pressing the control sets
 * ActiveObject3D and raises XRTriggerNewObject instead. UxmlTraits.Init copies the UXML attributes
 * in and then reruns PostInit.
 */
using System;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;

namespace WelveNia.InputControls
{
    public class DraggableObjectControl : WelveNixVisualElementInput
    {
        //UXML Props-------------------------------------------------
        internal string LabelText = "";
        internal string IconAddress;
        string _iconAddress2;
        //End UXML Props-------------------------------------------------

        public readonly WelveNixVisualElement control;
        readonly Label _label;
        /// <summary>
        /// Shared by every instance: only the first constructor loads it, and later instances reuse
        /// it.
        /// </summary>
        static VisualTreeAsset _template;
        public readonly VisualElement Icon;
        readonly VisualElement _icon2;

        /// <summary>
        /// One ghost for the whole class, created on the first non-XR MakeButtonDraggable call and
        /// reused by every draggable after that.
        /// </summary>
        static DraggableObjectControl _ghostIconButtonWithLabel;
        
        /// <summary>
        /// Set from pointer handlers and read across all instances; the ghost's pointer-up handler
        /// resets it to null.
        /// </summary>
        public static Object3D ActiveObject3D;
        public static bool XRTriggerNewObject;
        public static bool IsDragging;
        private Dragger _dragger;
        
        //----------------------------------------Initialisation----------------------------------------
        public DraggableObjectControl() : base()
        {
            string visualTreeAssetAddress = "UXML_Templates/InputControls/draggable-object.uxml";
            if (_template == null)
            {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>(visualTreeAssetAddress);
            }
            // Instantiate returns a container, and only its first child is added, so that extra
            // wrapper level is dropped.
            var template = _template.Instantiate().Children().First();

            name = "og-draggable";
            Add(template);

            control = this.Q<WelveNixVisualElement>(name: "icon-button-with-label");
            Icon = this.Q<VisualElement>(name: "icon-button-icon");
            _icon2 = this.Q<VisualElement>(name: "icon2");
            _label = this.Q<Label>(name: "draggable-object-label");
            
            // In the constructor LabelText is still empty and IconAddress still null, so this
            // hides the label and loads no image; UxmlTraits.Init calls PostInit again once the
            // attributes are set.
            PostInit();

            style.height = 42;
            style.width = 54;

            style.borderBottomLeftRadius = 5;
            style.borderBottomWidth = 2;
            style.borderBottomColor = new Color(1, 1, 1, 0.5f);
        }

        internal void PostInit()
        {
            SetLabel(LabelText);
            // The second icon is built only when the first icon address is set too.
            if (string.IsNullOrEmpty(IconAddress)) return;
            SetImage(IconAddress);
            if (string.IsNullOrEmpty(_iconAddress2)) return;
            ConstructCompoundedIcon();
        }

        /// <summary>
        /// When object3DType is None, the template's own type is used. Each call registers another
        /// pointer callback on this control, and the platform decides between the ghost drag path
        /// and the XR press path.
        /// </summary>
        public void MakeButtonDraggable(Object3D object3DTemplate, Object3DType object3DType = Object3DType.None)
        {

            if (object3DType == Object3DType.None)
            {
                object3DType = object3DTemplate.Object3DType;
            }
            
            //Reuse static visual elements per class for performance so we don't make new ones each time due to CPU cost
            if (AppConfig.Platform != Platform.XR)
            {
                if (_ghostIconButtonWithLabel == null)
                {
                    // Built with the same constructor, then parked off-screen at -100,-100 and
                    // made fully transparent with no border.
                    _ghostIconButtonWithLabel = new DraggableObjectControl { name = "ghost-draggable", style = { left = -100, top = -100 } };
                    // Although this is an instance method, it sets up only the static ghost, and
                    // it receives the template from whichever control created the ghost first.
                    SetUpGhostDraggableControl(object3DTemplate);
                    _ghostIconButtonWithLabel.style.borderBottomLeftRadius = 0;
                    _ghostIconButtonWithLabel.style.borderBottomWidth = 0;
                    _ghostIconButtonWithLabel.style.borderBottomColor = new Color(1, 1, 1, 0);
                    _ghostIconButtonWithLabel.style.opacity = 0;
                }

                // Ignored while a drag is in progress, so entering other controls mid-drag does
                // not swap the dragged object.
                RegisterCallback<PointerEnterEvent, Object3D>(async (evt, activeObject3D) =>
                {
                    if (IsDragging) return;
                    _ghostIconButtonWithLabel.SetImage(IconAddress);
                    _ghostIconButtonWithLabel.SetLabel("");
                    _ghostIconButtonWithLabel.Icon.style.unityBackgroundImageTintColor = activeObject3D.Color;
                    ActiveObject3D = activeObject3D;
                    // This assigns the type on the shared template object itself, not on a copy.
                    ActiveObject3D.Object3DType = object3DType;

                    _ghostIconButtonWithLabel.style.visibility = Visibility.Visible;
                    // Scale goes back to 1 before the move and is doubled only after the awaited
                    // move has finished.
                    _ghostIconButtonWithLabel.style.scale = new StyleScale(new Scale(new Vector3(1, 1, 1)));
                    await _ghostIconButtonWithLabel.MoveElementToPosition(UIToolkitElements.Screen, this);
                    _ghostIconButtonWithLabel.style.scale = new StyleScale(new Scale(new Vector3(1, 1, 1) * 2));
                }, object3DTemplate);
            }
            else
            {
                // The XR path has no ghost; pressing the control selects the template and sets the
                // flag, and nothing here clears that flag.
                RegisterCallback<PointerDownEvent>(evt =>
                {
                    ActiveObject3D = object3DTemplate;
                    ActiveObject3D.Object3DType = object3DType;
                    XRTriggerNewObject = true;
                });
            }

            // This tint is applied to this control's own icon on both paths.
            Icon.style.unityBackgroundImageTintColor = object3DTemplate.Color;
        }

        private void SetUpGhostDraggableControl(Object3D object3D)
        {
            _ghostIconButtonWithLabel.style.position = Position.Absolute;
            UIToolkitElements.Screen.Add(_ghostIconButtonWithLabel);

            // The Dragger is created only if the ghost has none yet.
            _ghostIconButtonWithLabel._dragger ??= new Dragger(_ghostIconButtonWithLabel);

            _ghostIconButtonWithLabel.RegisterCallback<PointerUpEvent>(e =>
            {
                IsDragging = false;
                _ghostIconButtonWithLabel.style.opacity = 0;
                ActiveObject3D = null;
                // Picking comes back on so the parked ghost can receive the next pointer down.
                _ghostIconButtonWithLabel.pickingMode = PickingMode.Position;
                _ghostIconButtonWithLabel.style.visibility = Visibility.Hidden;
            });

            _ghostIconButtonWithLabel.RegisterCallback<PointerDownEvent, Object3D>((_, activeObject3D) =>
            {
                IsDragging = true;
                _ghostIconButtonWithLabel.style.opacity = 1;
                // While dragging, the ghost is left out of picking, so elements under it can be
                // hit.
                _ghostIconButtonWithLabel.pickingMode = PickingMode.Ignore;
                
            }, object3D);
            
            _ghostIconButtonWithLabel.RegisterCallback<PointerLeaveEvent, Object3D>((_, activeObject3D) =>
            {
                if (IsDragging) return;
                // A pointer that passes over the ghost without pressing hides it again.
                _ghostIconButtonWithLabel.style.visibility = Visibility.Hidden;
            }, object3D);

            // The ghost starts hidden and appears only when the pointer enters a draggable
            // control.
            _ghostIconButtonWithLabel.style.visibility = Visibility.Hidden;
        }

        /// <summary>
        /// With no label, the icon is 15x15 inside a parent 20 wide; with a label, it narrows to
        /// 10x15 inside a parent 15 wide, leaving room for the second icon shown next.
        /// </summary>
        void ConstructCompoundedIcon()
        {
            if (string.IsNullOrEmpty(LabelText))
            {
                Icon.style.width = new StyleLength(15);
                Icon.style.height = new StyleLength(15);
                Icon.parent.style.width = new StyleLength(20);
            }
            else
            {
                Icon.style.width = new StyleLength(10);
                Icon.style.height = new StyleLength(15);
                Icon.parent.style.width = new StyleLength(15);

            }
            _icon2.style.display = DisplayStyle.Flex;
            SetImage(_iconAddress2, _icon2);
        }

        /// <summary>
        /// Targets the main Icon unless another element is passed. A failed load is logged as a
        /// warning and not rethrown, so the element keeps its previous background.
        /// </summary>
        private void SetImage(string address, VisualElement icon = null)
        {
            icon ??= Icon;
            try
            {
                var image = MelveNexLoader.Addressable<Texture2D>(address);
                icon.style.backgroundImage = image;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        void SetLabel(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                HideLabel();
            }
            else
            {
                // A label longer than 10 characters is cut to its first 10 plus a dot, so
                // "Temperature1" becomes "Temperatur.".
                if (text.Length > 10)
                {
                    ShowLabel();
                    _label.text = text[..10] + ".";
                }
                else
                {
                    ShowLabel();
                    _label.text = text;
                }
            }
        }

        /// <summary>
        /// The class swap must mirror ShowLabel, so that exactly one of the two layout classes
        /// stays on the control.
        /// </summary>
        private void HideLabel()
        {
            _label.style.display = DisplayStyle.None;
            control.AddToClassList("icon-button-standard");
            control.RemoveFromClassList("icon-button-with-label");
        }
        private void ShowLabel()
        {
            _label.style.display = DisplayStyle.Flex;
            control.AddToClassList("icon-button-with-label");
            control.RemoveFromClassList("icon-button-standard");
        }

        /// <summary>
        /// //Wrapper class to make attributes visible in UI Builder
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<DraggableObjectControl, UxmlTraits> { }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            /// <summary>
            /// These are the UXML attribute names that UI Builder reads: "IconAddress",
            /// "icons-address-2" and "Label".
            /// </summary>
            private readonly UxmlStringAttributeDescription _iconAddress = new() { name = "IconAddress", defaultValue = "" };
            private readonly UxmlStringAttributeDescription _iconAddress2 = new() { name = "icons-address-2", defaultValue = "" };
            private readonly UxmlStringAttributeDescription _labelText = new() { name = "Label", defaultValue = "" };
            

            /// <summary>
            /// The attributes are copied first and PostInit runs last, so the label and icons are
            /// built from the UXML values rather than the constructor's defaults.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                DraggableObjectControl itemIcon = ve as DraggableObjectControl;
                itemIcon.IconAddress = _iconAddress.GetValueFromBag(bag, cc);
                itemIcon._iconAddress2 = _iconAddress2.GetValueFromBag(bag, cc);
                itemIcon.LabelText = _labelText.GetValueFromBag(bag, cc);                
                GrabWelveNixValuesFromUxml(itemIcon, bag, cc);
                itemIcon.PostInit();
            }
        }

    }
}
