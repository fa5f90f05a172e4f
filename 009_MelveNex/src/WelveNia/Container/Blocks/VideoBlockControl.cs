/*
 * Builds the video annotation panel from its UXML template. It exposes a button that opens the
 * player, a 360 toggle, a path field with a trailing explorer button, and the block name. It
 * extends WelveNixVisualElement rather than BlockControl, so it has no base block lookups or edit
 * toggle, and it sets its own width.
 */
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
    /// This class defines a control associated with displaying information in a Video Container.  Reference the annotation-block-video.uxml file 
    /// to see how the control was constructed.
    /// </summary>
    public class VideoBlockControl : WelveNixVisualElement
    {
        public readonly Button OpenVideoButton;
        public readonly Toggle Is360Toggle;
        public readonly TextFieldSingleLine textFieldControl;
        public readonly TextField videoPathTextField;
        public readonly Button openExplorer;
        public readonly TextField BlockName;

        public VideoBlockControl()
        {
            var videoElement =
                MelveNexLoader.Addressable<VisualTreeAsset>(
                        "UXML_Templates/Containers/Annotations/annotation-block-video.uxml")
                    .Instantiate();
            hierarchy.Add(videoElement);
            
            // Both come from IconButtonWithLabel wrappers: the player button from its Button, the
            // 360 flag from its Toggle.
            OpenVideoButton = this.Q<IconButtonWithLabel>("open-video-player-button").Button;
            Is360Toggle = this.Q<IconButtonWithLabel>("is-360").Toggle;
            
            textFieldControl = videoElement.Q<TextFieldSingleLine>("explorer-field");
            videoPathTextField = textFieldControl.TextFieldElement;
            // The explorer button is the trailing button of the same single-line field that holds
            // the path.
            openExplorer = textFieldControl.TrailingButton.Button;
            BlockName = videoElement.Q<TextFieldSingleLine>("block-name").TextFieldElement;
            
            // A fixed 350-pixel width set inline, which takes precedence over widths from
            // stylesheets.
            style.width = 350;
        }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<VideoBlockControl, UxmlTraits>
        {
        }

        /// <summary>
        /// Init only forwards to WelveNixVisualElement.UxmlTraits.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixVisualElement.UxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
