/*
 * Draws one breadcrumb entry as a row holding a toggle, a 16-pixel icon and a text button, all
 * built in code. PaintBreadcrumb sets the icon tint and button text, then picks the icon. One
 * overload loads an addressable path chosen by annotation block type; the other uses a texture
 * held by MelveNexLoader, chosen by content type. Both throw ArgumentOutOfRangeException for kinds
 * they don't map, after the tint and text have already changed.
 */
using System;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.InputControls.Advanced
{
    public class BreadcrumbsControls : WelveNixVisualElementContainer
    {

        public Button Button;

        public Toggle Toggle;

        public VisualElement Icon;



        [Preserve]
        public new class UxmlFactory : UxmlFactory<BreadcrumbsControls, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                var colorElement = ve as BreadcrumbsControls;
                base.Init(ve, bag, cc);
                // Only the shared base attributes are read; this control declares none of its own.
                GrabWelveNixValuesFromUxml(colorElement, bag, cc);
            }
        }

        public BreadcrumbsControls()
        {
            ConstructElement();
            // Children sit side by side in the order they are added: toggle, icon, button.
            style.flexDirection = FlexDirection.Row;
            style.alignItems = Align.Center;
        }


        private void ConstructElement()
        {
            Toggle = new Toggle
            {
                name = "breadcrumb-toggle"
            };

            // Starts unchecked.
            Toggle.value = false;
            Toggle.AddToClassList("dropdown-toggle");
            Toggle.AddToClassList("foldout-toggle");
            this.Button = new Button
            {
                name = "breadcrumb1"
            };

            // Placeholder text until PaintBreadcrumb sets the real label.
            Button.text = "Bread1";
            Button.AddToClassList("icon-button-standard");
            Button.AddToClassList("breadcrumb-base");
            Button.AddToClassList("breadcrumb");

            Icon = new VisualElement
            {
                style =
                {
                    width = 16,
                    height = 16
                }
            };
            Icon.AddToClassList("icon");
            Icon.AddToClassList("button-icon");
            // Default icon shown until PaintBreadcrumb replaces it.
            SetImage("icons-white/database.png", Icon);
            Add(Toggle);
            Add(Icon);
            Add(Button);
        }


        public void SetImage(Texture2D iconTexture, VisualElement icon = null)
        {
            // A null target means this element's own Icon.
            icon ??= this.Icon;

            icon.style.backgroundImage = iconTexture;
        }


        public void SetImage(string address, VisualElement icon = null)
        {
            // A failed load is logged as a warning and leaves the current icon unchanged.
            try
            {
                var texture = MelveNexLoader.Addressable<Texture2D>(address);
                SetImage(texture, icon);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }


        public void PaintBreadcrumb(StyleColor styleUnityBackgroundImageTintColor, string breadcrumbsText, BaseBlock blockType)
        {
            Icon.style.unityBackgroundImageTintColor = styleUnityBackgroundImageTintColor;
            Button.text = breadcrumbsText;


            // Cases match by runtime type from top to bottom, so a subclass of an earlier listed
            // type takes that earlier case.
            switch (blockType)
            {
                case AnnotationNoteBlock:
                    SetImage("icons-white/file-text.png");
                    break;


                case AnnotationSketchBlock:
                    SetImage("icons-white/pen-tool.png");

                    break;

                case AnnotationCalloutBlock:
                    SetImage("icons-white/tag.png");
                    break;

                case AnnotationClipBlock:
                    SetImage("icons-white/crop.png");
                    break;

                case AnnotationViewBlock:
                    SetImage("icons-white/camera.png");
                    break;
                case AnnotationSensorBlock:
                    SetImage("icons-white/command.png");
                    break;


                // Any other block type, including null, falls here and throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(blockType));
            }
        }


        public void PaintBreadcrumb(StyleColor styleUnityBackgroundImageTintColor, string breadcrumbsText, MelveNexContentType contentType)
        {
            Icon.style.unityBackgroundImageTintColor = styleUnityBackgroundImageTintColor;
            Button.text = breadcrumbsText;


            // Unlike the block overload, these icons are textures already held by MelveNexLoader
            // rather than loaded by address.
            switch (contentType)
            {
                case MelveNexContentType.Space:


                    SetImage(MelveNexLoader.SpaceIcon);


                    break;


                case MelveNexContentType.StaticMesh:


                    SetImage(MelveNexLoader.MeshIcon);


                    break;


                case MelveNexContentType.Volume:


                    SetImage(MelveNexLoader.VolumeIcon);


                    break;


                case MelveNexContentType.Object3D:
                    SetImage(MelveNexLoader.Object3DIcon);

                    break;

                // ParticleVolume returns without changing the icon, so the previous image stays.
                case MelveNexContentType.ParticleVolume:

                    break;
                // These types have no icon and throw with the offending value attached.
                case MelveNexContentType.Well:
                case MelveNexContentType.Workspace:
                case MelveNexContentType.ClippingPrimitive:
                case MelveNexContentType.Probe:
                case MelveNexContentType.RemoteSpace:
                case MelveNexContentType.None:
                default:
                    throw new ArgumentOutOfRangeException(nameof(contentType), contentType, null);
            }
        }
    }
}
