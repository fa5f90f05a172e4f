using MelveNex.Core.Data;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;
using TextField = UnityEngine.UIElements.TextField;

namespace WelveNia.Container.Blocks
{
    /// <summary>
    /// This class defines a control associated with displaying information in a Image Container.  Reference the annotation-block-image.uxml file 
    /// to see how the control was constructed.
    /// </summary>
    public class ImageBlockControl : WelveNixVisualElement
    {
        public readonly TextFieldSingleLine textFieldControl;
        public readonly TextField imagePathTextField;
        public readonly Button openExplorer;
        public readonly Button OpenViewer;
        public readonly Button UploadImage;
        public readonly TextField BlockName;
        public readonly VisualElement ImageThumbnail;

    
        /// <summary>
        /// Image panel: path field with an explorer button, viewer and upload buttons, a thumbnail
        /// and a name. It derives from WelveNixVisualElement, not BlockControl, so no base block
        /// elements are queried and no edit toggle is wired.
        /// </summary>
        public ImageBlockControl()
        {
            var imageElement =
                MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Annotations/annotation-block-image.uxml")
                    .Instantiate();
            hierarchy.Add(imageElement);

            textFieldControl = imageElement.Q<TextFieldSingleLine>("explorer-field");
            // The path text and the explorer button both belong to the same "explorer-field"
            // wrapper. The button is its trailing button.
            imagePathTextField = textFieldControl.TextFieldElement;
            openExplorer = textFieldControl.TrailingButton.Button;

            // The IconButtonWithLabel wrappers are not kept. Only their inner Buttons are exposed
            // for click handlers.
            OpenViewer = imageElement.Q<IconButtonWithLabel>("open-image-viewer-button").Button;
            UploadImage = imageElement.Q<IconButtonWithLabel>("upload-image-block-button").Button;
            ImageThumbnail = imageElement.Q<VisualElement>("image-thumbnail");
            BlockName = imageElement.Q<TextFieldSingleLine>("block-name").TextFieldElement;
            
            // Fixed width in pixels, set on the outer element after the template is attached.
            style.width = 350;
        }
        
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<ImageBlockControl, UxmlTraits>
        {
        }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
