/*
 * Shows one annotation view block: its name, its thumbnail and the state of its sharing link. The
 * constructor clones a UXML template, keeps references to its named controls and wires the edit
 * toggle to the name field. UpdateControl then fills those controls from an AnnotationViewBlock.
 * Which sharing controls appear depends on whether the space-administration mod is applied,
 * whether the block has been shared and whether its link has expired.
 */
using MelveNex.Core.Data.MelveNexContent.Blocks;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.InputControls.TextFields;

namespace WelveNia.Container.Blocks
{
    using System.Linq;
    using MelveNex.Core.PrimalRoutines;
    using UnityEngine.UIElements;
    using Preservation = UnityEngine.Scripting.PreserveAttribute;

    public class ViewBlockControl : BlockControl
    {
        public readonly SwitchControl ShowToggle;
        public readonly IconButtonWithLabel ZoomButton;
        public readonly IconButtonWithLabel CaptureButton;
        public readonly IconButtonWithLabel SummonButton;
        public readonly TextButtonWithIcon ShareButton;
        readonly WelveNia.Container.Lists.ListElement4 _sharingContainer;
        readonly Label _linkLabel;
        public readonly IconButtonWithLabel CopyLinkButton;
        public readonly VisualElement CodeImage;
        public readonly IconButtonWithLabel ShowCodeButton;
        readonly Label _linkExpirationLabel;
        public readonly IconButtonWithLabel RefreshLinkButton;
        public readonly VisualElement Thumbnail;
        public readonly TextFieldSingleLine BlockName;

        public ViewBlockControl()
        {
            // Only the first child of the cloned tree is kept and added to the hierarchy, so the
            // named queries below search that child's subtree.
            var asset = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Annotations/annotation-block-view.uxml");
            var template = asset.Instantiate().Children().First();
            hierarchy.Add(template);

            // Each query returns null if the template has no element with that name and type.
            ShowToggle = this.Q<SwitchControl>("show-toggle");
            ZoomButton = this.Q<IconButtonWithLabel>("zoom-button");
            CaptureButton = this.Q<IconButtonWithLabel>("capture-button");
            SummonButton = this.Q<IconButtonWithLabel>("summon-button");
            ShareButton = this.Q<TextButtonWithIcon>("share-view-button");
            _sharingContainer = this.Q<WelveNia.Container.Lists.ListElement4>("sharing-container");
            _linkExpirationLabel = this.Q<Label>("link-expiration-label");
            RefreshLinkButton = this.Q<IconButtonWithLabel>("refresh-link-button");
            _linkLabel = this.Q<Label>("link-label");
            CopyLinkButton = this.Q<IconButtonWithLabel>("copy-link-button");
            CodeImage = this.Q<VisualElement>("code-image");
            ShowCodeButton = this.Q<IconButtonWithLabel>("show-code-button");

            Thumbnail = this.Q<VisualElement>("thumbnail");
            BlockName = this.Q<TextFieldSingleLine>("block-name");
            // The name field starts inactive; only the edit-block toggle below turns editing on.
            BlockName.DeactivateField();
            
            var editBlockName = template.Q<IconButtonWithLabel>("edit-block");
            // Each toggle change copies its checked state to the name field: checked activates
            // editing, unchecked deactivates it.
            editBlockName.RegisterToggleState(() =>
            {
                if (editBlockName.ToggleStateChecked) BlockName.ActivateField();
                else BlockName.DeactivateField();
            });
            // Called once the template is in the hierarchy, so these calls can reach its elements.
            QueryBaseBlockElements();
            MelveNex.Core.Data.GUI.LiquidpediaEntry.TryToRegisterAllTooltips(this);
        }

        /// <summary>
        /// Can be called again for each refresh. Every display value it touches is set on each
        /// path, except that the expired path leaves the link label's text and the code image's
        /// background as they were.
        /// </summary>
        public void UpdateControl(AnnotationViewBlock viewBlock)
        {
            BlockName.TextFieldElement.value = viewBlock.Name;
            // A null thumbnail clears the background through the null Texture2D cast; otherwise
            // the texture is wrapped in a StyleBackground.
            Thumbnail.style.backgroundImage = viewBlock.Thumbnail is null 
                ? (UnityEngine.Texture2D)null : new StyleBackground(viewBlock.Thumbnail);
            
            var spaceAdmin = MelveNex.Core.Data.AppConfig.AppliedMods.HasFlag(MelveNex.Core.Data.WelveNixMods.SpaceAdministration);
            var expired = viewBlock.SharingLink.HasExpired;
            // For an administrator, the share button shows only before sharing and the sharing
            // container only after, so exactly one of the two is visible. For anyone else, both
            // are hidden.
            ShareButton.style.display = !spaceAdmin || viewBlock.HasBeenShared ? DisplayStyle.None : DisplayStyle.Flex;
            _sharingContainer.style.display = spaceAdmin && viewBlock.HasBeenShared ? DisplayStyle.Flex : DisplayStyle.None;
            // An expired link hides the link, the copy button, the code image and the show-code
            // button. It returns before the URL or the expiry count is written.
            if (expired)
            {
                _linkExpirationLabel.text = "Link expired.";
                _linkLabel.style.display = DisplayStyle.None;
                CopyLinkButton.style.display = DisplayStyle.None;
                CodeImage.style.display = DisplayStyle.None;
                ShowCodeButton.style.display = DisplayStyle.None;
                return;
            }

            _linkLabel.text = viewBlock.SharingLink.Url;
            // For example, 3 days left gives Expires in 3 days.
            _linkExpirationLabel.text = $"Expires in {viewBlock.SharingLink.ExpirationDaysFromNow} days.";
            _linkLabel.style.display = DisplayStyle.Flex;
            CopyLinkButton.style.display = DisplayStyle.Flex;
            CodeImage.style.display = DisplayStyle.Flex;
            ShowCodeButton.style.display = DisplayStyle.Flex;
            // A null code clears the image in the same way as the thumbnail above.
            CodeImage.style.backgroundImage = viewBlock.SharingLink.Code is null
                ? (UnityEngine.Texture2D)null : new StyleBackground(viewBlock.SharingLink.Code);
        }

        #region MVVM

        /// <summary>
        /// Zero-args constructor, required for UXML use.
        /// </summary>
        [Preservation]
        public new class UxmlFactory : UxmlFactory<ViewBlockControl, UxmlTraits> { }

        [Preservation]
        public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
        {
            /// <summary>
            /// Adds no attributes of its own; only the base traits are applied.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
        #endregion
    }
}
