/*
 * Builds UI Toolkit element trees in code. Each internal static method creates a fresh root, nests
 * children with Add, gives them names, USS class names and inline styles, and returns the root
 * without keeping a reference to it. The methods take no arguments, share no state and never call
 * one another, so they can run in any order and every call yields an independent tree. All text,
 * icon addresses and numbers are fixed literals. Several builders mix plain UI Toolkit elements
 * (VisualElement, Label, Toggle, TextField, Slider, ListView) with WelveNia controls such as
 * expansion panels, icon buttons, text fields and sliders.
 */
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.ExpansionPanel;
using WelveNia.Container.Advanced;
using WelveNia.Container;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using WelveNia.Style;
using WelveNia.NavigationalControls.Sliders;
using WelveNia.NavigationalControls.Breadcrumbs;
using WelveNia.InputControls.SelectionToggles;

namespace MelveNex.Core.Data.GUI.WelveNia
{
    /// <summary>
    /// The attribute carries only a message and not the error flag, so every reference to this
    /// class still builds but is reported as use of an obsolete member.
    /// </summary>
    [Obsolete("Bad GPT, bad!")]
    static class CustomControlsConstructor
    {
        /// <summary>
        /// Builds a note block. Under the root is "basic", holding a "top" row (topA with an icon
        /// and a label, an empty topB, and a toggle button with an inner icon), then
        /// "block-content", then a multiline text field. A second child of the root, "advanced",
        /// holds an empty "danger-zone". Children are added in visual order, so each later Add
        /// places an element after its siblings in the parent's flex flow.
        /// </summary>
        internal static VisualElement ConstructNoteBlock()
        {
            VisualElement root = new VisualElement { name = "note-block" };
            root.AddToClassList("annot-block-panel-text");

            VisualElement basicElement = new VisualElement();
            basicElement.name = "basic";
            basicElement.AddToClassList("note-block-basic");
            root.Add(basicElement);

            VisualElement topElement = new VisualElement();
            topElement.name = "top";
            topElement.AddToClassList("note-block-top");
            basicElement.Add(topElement);

            VisualElement topA = new VisualElement();
            topA.AddToClassList("note-block-top-a");
            topElement.Add(topA);

            VisualElement icon = new VisualElement();
            icon.name = "icon";
            icon.AddToClassList("text-icon");
            // This is the one place in the class where a texture is fetched while the tree is
            // built. The Texture2D returned by MelveNexLoader.Addressable for this address becomes
            // the icon's inline background image. Every other builder either passes an address
            // string to a WelveNia control or sets an empty background.
            icon.style.backgroundImage = MelveNexLoader.Addressable<Texture2D>("icons-white/file-text.png");
            topA.Add(icon);

            // With displayTooltipWhenElided set, a label whose text is cut short with an ellipsis
            // shows its full text as a tooltip. The name "label" is the string a lookup such as
            // Q<Label>("label") must match.
            Label label = new Label
            {
                text = "Text",
                displayTooltipWhenElided = true,
                name = "label"
            };
            label.AddToClassList("note-block-header");
            topA.Add(label);

            VisualElement topB = new VisualElement();
            topB.AddToClassList("note-block-2");
            topElement.Add(topB);

            // PickingMode.Ignore takes the button's own box out of pointer hit-testing. Its child
            // icon keeps the default picking mode, because the setting does not pass down to
            // children.
            Button advancedFeaturesToggleButton = new Button
            {
                displayTooltipWhenElided = true,
                name = "advanced-features-toggle-button",
                tooltip = "Toggle the spatial menu",
                pickingMode = PickingMode.Ignore,
            };
            // Class order here does not set precedence. When several of these classes set the same
            // property, USS selector specificity and style-sheet order decide which value wins.
            advancedFeaturesToggleButton.AddToClassList("icon-button-standard");
            advancedFeaturesToggleButton.AddToClassList("icon-button-options");
            advancedFeaturesToggleButton.AddToClassList("note-block-advanced-features-toggle-button");
            topElement.Add(advancedFeaturesToggleButton);

            VisualElement buttonIcon = new VisualElement();
            buttonIcon.name = "explorer-options-button";
            buttonIcon.AddToClassList("button-icon-standard");
            // Relative is the default position. Because inline styles take precedence over
            // style-sheet rules, this line stops the icon's classes from making it absolutely
            // positioned.
            buttonIcon.style.position = Position.Relative;
            advancedFeaturesToggleButton.Add(buttonIcon);

            // This box is added with no children. The multiline field further down is added to
            // basicElement after it, so in basicElement's column the field comes after this empty
            // box and not inside it.
            VisualElement blockContent = new VisualElement();
            blockContent.name = "block-content";
            blockContent.AddToClassList("note-block-content");
            basicElement.Add(blockContent);

            // multiline lets the field hold and show line breaks. The field's root box ignores
            // pointer picking while its inner text input keeps its own picking mode. The long
            // literal is the initial value, and nothing in this method reads it back.
            TextField text = new TextField
            {
                pickingMode = PickingMode.Ignore,
                name = "text",
                multiline = true,
                value = "So if on advanced addition absolute received replying throwing he. Delighted consisted newspaper of unfeeling as neglected so. Tell size come hard mrs and four fond are. Of in commanded earnestly resources it. At quitting in strictly up wandered of relation answered felicity. Side need at in what dear ever upon if. Same down want joy neat ask pain help she. Alone three stuff use law walls fat asked. Near do that he help. &#10;&#10;Is post each that just leaf no. He connection interested so we an sympathize advantages. To said is it shed want do. Occasional middletons everything so to. Have spot part for his quit may. Enable it is square my an regard. Often merit stuff first oh up hills as he. Servants contempt as although addition dashwood is procured. Interest in yourself an do of numerous feelings cheerful confined.  "
            };
            // No inline width or wrap setting is given, so how the long value wraps and sizes
            // depends on the rules behind these three classes.
            text.AddToClassList("wrap-text");
            text.AddToClassList("tn-input-fields");
            text.AddToClassList("note-block-text-field");
            basicElement.Add(text);

            // "advanced" is added to the root after "basic", so it comes below it. It and its
            // child have no classes or inline size, so they take up no space unless a style sheet
            // targets their names or children are added later.
            VisualElement advanced = new VisualElement();
            advanced.name = "advanced";
            root.Add(advanced);

            VisualElement dangerZone = new VisualElement();
            dangerZone.name = "danger-zone";
            advanced.Add(dangerZone);

            return root;
        }

        /// <summary>
        /// Builds a transform editor inside an ExpandDown. In add order it holds a Reset button, a
        /// PanelSection with three Vector3 rows, a separator and a centered slider, and then a
        /// TabsFrame with World and Model buttons. The ExpandDown itself is returned.
        /// </summary>
        internal static VisualElement ConstructTransform()
        {
            // The nested initializer "ListElement = { ... }" creates no new object. It sets the
            // two fields on the ListElement instance that the ExpandDown constructor has already
            // made, so that instance must exist by then or this line throws a
            // NullReferenceException.
            ExpandDown advanced = new ExpandDown()
            {
                ListElement =
                {
                    _label1Text = "Transform",
                    _iconAddress = "Icons/custom-icons/transform4.png"
                }
            };

            // Added to the ExpandDown before the PanelSection, so it is the first of the children
            // added here. Its name "rollback" differs from its label "Reset", and only the name
            // identifies it in a lookup.
            IconButtonWithLabel rollbackToggle = new IconButtonWithLabel();
            rollbackToggle.name = "rollback";
            rollbackToggle.LabelText = "Reset";
            rollbackToggle.IconAddress = "icons-white/rotate-ccw.png";
            advanced.Add(rollbackToggle);

            PanelSection panelSection = new PanelSection();
            advanced.Add(panelSection);

            // Only the position row sets flexShrink 0 and flexGrow 1. The rotation and scale rows
            // keep UI Toolkit's defaults (grow 0, shrink 1), so in a tight section those two can
            // shrink while this one keeps its size and takes any extra space. Align.FlexEnd on all
            // three rows pushes each row's children to the end of its cross axis.
            TextFieldVector3 transformPosition = new TextFieldVector3();
            transformPosition._mainText = "Position";
            transformPosition.name = "position";
            transformPosition.style.flexShrink = 0;
            transformPosition.style.flexGrow = 1;
            transformPosition.style.alignItems = Align.FlexEnd;
            panelSection.Add(transformPosition);

            // Same pattern as the position row but with only the alignment set. _mainText is the
            // caption this WelveNia control shows, and name is what lookups use, for example
            // "rotation".
            TextFieldVector3 transformRotation = new TextFieldVector3();
            transformRotation._mainText = "Rotation";
            transformRotation.name = "rotation";
            transformRotation.style.alignItems = Align.FlexEnd;
            panelSection.Add(transformRotation);

            TextFieldVector3 transformScale = new TextFieldVector3();
            transformScale._mainText = "Scale";
            transformScale.name = "scale";
            transformScale.style.alignItems = Align.FlexEnd;
            panelSection.Add(transformScale);


            // Added after the three vector rows and before the slider, so it sits between them
            // inside the section.
            Separator separator = new Separator();
            panelSection.Add(separator);

            // The range is -1 to 1 with the initial value 0 at its midpoint. A page step of 0.1
            // means 20 steps across the full 2-unit span, or 10 from the center to either end.
            // With _isNumField false, no numeric field is requested. The row direction and FlexEnd
            // packing push the slider's children toward the right end.
            SliderCentered sliderCentered = new SliderCentered();
            sliderCentered._value = 0f;
            sliderCentered._lowValue = -1f;
            sliderCentered._highValue = 1f;
            sliderCentered._pageSize = 0.1f;
            sliderCentered._isNumField = false;
            sliderCentered.style.flexDirection = FlexDirection.Row;
            sliderCentered.style.justifyContent = Justify.FlexEnd;
            panelSection.Add(sliderCentered);

            // The TabsFrame is added to the ExpandDown directly, not to the PanelSection, so the
            // World/Model pair is a sibling that follows the whole section.
            TabsFrame tabsFrame = new TabsFrame();
            advanced.Add(tabsFrame);

            // The two buttons differ only in label, icon and name ("world-scale" and
            // "model-scale"). The names are what lets code find each one.
            IconButtonWithLabel toWorldScaleToggle = new IconButtonWithLabel();
            toWorldScaleToggle.LabelText = "World";
            toWorldScaleToggle.IconAddress = "icons-white/globe.png";
            toWorldScaleToggle.name = "world-scale";
            tabsFrame.Add(toWorldScaleToggle);

            IconButtonWithLabel toModelScaleToggle = new IconButtonWithLabel();
            toModelScaleToggle.LabelText = "Model";
            toModelScaleToggle.IconAddress = "icons-white/box.png";
            toModelScaleToggle.name = "model-scale";
            tabsFrame.Add(toModelScaleToggle);

            return advanced;
        }

        /// <summary>
        /// Builds a collapsible explorer entry. An ExpansionPanel starts with Value false. Its top
        /// row shows "ItemName" with a visibility toggle and an info button, and its lower part is
        /// hidden and holds a ListView.
        /// </summary>
        internal static VisualElement ConstructExplorerGroup()
        {
            var expansionPanel = new ExpansionPanel
            {
                Value = false
            };

            var expansionPanelTop = new ExpansionPanelTop
            {
                Label = "ItemName"
            };

            // The unchecked address is the eye-off icon and the checked address is the eye icon,
            // and the control starts checked. So at creation the checked-state address, the eye,
            // is the one that matches the current state.
            var visibilityToggle = new IconButtonWithLabel
            {
                name = "visibility-toggle",
                IconAddress = "Icons/custom-icons/eye-off.png",
                ToggleStateChecked = true,
                _iconAddressChecked = "Icons/custom-icons/eye.png",
            };
            expansionPanelTop.Add(visibilityToggle);
            // A second IconButtonWithLabel with only a name and an icon. Because it is added to
            // the top after the visibility toggle, it follows the toggle in the top row's flow.
            var openInInspectorButton = new IconButtonWithLabel
            {
                name = "open-in-inspector-button",
                IconAddress = "icons-white/info.png",
            };
            expansionPanelTop.Add(openInInspectorButton);
            expansionPanel.Add(expansionPanelTop);

            // The lower part starts with DisplayStyle.None, which matches the panel's initial
            // Value of false. An element with display None is taken out of layout and takes no
            // space, and none of its children are drawn, including the list below.
            var expansionPanelLower = new ExpansionPanelLower()
            {
                style =
                {
                    display = DisplayStyle.None,
                },

            };
            expansionPanel.Add(expansionPanelLower);

            // Initializer assignments run in written order, so fixedItemHeight = 50 is applied
            // after itemHeight = 40 and is the last value set. With FixedHeight virtualization,
            // only rows that fit the viewport are created and each is laid out at the fixed
            // height: a 200 px viewport shows 4 rows of 50 px. focusable lets the list take
            // keyboard focus.
            var listView = new ListView()
            {
                focusable = true,
                name = "foldout-list",
                itemHeight = 40,
                virtualizationMethod = CollectionVirtualizationMethod.FixedHeight,
                fixedItemHeight = 50,
            };
            expansionPanelLower.Add(listView);

            return expansionPanel;
        }

        /// <summary>
        /// Builds a notebook view. A container holds a top row with a breadcrumb bar and a row of
        /// three SectionLarge pages: previous, main and next. The container is returned.
        /// </summary>
        internal static VisualElement ConstructNotebook()
        {
            VisualElement container = new VisualElement { name = "section-container" };
            container.AddToClassList("notebook-section-container");

            // Adding the "section-top" element
            VisualElement sectionTop = new VisualElement { name = "section-top" };
            // A row with FlexEnd cross alignment bottom-aligns the breadcrumbs. flexShrink 0 keeps
            // the row's height when the container is squeezed, and the 16 px top padding spaces it
            // from the container's top edge.
            sectionTop.style.flexDirection = FlexDirection.Row;
            sectionTop.style.alignItems = Align.FlexEnd;
            sectionTop.style.justifyContent = Justify.FlexStart;
            sectionTop.style.flexShrink = 0;
            sectionTop.style.paddingTop = 16;
            container.Add(sectionTop);

            // Center alignment on the breadcrumb container vertically centers its items inside it,
            // while the parent row bottom-aligns the container itself.
            BreadcrumbContainer breadcrumbContainer = new BreadcrumbContainer();
            breadcrumbContainer.AddToClassList("breadcrumbs-panels");
            breadcrumbContainer.style.alignItems = Align.Center;
            sectionTop.Add(breadcrumbContainer);

            // Adding the "section-pages" element
            VisualElement sectionPages = new VisualElement { name = "section-pages" };
            // Both page-shift classes are on the element from the start. Their visual effect
            // depends entirely on the style-sheet rules for those class names and on any later
            // class changes.
            sectionPages.AddToClassList("page-shift-close-right");
            sectionPages.AddToClassList("page-shift-close-left");
            sectionPages.style.flexDirection = FlexDirection.Row;
            sectionPages.style.justifyContent = Justify.Center;
            container.Add(sectionPages);

            // First section for prevPage
            SectionLarge prevPage = new SectionLarge { name = "prevPage" };
            prevPage.style.flexShrink = 0;
            prevPage.style.width = 100;
            sectionPages.Add(prevPage);

            SectionLarge mainPage = new SectionLarge { name = "mainPage" };
            // Only the middle page gets the transition classes. The previous and next pages carry
            // no classes, so any style-sheet-driven transition applies to mainPage alone.
            mainPage.AddToClassList("transition-page");
            mainPage.AddToClassList("page-up-close");
            mainPage.style.flexShrink = 0;
            mainPage.style.width = 100;
            sectionPages.Add(mainPage);

            SectionLarge nextPage = new SectionLarge { name = "nextPage" };
            nextPage.style.flexShrink = 0;
            nextPage.style.width = 100;
            sectionPages.Add(nextPage);


            return container;
        }

        /// <summary>
        /// Builds a plain section container: a stretched column with a title row (icon and "Section
        /// Title") and a growing content area. It uses only standard UI Toolkit elements.
        /// </summary>
        internal static VisualElement ConstructPanelSection()
        {
            VisualElement container = new VisualElement { name = "section-container" };
            // Several of these inline values repeat UI Toolkit defaults (relative position, auto
            // left and top, flex display, visible). Because inline styles beat style sheets, they
            // mainly stop classes from moving or hiding this container.
            container.style.alignItems = Align.Stretch;
            container.style.left = StyleKeyword.Auto;
            container.style.top = StyleKeyword.Auto;
            container.style.position = Position.Relative;
            container.style.display = DisplayStyle.Flex;
            container.style.visibility = Visibility.Visible;
            container.style.paddingTop = 4;
            container.style.paddingBottom = 8;
            container.style.marginTop = 0;
            container.style.marginBottom = 2;
            container.style.flexShrink = 0;
            container.style.flexGrow = 1;

            VisualElement sectionTop = new VisualElement { name = "section-top" };
            sectionTop.style.flexDirection = FlexDirection.Row;
            sectionTop.style.alignItems = Align.Center;
            sectionTop.style.justifyContent = Justify.FlexStart;
            // The 26 px minimum height keeps the title row's size even when the icon has no image
            // and the label is short.
            sectionTop.style.minHeight = 26;
            container.Add(sectionTop);

            VisualElement sectionTitleIcon = new VisualElement { name = "section-title-icon" };
            sectionTitleIcon.AddToClassList("text-icon");
            sectionTitleIcon.AddToClassList("icon");
            sectionTop.Add(sectionTitleIcon);

            Label sectionTitleText = new Label
            {
                text = "Section Title",
                displayTooltipWhenElided = true,
                name = "section-title-text"
            };
            sectionTop.Add(sectionTitleText);

            // The content grows to fill the container's spare height. Its 250 px minimum width
            // also keeps the whole section at least that wide, plus padding, whatever the parent
            // offers.
            VisualElement sectionContent = new VisualElement { name = "section-content" };
            sectionContent.style.paddingTop = 4;
            sectionContent.style.paddingBottom = 4;
            sectionContent.style.flexGrow = 1;
            sectionContent.style.minWidth = 250;
            container.Add(sectionContent);

            return container;
        }

        /// <summary>
        /// Builds a large section with the same title-row and content structure as the plain
        /// section, but with page-transition classes on the container and emphasis classes on the
        /// title. It is named "section-container" like the other section builders, so a name lookup
        /// alone cannot tell which builder made an element.
        /// </summary>
        internal static VisualElement ConstructSectionLarge()
        {
            VisualElement container = new VisualElement { name = "section-container" };
            container.AddToClassList("transition-page");
            container.AddToClassList("page-shift-close-left");
            container.AddToClassList("page-shift-close-right");
            container.style.alignItems = Align.Stretch;
            container.style.left = StyleKeyword.Auto;
            container.style.top = StyleKeyword.Auto;
            container.style.position = Position.Relative;
            container.style.display = DisplayStyle.Flex;
            container.style.visibility = Visibility.Visible;
            // flexShrink 0 and NoWrap keep the container's size fixed and its children on one
            // line. Height is set inline to 100, so its height does not follow its content.
            container.style.flexShrink = 0;
            container.style.height = 100;
            container.style.justifyContent = Justify.FlexStart;
            container.style.flexWrap = Wrap.NoWrap;

            VisualElement sectionTop = new VisualElement { name = "section-top" };
            sectionTop.style.flexDirection = FlexDirection.Row;
            sectionTop.style.alignItems = Align.Center;
            sectionTop.style.justifyContent = Justify.FlexStart;
            sectionTop.style.flexShrink = 0;
            container.Add(sectionTop);

            VisualElement sectionTitleIcon = new VisualElement { name = "section-title-icon" };
            sectionTitleIcon.AddToClassList("text-icon");
            sectionTitleIcon.AddToClassList("icon");
            // Inline display Flex keeps the icon in layout even if a class rule sets display to
            // none.
            sectionTitleIcon.style.display = DisplayStyle.Flex;
            sectionTop.Add(sectionTitleIcon);

            Label sectionTitleText = new Label
            {
                text = "Section Title",
                displayTooltipWhenElided = true,
                name = "section-title-text"
            };
            // The title carries two classes, so its size and color come from those rules. No
            // inline font settings are set to override them.
            sectionTitleText.AddToClassList("section-large-title");
            sectionTitleText.AddToClassList("text-high-emphasis");
            sectionTop.Add(sectionTitleText);

            VisualElement sectionContent = new VisualElement { name = "section-content" };
            sectionContent.style.alignItems = Align.Stretch;
            sectionContent.style.width = 100;
            container.Add(sectionContent);

            return container;
        }

        /// <summary>
        /// Builds a simple titled panel: a column with a centered top row (a title box with icon
        /// and text) and a content column. The panel is at least 250 wide and does not grow.
        /// </summary>
        internal static VisualElement ConstructSimplePanel()
        {
            VisualElement container = new VisualElement { name = "panel-container" };
            container.AddToClassList("margins-v-std");
            container.style.alignItems = Align.Stretch;
            container.style.left = StyleKeyword.Auto;
            container.style.top = StyleKeyword.Auto;
            container.style.position = Position.Relative;
            container.style.display = DisplayStyle.Flex;
            container.style.visibility = Visibility.Visible;
            container.style.flexDirection = FlexDirection.Column;
            container.style.flexGrow = 0;
            container.style.minWidth = 250;

            VisualElement panelTop = new VisualElement { name = "panel-top" };
            // Each assignment returns the value it assigned, so the chained assignment gives all
            // four border sides the same StyleColor. 55/255 is about 0.216 per channel, a dark
            // gray, and Color's alpha defaults to 1. Border colors show only where a width is
            // non-zero: this row sets a top width of 0 and leaves the others unset.
            panelTop.style.borderLeftColor =
                panelTop.style.borderRightColor =
                    panelTop.style.borderTopColor =
                        panelTop.style.borderBottomColor = new StyleColor(new Color(55f / 255f, 55f / 255f, 55f / 255f));
            panelTop.style.borderTopWidth = 0;
            panelTop.style.flexDirection = FlexDirection.Row;
            panelTop.style.justifyContent = Justify.Center;
            panelTop.style.alignItems = Align.Center;
            panelTop.style.paddingTop = 4;
            panelTop.style.paddingBottom = 2;
            container.Add(panelTop);

            VisualElement panelTitle = new VisualElement { name = "panel-title" };
            panelTitle.style.flexDirection = FlexDirection.Row;
            panelTitle.style.alignItems = Align.Center;
            panelTitle.style.justifyContent = Justify.Center;
            // The title box is a fixed 50 wide, and the parent row centers it. Its 1 px bottom
            // border is the only side given a width, so the shared gray appears as a line under
            // the title.
            panelTitle.style.width = 50;
            panelTitle.style.borderLeftColor =
                panelTitle.style.borderRightColor =
                    panelTitle.style.borderTopColor =
                        panelTitle.style.borderBottomColor = new StyleColor(new Color(55f / 255f, 55f / 255f, 55f / 255f));
            panelTitle.style.borderBottomWidth = 1;
            panelTitle.style.minHeight = 26;
            panelTop.Add(panelTitle);

            VisualElement panelTitleIcon = new VisualElement { name = "panel-title-icon" };
            panelTitleIcon.AddToClassList("text-icon");
            panelTitleIcon.AddToClassList("icon");
            panelTitle.Add(panelTitleIcon);

            Label panelTitleText = new Label
            {
                text = "Title",
                displayTooltipWhenElided = true,
                name = "panel-title-text"
            };
            panelTitle.Add(panelTitleText);

            // The content column's auto height sizes it to its children. The 4 px vertical padding
            // stays even when it is empty, so an empty panel still shows 8 px under the title.
            VisualElement panelContent = new VisualElement { name = "panel-content" };
            panelContent.style.justifyContent = Justify.FlexStart;
            panelContent.style.flexDirection = FlexDirection.Column;
            panelContent.style.paddingLeft = 0;
            panelContent.style.paddingRight = 0;
            panelContent.style.paddingBottom = 4;
            panelContent.style.paddingTop = 4;
            panelContent.style.height = StyleKeyword.Auto;
            container.Add(panelContent);

            return container;
        }

        /// <summary>
        /// Builds an image annotation block. An ExpansionPanel starts expanded. Its top holds the
        /// header, a block-name field and an Open button. Its visible lower part holds an
        /// image-path field, a row with an Upload button and a thumbnail area.
        /// </summary>
        internal static VisualElement ConstructAnnotationBlockImage()
        {
            // Expansion Panel create
            var expansionPanel = new ExpansionPanel
            {
                Value = true
            };

            // Expansion Panel Top create and add
            var expansionPanelTop = new ExpansionPanelTop
            {
                Label = "Image: ",
                IconAddress = "icons-white/image.png",
            };
            // Each of the five annotation-block builders makes these two calls. MoreOptionsButton
            // must be non-null once ExpansionPanelTop is constructed, and display None removes
            // that button from layout entirely.
            expansionPanelTop.SetContainerDirection(ContainerDirection.Left);
            expansionPanelTop.MoreOptionsButton.style.display = DisplayStyle.None;

            // The top is attached before its own children are added. Add stores the element, so
            // children added later still appear under it.
            expansionPanel.Add(expansionPanelTop);

            // The block-name field allows up to 30 characters here. The note, sketch, callout and
            // view builders use 40. The shared name and class "block-name" lets one lookup find
            // the field in any of these blocks.
            var _blockName = new TextFieldSingleLine
            {
                name = "block-name",
                _mainText = "Block Name not set",
                _maxChar = 30,
            };
            _blockName.AddToClassList("block-name");
            expansionPanelTop.Add(_blockName);

            // Added after the block-name field, so it follows it in the top's flow. The name
            // "open-image-viewer-button" is how this button can be found.
            var openViewButton = new IconButtonWithLabel
            {
                LabelText = "Open",
                IconAddress = "icons-white/maximize-2.png",
                name = "open-image-viewer-button",
            };
            expansionPanelTop.Add(openViewButton);


            // Expansion Panel Lower create and add
            var expansionPanelLower = new ExpansionPanelLower()
            {
                name = "expansion-panel-lower",
            };
            expansionPanel.Add(expansionPanelLower);

            // An unnamed, unstyled wrapper whose only child is the image-path field. It adds a
            // layout level without changing size or position.
            var textFieldArea = new VisualElement();
            expansionPanelLower.Add(textFieldArea);

            // Label gives the field its caption, and _trailingIconAddress sets the icon drawn at
            // its end. The name "explorer-field" is how the field can be found.
            var textField = new TextFieldSingleLine
            {
                name = "explorer-field",
                _trailingIconAddress = "icons-white/folder.png",
                Label = "Image path:"
            };
            textFieldArea.Add(textField);

            // RowReverse places the first child added at the right end of the row. With only the
            // Upload button inside, that button sits at the right edge.
            VisualElement buttonsZone = new VisualElement()
            {
                name = "extra-buttons",
                style =
                {
                    flexDirection = FlexDirection.RowReverse,
                }
            };
            expansionPanelLower.Add(buttonsZone);

            var uploadButton = new IconButtonWithLabel()
            {
                LabelText = "Upload",
                IconAddress = "icons-white/upload-cloud.png",
                name = "upload-image-block-button",
            };
            buttonsZone.Add(uploadButton);

            // The 128 px minimum height reserves room before any image is assigned. ScaleToFit
            // scales a background image to fit inside the box while keeping its aspect ratio. No
            // background image is set here.
            VisualElement thumbnailArea = new VisualElement()
            {
                name = "image-thumbnail",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    unityBackgroundScaleMode = ScaleMode.ScaleToFit,
                    width = StyleKeyword.Auto,
                    minHeight = 128
                }
            };
            expansionPanelLower.Add(thumbnailArea);

            return expansionPanel;
        }

        /// <summary>
        /// Builds a note annotation block. An expanded ExpansionPanel has a "Note: " header with a
        /// block-name field, and its lower part holds a multiline text field.
        /// </summary>
        internal static VisualElement ConstructAnnotationBlockNote()
        {
            // Expansion Panel create
            var expansionPanel = new ExpansionPanel
            {
                Value = true
            };

            // Expansion Panel Top create and add
            var expansionPanelTop = new ExpansionPanelTop
            {
                Label = "Note: ",
                IconAddress = "icons-white/file-text.png",

            };
            expansionPanelTop.SetContainerDirection(ContainerDirection.Left);
            expansionPanelTop.MoreOptionsButton.style.display = DisplayStyle.None;
            var _blockName = new TextFieldSingleLine
            {
                name = "block-name",
                _mainText = "Block Name not set",
                _maxChar = 40,
            };
            _blockName.AddToClassList("block-name");
            expansionPanelTop.Add(_blockName);

            // The top is attached to the panel after its block-name child was added, the reverse
            // of the image builder. Either order gives the same tree, because Add works on the
            // same objects.
            expansionPanel.Add(expansionPanelTop);

            // Expansion Panel Lower create and add
            var expansionPanelLower = new ExpansionPanelLower()
            {
                name = "expansion-panel-lower",
            };
            expansionPanel.Add(expansionPanelLower);
            // The field's root box ignores pointer picking while its inner input keeps its own.
            // multiline allows line breaks. Inline auto width, visible overflow and upper-right
            // text alignment override any class values for those properties.
            TextField textElement = new TextField
            {
                pickingMode = PickingMode.Ignore,
                name = "text",
                multiline = true,
                value = "So if on advanced addition absolup.",
            };
            textElement.AddToClassList("wrap-text");
            textElement.AddToClassList("tn-input-fields");
            textElement.style.flexWrap = Wrap.Wrap;
            textElement.style.width = StyleKeyword.Auto;
            textElement.style.overflow = Overflow.Visible;
            textElement.style.unityTextAlign = TextAnchor.UpperRight;
            expansionPanelLower.Add(textElement);

            return expansionPanel;
        }

        /// <summary>
        /// Builds a sketch annotation block. The panel starts collapsed with its lower part hidden.
        /// The top holds a block-name field and a Select toggle. The lower part holds a reversed
        /// row of four buttons and a thickness slider.
        /// </summary>
        internal static VisualElement ConstructAnnotationBlockSketch()
        {
            // Expansion Panel create
            var expansionPanel = new ExpansionPanel
            {
                Value = false
            };

            // Expansion Panel Top create and add
            var expansionPanelTop = new ExpansionPanelTop
            {
                Label = "Sketch: ",
                IconAddress = "icons-white/pen-tool.png",

            };
            expansionPanelTop.SetContainerDirection(ContainerDirection.Left);
            expansionPanelTop.MoreOptionsButton.style.display = DisplayStyle.None;

            var _blockName = new TextFieldSingleLine
            {
                name = "block-name",
                _mainText = "Block Name not set",
                _maxChar = 40,
            };
            _blockName.AddToClassList("block-name");
            expansionPanelTop.Add(_blockName);

            // A toggle button that shows the mouse-pointer icon when unchecked and the pen-tool
            // icon when checked. focusable lets it take keyboard focus.
            var selectSketchButton = new IconButtonWithLabel()
            {
                LabelText = "Select",
                IconAddress = "icons-white/mouse-pointer.png",
                _iconAddressChecked = "icons-white/pen-tool.png",
                name = "select-sketch-button",
                IsToggle = true,
                focusable = true,
            };
            expansionPanelTop.Add(selectSketchButton);

            expansionPanel.Add(expansionPanelTop);

            // Expansion Panel Lower create and add
            var expansionPanelLower = new ExpansionPanelLower()
            {
                name = "expansion-panel-lower",
                style =
                {
                    display = DisplayStyle.None
                }
            };

            // Because of RowReverse, the four buttons added below appear from left to right in the
            // reverse of their add order: the eye toggle, Color, Pointer, Clear.
            VisualElement buttonsZone = new VisualElement()
            {
                name = "extra-buttons",
                style =
                {
                    flexDirection = FlexDirection.RowReverse,
                }
            };

            var clearSketchButton = new IconButtonWithLabel()
            {
                LabelText = "Clear",
                IconAddress = "icons-white/trash.png",
                name = "clear-sketch-button",
            };
            buttonsZone.Add(clearSketchButton);

            // Toggle button with the circle icon unchecked and the square icon checked. Its name,
            // "toggle-sketch-toggle", is the only lookup key for it.
            var togglePointerButton = new IconButtonWithLabel()
            {
                LabelText = "Pointer",
                IconAddress = "icons-white/circle.png",
                name = "toggle-sketch-toggle",
                _iconAddressChecked = "icons-white/square.png",
                IsToggle = true,
            };
            buttonsZone.Add(togglePointerButton);

            var colorChangeButton = new IconButtonWithLabel()
            {
                LabelText = "Color",
                IconAddress = "icons-white/droplet.png",
                name = "color-sketch-button"
            };
            buttonsZone.Add(colorChangeButton);

            // The only one of the four with no LabelText set. It swaps between the eye-off and eye
            // icons as its checked state changes.
            var hideRenderToggle = new IconButtonWithLabel()
            {
                name = "show-sketch-toggle",
                IconAddress = "Icons/custom-icons/eye-off.png",
                _iconAddressChecked = "Icons/custom-icons/eye.png",
                IsToggle = true
            };
            buttonsZone.Add(hideRenderToggle);

            expansionPanelLower.Add(buttonsZone);

            // Only the upper bound 3 is set. The lower bound and initial value come from
            // SliderStandard's own defaults. The slider follows the button row in the lower part's
            // flow.
            var sketchThicknessSlider = new SliderStandard
            {
                _highValue = 3,
                _label = "Thickness ",
                name = "thickness-sketch-slider",
                _iconAddress = "icons-white/sliders.png",
            };
            expansionPanelLower.Add(sketchThicknessSlider);
            expansionPanel.Add(expansionPanelLower);

            return expansionPanel;
        }

        /// <summary>
        /// Builds a callout annotation block. The panel starts collapsed and, unlike the three
        /// earlier blocks, has explicit names on the panel and its top. The hidden lower part holds
        /// a show/hide switch, two sliders with an upper bound of 3, and a "Point Shape" section
        /// with three shape buttons.
        /// </summary>
        internal static VisualElement ConstructAnnotationBlockCallout()
        {
            // Expansion Panel create
            var expansionPanel = new ExpansionPanel
            {
                name = "expansion-panel",
                Value = false
            };

            // Expansion Panel Top create and add
            var expansionPanelTop = new ExpansionPanelTop
            {
                name = "expansion-panel-top",
                Label = "Callout: ",
                IconAddress = "icons-white/tag.png",

            };
            expansionPanelTop.SetContainerDirection(ContainerDirection.Left);
            expansionPanelTop.MoreOptionsButton.style.display = DisplayStyle.None;


            var _blockName = new TextFieldSingleLine
            {
                name = "block-name",
                _mainText = "Block Name not set",
                _maxChar = 40,
            };
            _blockName.AddToClassList("block-name");
            expansionPanelTop.Add(_blockName);

            expansionPanel.Add(expansionPanelTop);

            // Expansion Panel Lower create and add
            var expansionPanelLower = new ExpansionPanelLower()
            {
                name = "expansion-panel-lower",
                style =
                {
                    display = DisplayStyle.None
                }
            };

            // SwitchControl with its checkbox placed to the right of the "Show/Hide" label, set
            // through _checkboxDirection.
            SwitchControl renderHideToggle = new SwitchControl
            {
                name = "render-toggle",
                Label = "Show/Hide",
                _checkboxDirection = CheckboxDirection.Right
            };
            expansionPanelLower.Add(renderHideToggle);

            // Label-size and point-size sliders are set up the same way, differing only in label,
            // name and icon. Each sets only _highValue 3 and leaves the rest to defaults.
            var labelSizeSlider = new SliderStandard
            {
                _highValue = 3,
                _label = "Label Size ",
                name = "label-size",
                _iconAddress = "icons-white/tag.png",
            };
            expansionPanelLower.Add(labelSizeSlider);

            var pointSize = new SliderStandard
            {
                _highValue = 3,
                _label = "Point Size ",
                name = "point-size",
                _iconAddress = "icons-white/box.png",
            };
            expansionPanelLower.Add(pointSize);

            // A PanelSection titled "Point Shape", named "point-shape". A plain row frame inside
            // it holds the three buttons so they line up side by side.
            var layout = new PanelSection()
            {
                name = "point-shape",
                Label = "Point Shape",
            };

            VisualElement frame = new VisualElement
            {
                style =
                {
                    flexDirection = FlexDirection.Row
                }
            };

            IconButtonWithLabel sphereObject = new IconButtonWithLabel
            {
                name = "sphere-callout",
                LabelText = "Sphere",
                IconAddress = "icons-white/circle.png"
            };
            frame.Add(sphereObject);

            IconButtonWithLabel cubeObject = new IconButtonWithLabel
            {
                name = "cube-callout",
                LabelText = "Cube",
                IconAddress = "icons-white/box.png"
            };
            frame.Add(cubeObject);

            // The variable is called lineToggle but the element's name is "arrow-callout". Lookups
            // use the name, and nothing here sets IsToggle on it.
            IconButtonWithLabel lineToggle = new IconButtonWithLabel
            {
                name = "arrow-callout",
                LabelText = "Arrow",
                IconAddress = "icons-white/arrow-down-right.png",
            };
            frame.Add(lineToggle);

            layout.Add(frame);
            expansionPanelLower.Add(layout);

            expansionPanel.Add(expansionPanelLower);

            return expansionPanel;
        }

        /// <summary>
        /// Builds a view annotation block. The panel starts collapsed. The top holds the block-name
        /// field and Capture, Zoom To and Copy Link buttons, and the hidden lower part holds a
        /// thumbnail area.
        /// </summary>
        internal static VisualElement ConstructAnnotationBlockView()
        {
            // Expansion Panel create
            var expansionPanel = new ExpansionPanel
            {
                name = "expansion-panel",
                Value = false
            };

            // Expansion Panel Top create and add
            var expansionPanelTop = new ExpansionPanelTop
            {
                name = "expansion-panel-top",
                Label = "View: ",
                IconAddress = "icons-white/camera.png",
            };
            expansionPanelTop.SetContainerDirection(ContainerDirection.Left);
            expansionPanelTop.MoreOptionsButton.style.display = DisplayStyle.None;

            var _blockName = new TextFieldSingleLine
            {
                name = "block-name",
                _mainText = "Block Name not set",
                _maxChar = 40,
            };
            _blockName.AddToClassList("block-name");
            expansionPanelTop.Add(_blockName);

            // The three action buttons are added after the block-name field in the order capture,
            // zoom, copy-link, which is also their order in the top's flow.
            var captureButton = new IconButtonWithLabel()
            {
                name = "capture-button",
                LabelText = "Capture",
                IconAddress = "icons-white/camera.png",
            };
            expansionPanelTop.Add(captureButton);

            var computeZoomParameters = new IconButtonWithLabel()
            {
                name = "zoom-button",
                LabelText = "Zoom To",
                IconAddress = "icons-white/maximize.png",
            };
            expansionPanelTop.Add(computeZoomParameters);

            var copyLink = new IconButtonWithLabel()
            {
                name = "copy-link-button",
                LabelText = "Copy Link",
                IconAddress = "icons-white/link.png",
            };
            expansionPanelTop.Add(copyLink);
            expansionPanel.Add(expansionPanelTop);

            // Expansion Panel Lower create and add
            var expansionPanelLower = new ExpansionPanelLower()
            {
                name = "expansion-panel-lower",
                style =
                {
                    display = DisplayStyle.None
                }
            };

            // default(Background) holds no texture or sprite, so this StyleBackground draws
            // nothing until a real background is assigned. The 128 px minimum height keeps room
            // for the thumbnail meanwhile.
            VisualElement thumbnailArea = new VisualElement()
            {
                name = "thumbnail",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    backgroundImage = new StyleBackground(default(Background)),
                    unityBackgroundScaleMode = ScaleMode.ScaleToFit,
                    width = 100,
                    minHeight = 128,
                }
            };
            expansionPanelLower.Add(thumbnailArea);

            expansionPanel.Add(expansionPanelLower);
            return expansionPanel;
        }

        /// <summary>
        /// Builds a dropdown-style panel: a column with 4 px rounded corners and the "surface"
        /// class, a padded header row with an icon and a bold title, and a padded content column.
        /// </summary>
        internal static VisualElement ConstructDropdownPanel()
        {
            // Create the main container element
            VisualElement mainContainer = new VisualElement
            {
                name = "dropdown-panel-container",
                style =
                {
                    alignItems = Align.Stretch,
                left = StyleKeyword.Auto,
                top = StyleKeyword.Auto,
                position = Position.Relative,
                display = DisplayStyle.Flex,
                visibility = Visibility.Visible,
                flexDirection = FlexDirection.Column,
                flexGrow = 0,
                minWidth = 250,
                borderTopLeftRadius = 4,
                borderBottomLeftRadius = 4,
                borderTopRightRadius = 4,
                borderBottomRightRadius = 4,
            }
            };
            mainContainer.AddToClassList("surface");

            // Create the panel top element
            VisualElement panelTop = new VisualElement
            {
                name = "panel-top",
                style =
                {
                flexDirection = FlexDirection.Row,
                justifyContent = Justify.Center,
                alignItems = Align.Center,
                paddingTop = 4,
                paddingLeft = 4,
                paddingRight = 4,
                paddingBottom = 4
            }
            };
            // The header and the content both get "dp04-overlay", so any rule for that class
            // styles both. The container itself gets "surface".
            panelTop.AddToClassList("dp04-overlay");

            VisualElement iconFrame = new VisualElement
            {
                name = "panel-title-icon"
            };
            iconFrame.AddToClassList("text-icon");
            iconFrame.AddToClassList("icon");
            panelTop.Add(iconFrame);

            // The inline bold style overrides any font style or weight that "padded-text-line"
            // sets.
            Label label = new Label
            {
                text = "Panel Title",
                displayTooltipWhenElided = true,
                name = "panel-title-text",
                style = { unityFontStyleAndWeight = FontStyle.Bold},
            };
            label.AddToClassList("padded-text-line");
            panelTop.Add(label);

            mainContainer.Add(panelTop);

            // Create the panel content element
            VisualElement panelContent = new VisualElement()
            {
                name = "panel-content",
                style =
                {
                justifyContent = Justify.FlexStart,
                flexDirection = FlexDirection.Column,
                paddingLeft = 4,
                paddingRight = 4,
                paddingBottom = 4,
                paddingTop = 4
            }
            };
            panelContent.AddToClassList("dp04-overlay");
            mainContainer.Add(panelContent);

            // Return the main container element
            return mainContainer;
        }

        /// <summary>
        /// Builds the lower content area of an expansion panel: a fixed-width column with rounded
        /// bottom corners and two classes. TransformOrigin.Initial() gives the default origin, the
        /// element's center, which is the pivot used for any scale or rotate transform on this
        /// element.
        /// </summary>
        internal static VisualElement ConstructExpansionLower()
        {
            // Create the container element for the expansion lower
            VisualElement containerElement = new VisualElement
            {
                name = "content",
                style =
                {
                    width = 100,
                    flexShrink = 0,
                    flexGrow = 0,
                    paddingLeft = 2,
                    transformOrigin = new StyleTransformOrigin(TransformOrigin.Initial()),
                    borderBottomLeftRadius = 4,
                    borderBottomRightRadius = 4,
                    flexDirection = FlexDirection.Column
                }
            };
            containerElement.AddToClassList("expand-lower");
            containerElement.AddToClassList("in-listE4");

            // Return the container element
            return containerElement;
        }
        
        /// <summary>
        /// Builds an expansion-panel header row. It holds an empty 28 px toggle area and a
        /// "title-buttons" row. That row splits into a growing left side (icon, title text and a
        /// left function area) and a non-growing right function area ending in a more-options
        /// button.
        /// </summary>
        internal static VisualElement ConstructExpansionPanelTop()
        {
            // Create the container element for expansion panel top
            VisualElement topContainer = new VisualElement
            {
                name = "expansion-panel-top",
                style =
                {
                    minHeight = 34,
                    alignItems = Align.Center,
                    flexDirection = FlexDirection.Row
                }
            };
            topContainer.AddToClassList("dp06-solid");

            // Left empty here. The same-named area in the expansion-panel builder below holds the
            // actual Toggle.
            VisualElement toggleArea = new VisualElement
            {
                name = "toggle-area",
                style =
                {
                    width = 28,
                    height = 28,
                    alignItems = Align.Center,
                    justifyContent = Justify.SpaceAround,
                    marginLeft = 5
                }
            };
            topContainer.Add(toggleArea);

            // Ignore on these wrappers means pointer hits skip the wrapper boxes themselves. Their
            // children keep their own picking modes, so buttons inside can still be clicked.
            VisualElement titleButtons = new VisualElement
            {
                name = "title-buttons",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    flexDirection = FlexDirection.Row,
                    width = 100
                }
            };

            // The left side takes the row's spare width and shrinks first. flexWrap lets the title
            // and left function area move to a new line, but the height is fixed at 34, so the
            // side does not grow to fit a second line.
            VisualElement leftSide = new VisualElement
            {
                name = "left-side",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.FlexStart,
                    alignItems = Align.Center,
                    height = 34,
                    flexGrow = 1,
                    flexShrink = 1,
                    flexWrap = Wrap.Wrap
                }
            };

            VisualElement expansionPanelTitle = new VisualElement
            {
                name = "expansion-panel-title",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center
                }
            };

            VisualElement titleIcon = new VisualElement
            {
                name = "title-icon",
                pickingMode = PickingMode.Ignore
            };
            titleIcon.AddToClassList("text-icon");
            titleIcon.AddToClassList("icon");

            // When this long text does not fit, it is cut with an ellipsis and the full text
            // appears as a tooltip. The label ignores picking, so it never takes pointer events
            // itself.
            Label titleText = new Label
            {
                name = "title-text",
                pickingMode = PickingMode.Ignore,
                displayTooltipWhenElided = true,
                text = "Title this is a verty long"
            };

            expansionPanelTitle.Add(titleIcon);
            expansionPanelTitle.Add(titleText);

            VisualElement specificFunctionsAreaLeft = new VisualElement
            {
                name = "specific-functions-area-left",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    display = DisplayStyle.Flex,
                    flexGrow = 1,
                    flexShrink = 0
                }
            };

            leftSide.Add(expansionPanelTitle);
            leftSide.Add(specificFunctionsAreaLeft);

            // Neither growing nor shrinking, this area keeps its natural width and the left side
            // absorbs all changes. In a 300-wide row where this area needs 60, the left side gets
            // the other 240.
            VisualElement topFunctionsArea = new VisualElement
            {
                name = "top-functions-area",
                style =
                {
                    flexGrow = 0,
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.FlexEnd,
                    flexShrink = 0
                }
            };

            VisualElement specificFunctionsAreaRight = new VisualElement
            {
                name = "specific-functions-area-right",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    display = DisplayStyle.Flex
                }
            };

            // The inline display Flex keeps this button in layout even if a class rule would hide
            // it.
            IconButtonWithLabel moreOptionsButton = new IconButtonWithLabel
            {
                name = "more-options-button",
                IconAddress = "icons-white/more-horizontal.png",
                style =
                {
                    display = DisplayStyle.Flex
                }
            };

            // The children are assembled bottom-up in this order. The left side comes before the
            // function area, so the function area sits at the right end of the row.
            topFunctionsArea.Add(specificFunctionsAreaRight);
            topFunctionsArea.Add(moreOptionsButton);
            titleButtons.Add(leftSide);
            titleButtons.Add(topFunctionsArea);
            topContainer.Add(titleButtons);

            return topContainer;
        }

        /// <summary>
        /// Builds an expansion-panel shell: a root holding a "surface" column and a toggle area
        /// positioned absolutely over it.
        /// </summary>
        internal static VisualElement ConstructExpansionPanel()
        {
            // Create the root container element for the expansion panel
            VisualElement root = new VisualElement
            {
                style =
                {
                    width = 100,
                    height = 100,
                }
            };

            // Create the expansion panel container element
            VisualElement expansionPanelContainer = new VisualElement
            {
                name = "expansion-panel-container",
                style =
                {
                    flexDirection = FlexDirection.Column,
                    minHeight = 34,
                    flexShrink = 0,
                    flexGrow = 1,
                    backgroundColor = new Color(18, 18, 18, 0)
                }
            };
            // The inline background has alpha 0, so the container paints no background color of
            // its own. Inline styles also beat class rules for that property.
            expansionPanelContainer.AddToClassList("surface");

            // Create the toggle for the expansion panel
            Toggle expansionPanelToggle = new Toggle
            {
                name = "expansion-panel-toggle"
            };
            // The "foldout-toggle" class is what styles this Toggle. No other inline styles are
            // set on it.
            expansionPanelToggle.AddToClassList("foldout-toggle");

            // Create the toggle area element
            VisualElement toggleArea = new VisualElement
            {
                name = "toggle-area",
                style =
                {
                    width = 28,
                    height = 28,
                    alignItems = Align.Center,
                    justifyContent = Justify.SpaceAround,
                    marginLeft = 5,
                    position = Position.Absolute,
                    top = 5
                }
            };

            toggleArea.Add(expansionPanelToggle);

            // Add elements to the container elements
            root.Add(expansionPanelContainer);
            // Because it is absolutely positioned, the toggle area takes no space in the root's
            // flow, and because it is added after the container, it is drawn on top of it. With
            // top 5 and a height of 28, it ends at 33, inside the container's 34 minimum height.
            root.Add(toggleArea);

            return root;
        }

        /// <summary>
        /// A ListView is returned through its VisualElement base. No items source, item factory or
        /// bind callback is set, so whoever uses it must supply those before any rows appear.
        /// </summary>
        internal static VisualElement ConstructListCompact()
        {
            VisualElement compactListRoot = new ListView
            {
                name = "list-compact-container",
                style =
                {
                // margin: 4 4 4 4
                marginLeft = 4,
                marginRight = 4,
                marginTop = 4,
                marginBottom = 4,
                backgroundColor = new Color(0, 0, 0, 0.2f),
                // border-radius: 4
                borderTopLeftRadius = 4,
                borderBottomLeftRadius = 4,
                borderTopRightRadius = 4,
                borderBottomRightRadius = 4,
                // border-width: 1
                borderLeftWidth = 1,
                borderRightWidth = 1,
                borderTopWidth = 1,
                borderBottomWidth = 1,
                flexGrow = 1,
            }
            };

            // The inline borders set only widths. Their color comes from this class or from the
            // default.
            compactListRoot.AddToClassList("list-compact");

            return compactListRoot;
        }

        /// <summary>
        /// Builds a 34-tall list row. SpaceBetween pushes the ID group (an icon frame and a label)
        /// to the left and the functions group (one small metadata label and a more-options button)
        /// to the right.
        /// </summary>
        internal static VisualElement ConstructListElement1()
        {
            VisualElement itemRoot = new VisualElement
            {
                name = "list-item",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.SpaceBetween,
                    height = 34,
                    alignItems = Align.Center,
                    paddingLeft = 4,
                    borderTopLeftRadius = 4,
                    borderBottomLeftRadius = 4,
                    borderTopRightRadius = 4,
                    borderBottomRightRadius = 4,
                }
            };
            // The row gets button-like styling from this class. All four 4 px corner radii are set
            // inline, so they override any radius the class sets.
            itemRoot.AddToClassList("button-standard");

            var itemIDGroup = new VisualElement
            {
                name = "item-id",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                }

            };

            VisualElement iconFrame = new VisualElement
            {
                name = "icon-frame"
            };
            iconFrame.AddToClassList("text-icon-frame");

            // The icon carries three classes, and the inline display Flex keeps it in layout
            // regardless of class rules.
            var itemIcon = new VisualElement()
            {
                name = "item-icon",
                style =
                {
                display = DisplayStyle.Flex
            }
            };
            itemIcon.AddToClassList("text-icon");
            itemIcon.AddToClassList("icon");
            itemIcon.AddToClassList("text-icon-2");

            Label itemLabel = new Label
            {
                name = "item-label",
                text = "Label",
                displayTooltipWhenElided = true,
            };

            iconFrame.Add(itemIcon);
            itemIDGroup.Add(iconFrame);
            itemIDGroup.Add(itemLabel);

            VisualElement itemFunctions = new VisualElement
            {
                name = "item-functions",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.FlexEnd,
                    alignItems = Align.Center,
                }
            };

            // Center justification centers the metadata label(s) along the frame's column. The 4
            // px right margin separates the metadata from the more-options button.
            VisualElement metadataFrame = new VisualElement
            {
                name = "metadata-frame",
                style =
                {
                    justifyContent = Justify.Center,
                    height = 100,
                    marginRight = 4,
                }
            };

            // Small 10-point text, fixed at 14 tall and anchored upper-right, that ignores picking
            // so hits pass to the row. Its text is a fixed literal.
            Label labelMeta1 = new Label
            {
                name = "label-meta-1",
                pickingMode = PickingMode.Ignore,
                text = "2022-02-02",
                displayTooltipWhenElided = true,
                style =
                {
                    paddingLeft = 1,
                    paddingRight = 2,
                    paddingTop = 0,
                    paddingBottom = 0,
                    fontSize = 10,
                    height = 14,
                    unityTextAlign = TextAnchor.UpperRight,
                }
            };
            labelMeta1.AddToClassList("text-low-emphasis");

            metadataFrame.Add(labelMeta1);

            IconButtonWithLabel moreOptionsButton = new IconButtonWithLabel
            {
                name = "more-options-button",
                IconAddress = "icons-white/more-horizontal.png",
            };

            itemFunctions.Add(metadataFrame);
            itemFunctions.Add(moreOptionsButton);

            itemRoot.Add(itemIDGroup);
            itemRoot.Add(itemFunctions);

            return itemRoot;
        }

        /// <summary>
        /// Builds a 48-tall list row like the 34-tall one, but with two stacked labels (high and
        /// low emphasis) in the ID group and two metadata labels on the right.
        /// </summary>
        internal static VisualElement ConstructListElement2()
        {
            VisualElement itemRoot = new VisualElement
            {
                name = "list-item",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.SpaceBetween,
                    height = 48,
                    alignItems = Align.Center,
                    paddingLeft = 4,
                    borderTopLeftRadius = 4,
                    borderBottomLeftRadius = 4,
                    borderTopRightRadius = 4,
                    borderBottomRightRadius = 4,
                }
            };
            itemRoot.AddToClassList("button-standard");

            var itemIDGroup = new VisualElement
            {
                name = "item-id",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center
                }
            };

            VisualElement iconFrame = new VisualElement
            {
                name = "icon-frame",
            };
            iconFrame.AddToClassList("text-icon-frame");

            VisualElement itemIcon = new VisualElement
            {
                name = "item-icon",
                style = { display = DisplayStyle.Flex }
            };
            itemIcon.AddToClassList("text-icon");
            itemIcon.AddToClassList("icon");
            itemIcon.AddToClassList("text-icon-2");

            // Here "item-label" is a plain VisualElement holding two labels, whereas in the
            // 34-tall row it is the Label itself. A typed lookup such as Q<Label>("item-label")
            // therefore finds it only in that other row.
            VisualElement itemLabel = new VisualElement
            {
                name = "item-label",
                style =
                {
                    flexDirection = FlexDirection.Column,
                    justifyContent = Justify.Center,
                    alignItems = Align.FlexStart,
                }
            };


            // label-1 uses the high-emphasis class with no bottom padding, so the smaller label-2
            // sits right under it.
            Label label1 = new Label
            {
                name = "label-1",
                pickingMode = PickingMode.Ignore,
                text = "Label 1",
                displayTooltipWhenElided = true,
            };
            label1.AddToClassList("text-high-emphasis");
            label1.style.paddingBottom = 0;

            Label label2 = new Label
            {
                name = "label-2",
                pickingMode = PickingMode.Ignore,
                text = "Label 2",
                displayTooltipWhenElided = true,
            };
            label2.AddToClassList("text-low-emphasis");
            label2.style.paddingLeft = 1;
            label2.style.paddingRight = 2;
            label2.style.paddingTop = 0;
            label2.style.paddingBottom = 0;
            label2.style.fontSize = 10;

            iconFrame.Add(itemIcon);
            itemLabel.Add(label1);
            itemLabel.Add(label2);
            itemIDGroup.Add(iconFrame);
            itemIDGroup.Add(itemLabel);

            VisualElement itemFunctions = new VisualElement
            {
                name = "item-functions",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.FlexEnd,
                    alignItems = Align.Center,
                }
            };

            VisualElement metadataFrame = new VisualElement
            {
                name = "metadata-frame",
                style =
                {
                    justifyContent = Justify.Center,
                    height = 100,
                    marginRight = 4
                }
            };

            // The first metadata label is fixed at 14 tall. The second sets no height and is sized
            // by its text.
            Label labelMeta1 = new Label
            {
                name = "label-meta-1",
                pickingMode = PickingMode.Ignore,
                text = "2022-02-02",
                displayTooltipWhenElided = true,
                style =
                {
                    paddingLeft = 1,
                    paddingRight = 2,
                    paddingTop = 0,
                    paddingBottom = 0,
                    fontSize = 10,
                    height = 14
                }
            };
            labelMeta1.AddToClassList("text-low-emphasis");

            Label labelMeta2 = new Label
            {
                name = "label-meta-2",
                pickingMode = PickingMode.Ignore,
                text = "Dr. Max Mustermann",
                displayTooltipWhenElided = true,
                style =
                {
                    paddingLeft = 1,
                    paddingRight = 2,
                    paddingTop = 0,
                    paddingBottom = 0,
                    fontSize = 10
                }
            };
            labelMeta2.AddToClassList("text-low-emphasis");

            metadataFrame.Add(labelMeta1);
            metadataFrame.Add(labelMeta2);

            IconButtonWithLabel moreOptionsButton = new IconButtonWithLabel
            {
                name = "more-options-button",
                IconAddress = "icons-white/more-horizontal.png",
            };

            itemFunctions.Add(metadataFrame);
            itemFunctions.Add(moreOptionsButton);

            itemRoot.Add(itemIDGroup);
            itemRoot.Add(itemFunctions);

            return itemRoot;
        }

        /// <summary>
        /// Builds a 72-tall list row with a rounded thumbnail, two wrapped text labels and a
        /// right-pinned metadata column. Every element ignores picking, so pointer hits go to
        /// whatever lies beneath the row.
        /// </summary>
        internal static VisualElement ConstructListElement3()
        {
            VisualElement itemRoot = new VisualElement
            {
                name = "list-item",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.FlexStart,
                    height = 72,
                    alignItems = Align.Center,
                    flexShrink = 0,
                    paddingLeft = 12
                }
            };

            // The ID group grows only up to 160. After the 55 thumbnail, its 8 right margin and
            // the text column's 5 right margin, about 92 remain for text.
            var itemIDGroup = new VisualElement
            {
                name = "item-id",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    flexGrow = 1,
                    flexShrink = 0,
                    maxWidth = 160,
                }

            };

            // Image
            IMGUIContainer imageBlock = new IMGUIContainer(() => { })
            {
                // An IMGUIContainer with an empty handler draws nothing through IMGUI, so what
                // shows is its 1 px gray border and any background. With 25 px radii on a 55
                // square, each side keeps a 5 px straight segment between corners, so the shape is
                // a rounded square, not a circle.
                name = "project-list-thumbnail",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    height = 55,
                    width = 55,
                    borderLeftColor = new Color(55f / 255f, 55f / 255f, 55f / 255f),
                    borderRightColor = new Color(55f / 255f, 55f / 255f, 55f / 255f),
                    borderBottomColor = new Color(55f / 255f, 55f / 255f, 55f / 255f),
                    borderTopColor = new Color(55f / 255f, 55f / 255f, 55f / 255f),
                    borderLeftWidth = 1,
                    borderRightWidth = 1,
                    borderTopWidth = 1,
                    borderBottomWidth = 1,
                    borderTopLeftRadius = 25,
                    borderBottomLeftRadius = 25,
                    borderTopRightRadius = 25,
                    borderBottomRightRadius = 25,
                    flexShrink = 0,
                    marginRight = 8
                },
            };

            VisualElement iconFrame = new VisualElement
            {
                pickingMode = PickingMode.Ignore,
                style =
                {
                    flexDirection = FlexDirection.Column,
                    justifyContent = Justify.Center,
                    alignItems = Align.FlexStart,
                    marginRight = 5,
                }
            };

            // whiteSpace Normal lets the long text wrap across lines inside the narrow text column
            // instead of being cut at one line.
            Label label1 = new Label
            {
                name = "label-1",
                pickingMode = PickingMode.Ignore,
                text = "Label 1: this is a veeryty lsgl jsion snlg jso gls glks jls jgjs gjslg ",
                displayTooltipWhenElided = true,
                style =
                {
                    paddingBottom = 0,
                    marginBottom = 4,
                    fontSize = 14,
                    whiteSpace = WhiteSpace.Normal
                }
            };
            label1.AddToClassList("text-high-emphasis");

            Label label2 = new Label
            {
                name = "label-2",
                pickingMode = PickingMode.Ignore,
                text = "Label 2",
                displayTooltipWhenElided = true,
                style =
                {
                    paddingLeft = 1,
                    paddingRight = 2,
                    paddingTop = 0,
                    paddingBottom = 0,
                    fontSize = 12,
                    marginTop = 2
                }
            };
            label2.AddToClassList("text-low-emphasis");

            // Absolute position with right 0 takes the metadata out of the row's flow and pins it
            // to the row's right edge. It can overlap the ID group when the row is narrow.
            VisualElement itemFunctions = new VisualElement
            {
                name = "item-functions",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.FlexEnd,
                    alignItems = Align.Center,
                    flexShrink = 0,
                    position = Position.Absolute,
                    right = 0
                }
            };

            VisualElement metadataFrame = new VisualElement
            {
                name = "metadata-frame",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    justifyContent = Justify.Center,
                    height = 100,
                    marginRight = 4,
                    flexDirection = FlexDirection.Column
                }
            };

            Label labelMeta1 = new Label
            {
                name = "label-meta-1",
                pickingMode = PickingMode.Ignore,
                text = "2022-02-02",
                displayTooltipWhenElided = true,
                style =
                {
                    paddingLeft = 1,
                    paddingRight = 2,
                    paddingTop = 0,
                    paddingBottom = 0,
                    fontSize = 11,
                    marginBottom = 2,
                    height = 14,
                    unityTextAlign = TextAnchor.UpperRight,
                }
            };
            labelMeta1.AddToClassList("text-low-emphasis");

            // Two metadata lines, upper-right aligned at 11 points, with small margins between
            // them.
            Label labelMeta2 = new Label
            {
                name = "label-meta-2",
                pickingMode = PickingMode.Ignore,
                text = "Dr. Max Mustermann",
                displayTooltipWhenElided = true,
                style =
                {
                    paddingLeft = 1,
                    paddingRight = 2,
                    paddingTop = 0,
                    paddingBottom = 0,
                    fontSize = 11,
                    marginTop = 2,
                    unityTextAlign = TextAnchor.UpperRight,
                    flexWrap = Wrap.Wrap,
                    flexDirection = FlexDirection.Row
                }
            };
            labelMeta2.AddToClassList("text-low-emphasis");

            metadataFrame.Add(labelMeta1);
            metadataFrame.Add(labelMeta2);

            itemFunctions.Add(metadataFrame);

            iconFrame.Add(label1);
            iconFrame.Add(label2);
            itemIDGroup.Add(imageBlock);
            itemIDGroup.Add(iconFrame);

            itemRoot.Add(itemIDGroup);
            itemRoot.Add(itemFunctions);

            return itemRoot;
        }

        /// <summary>
        /// The bar is wrapped in an unnamed container, and the container is returned, so callers
        /// reach the bar with Q&lt;ProgressBar&gt;("progress-bar"). With UI Toolkit's default high
        /// value of 100, lowValue 50 makes the bar span 50 to 100.
        /// </summary>
        internal static VisualElement ConstructWelveNixProgressBar()
        {
            ProgressBar progressBar = new ProgressBar
            {
                name = "progress-bar",
                lowValue = 50,
            };
            progressBar.AddToClassList("loading-bar");
            progressBar.AddToClassList("user-log-progress-bar");

            VisualElement visualElement = new VisualElement();
            visualElement.Add(progressBar);

            return visualElement;
        }

        /// <summary>
        /// Builds two checkbox layouts in one root: left-aligned (checkbox, then label) and
        /// right-aligned (label, flexible padding, then checkbox). Both are added and both are
        /// visible. Nothing here chooses between them.
        /// </summary>
        internal static VisualElement ConstructCheckbox()
        {
            // create the root container
            VisualElement root = new VisualElement
            {
                style =
                {
                    width = 100
                }
            };

            // create the left-aligned container
            VisualElement leftAlignedContainer = new VisualElement
            {
                name = "left-aligned",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.FlexStart,
                    width = 100
                }
            };

            // create the checkbox frame
            VisualElement checkboxFrame = new VisualElement
            {
                name = "checkbox-frame",
                style =
                {
                justifyContent = Justify.Center,
                alignItems = Align.Center,
                paddingLeft = 4,
                paddingRight = 4,
                paddingTop = 4,
                paddingBottom = 4
            }
            };

            // create the toggle
            Toggle checkBox = new Toggle
            {
                name = "checkbox",
                style =
                {
                    display = DisplayStyle.Flex,
                    marginLeft = 0,
                    marginRight = 0,
                    marginTop = 0,
                    marginBottom = 0
                }
            };
            // This class restyles the plain Toggle as a checkmark. Both variants' toggles get it.
            checkBox.AddToClassList("toggle-checkmark");

            // create the checkbox label
            Label checkboxLabel = new Label
            {
                text = "Label",
                name = "checkbox-label",
                style =
                {
                    fontSize = 14
                }
            };

            // create the right-aligned container
            VisualElement rightAlignedContainer = new VisualElement
            {
                name = "right-aligned",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.SpaceAround,
                    width = 100,
                    paddingLeft = 4
                }
            };

            // create the checkbox label
            Label checkboxRightLabel = new Label
            {
                text = "Label",
                displayTooltipWhenElided = true,
                enableRichText = true,
                name = "checkbox-label",
                style =
                {
                    alignItems = Align.FlexEnd,
                    unityTextAlign = TextAnchor.UpperRight,
                    fontSize = 14
                }
            };

            // create the padding element
            VisualElement padding = new VisualElement
            {
                name = "padding",
                style =
                {
                    flexGrow = 1
                }
            };

            // create the checkbox frame for the right-aligned container
            VisualElement rightAlignedCheckboxFrame = new VisualElement
            {
                name = "checkbox-frame",
                style =
                {
                    justifyContent = Justify.Center,
                    alignItems = Align.Center,
                    paddingLeft = 4,
                    paddingRight = 4,
                    paddingTop = 4,
                    paddingBottom = 4
                }
            };

            // create the toggle for the right-aligned container
            Toggle rightAlignedCheckbox = new Toggle
            {
                name = "checkbox",
                style =
                {
                    display = DisplayStyle.Flex,
                    marginLeft = 0,
                    marginRight = 0,
                    marginTop = 0,
                    marginBottom = 0
                }
            };
            rightAlignedCheckbox.AddToClassList("toggle-checkmark");

            // add the toggle to the checkbox frame for the right-aligned container
            rightAlignedCheckboxFrame.Add(rightAlignedCheckbox);

            // add the checkbox label and padding element to the right-aligned container
            rightAlignedContainer.Add(checkboxRightLabel);
            // The padding element grows to take whatever width the label and the checkbox frame
            // leave, which pushes the frame to the far right.
            rightAlignedContainer.Add(padding);
            rightAlignedContainer.Add(rightAlignedCheckboxFrame);

            // add the toggle to the checkbox frame
            checkboxFrame.Add(checkBox);

            // add the checkbox frame and checkbox label to the left-aligned container
            leftAlignedContainer.Add(checkboxFrame);
            leftAlignedContainer.Add(checkboxLabel);

            // add the left-aligned and right-aligned containers to the root container
            root.Add(leftAlignedContainer);
            // Names repeat across the two variants ("checkbox", "checkbox-label",
            // "checkbox-frame"). A name lookup returns the first match in tree order, which is the
            // left-aligned one added first. Only the right label enables rich text, so tags in its
            // text are parsed as markup.
            root.Add(rightAlignedContainer);

            return root;
        }

        /// <summary>
        /// Builds the same two-variant layout as the checkbox builder, but for radio buttons. The
        /// frames are fixed at 28 × 28, the class is "toggle-radio-button", and the right container
        /// has no left padding.
        /// </summary>
        internal static VisualElement ConstructRadioButton()
        {
            // create the root container
            VisualElement root = new VisualElement
            {
                style =
                {
                    width = 100
                }
            };

            // create the left-aligned container
            VisualElement leftAlignedContainer = new VisualElement
            {
                name = "left-aligned",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.FlexStart,
                    width = 100
                }
            };

            // create the radio button frame
            VisualElement radioButtonFrame = new VisualElement
            {
                name = "rb-frame",
                style =
                {
                    width = 28,
                    height = 28,
                    justifyContent = Justify.Center,
                    alignItems = Align.Center
                }
            };

            // create the toggle
            Toggle radioButton = new Toggle
            {
                name = "radio-button",
                style =
                {
                    display = DisplayStyle.Flex,
                    marginLeft = 0,
                    marginRight = 0,
                    marginTop = 0,
                    marginBottom = 0
                }
            };
            radioButton.AddToClassList("toggle-radio-button");

            // create the radio button label
            Label radioButtonLabel = new Label
            {
                text = "Label",
                name = "rb-label",
            };

            // create the right-aligned container
            VisualElement rightAlignedContainer = new VisualElement
            {
                name = "right-aligned",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.SpaceAround,
                    width = 100,
                }
            };

            // create the radio button label
            Label radioButtonRightLabel = new Label
            {
                text = "Label",
                displayTooltipWhenElided = true,
                enableRichText = true,
                name = "rb-label",
                style =
                {
                    alignItems = Align.FlexEnd,
                    unityTextAlign = TextAnchor.UpperRight,
                }
            };
            // Only the right-aligned label gets this class. The left label is styled only by
            // defaults and parent rules.
            radioButtonRightLabel.AddToClassList("padded-text-line");

            // create the padding element
            VisualElement padding = new VisualElement
            {
                name = "padding",
                style =
                {
                    flexGrow = 1
                }
            };

            // create the radio button frame for the right-aligned container
            VisualElement rightAlignedRadioButtonFrame = new VisualElement
            {
                name = "rb-frame",
                style =
                {
                    width = 28,
                    height = 28,
                    justifyContent = Justify.Center,
                    alignItems = Align.Center
                }
            };

            // create the toggle for the right-aligned container
            Toggle rightAlignedRadioButton = new Toggle
            {
                name = "radio-button",
                style =
                {
                    display = DisplayStyle.Flex,
                    marginLeft = 0,
                    marginRight = 0,
                    marginTop = 0,
                    marginBottom = 0
                }
            };
            rightAlignedRadioButton.AddToClassList("toggle-radio-button");

            // add the toggle to the radio button frame for the right-aligned container
            rightAlignedRadioButtonFrame.Add(rightAlignedRadioButton);

            // add the radio button label and padding element to the right-aligned container
            rightAlignedContainer.Add(radioButtonRightLabel);
            rightAlignedContainer.Add(padding);
            rightAlignedContainer.Add(rightAlignedRadioButtonFrame);

            // add the toggle to the radio button frame
            radioButtonFrame.Add(radioButton);

            // add the radio button frame and radio button label to the left-aligned container
            leftAlignedContainer.Add(radioButtonFrame);
            leftAlignedContainer.Add(radioButtonLabel);

            // add the left-aligned and right-aligned containers to the root container
            root.Add(leftAlignedContainer);
            // As with the checkbox, the names "rb-frame", "radio-button" and "rb-label" each
            // appear twice. Name lookups return the left-aligned variant first.
            root.Add(rightAlignedContainer);

            return root;
        }

        /// <summary>
        /// Builds the same two-variant layout again, this time for switches, using the
        /// "toggle-switch" class and 4 px padded frames.
        /// </summary>
        internal static VisualElement ConstructSwitch()
        {
            // create the root container
            VisualElement root = new VisualElement
            {
                style =
                {
                    width = 100
                }
            };

            // create the left-aligned container
            VisualElement leftAlignedContainer = new VisualElement
            {
                name = "left-aligned",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.FlexStart,
                    width = 100
                }
            };

            // create the switch frame
            VisualElement switchFrame = new VisualElement
            {
                name = "switch-frame",
                style =
                {
                justifyContent = Justify.Center,
                alignItems = Align.Center,
                paddingLeft = 4,
                paddingRight = 4,
                paddingTop = 4,
                paddingBottom = 4
            }
            };

            // create the toggle
            Toggle switchControl = new Toggle
            {
                name = "switch",
                style =
                {
                    display = DisplayStyle.Flex,
                    marginLeft = 0,
                    marginRight = 0,
                    marginTop = 0,
                    marginBottom = 0
                }
            };
            switchControl.AddToClassList("toggle-switch");

            // create the switch label
            Label switchLabel = new Label
            {
                text = "Label",
                name = "switch-label",
                style =
                {
                    fontSize = 14
                }
            };

            // create the right-aligned container
            VisualElement rightAlignedContainer = new VisualElement
            {
                name = "right-aligned",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.SpaceAround,
                    width = 100,
                    paddingLeft = 4
                }
            };

            // create the switch label
            Label switchRightLabel = new Label
            {
                text = "Label",
                displayTooltipWhenElided = true,
                enableRichText = true,
                name = "switch-label",
                style =
                {
                    alignItems = Align.FlexEnd,
                    unityTextAlign = TextAnchor.UpperRight,
                    fontSize = 14
                }
            };

            // create the padding element
            VisualElement padding = new VisualElement
            {
                name = "padding",
                style =
                {
                    flexGrow = 1
                }
            };

            // create the switch frame for the right-aligned container
            VisualElement rightAlignedSwitchFrame = new VisualElement
            {
                name = "switch-frame",
                style =
                {
                    justifyContent = Justify.Center,
                    alignItems = Align.Center,
                    paddingLeft = 4,
                    paddingRight = 4,
                    paddingTop = 4,
                    paddingBottom = 4
                }
            };

            // create the toggle for the right-aligned container
            Toggle rightAlignedSwitch = new Toggle
            {
                name = "switch",
                style =
                {
                    display = DisplayStyle.Flex,
                    marginLeft = 0,
                    marginRight = 0,
                    marginTop = 0,
                    marginBottom = 0
                }
            };
            rightAlignedSwitch.AddToClassList("toggle-switch");

            // add the toggle to the switch frame for the right-aligned container
            rightAlignedSwitchFrame.Add(rightAlignedSwitch);

            // add the switch label and padding element to the right-aligned container
            rightAlignedContainer.Add(switchRightLabel);
            rightAlignedContainer.Add(padding);
            rightAlignedContainer.Add(rightAlignedSwitchFrame);

            // add the toggle to the switch frame
            switchFrame.Add(switchControl);

            // add the switch frame and switch label to the left-aligned container
            leftAlignedContainer.Add(switchFrame);
            leftAlignedContainer.Add(switchLabel);

            // add the left-aligned and right-aligned containers to the root container
            root.Add(leftAlignedContainer);
            // Duplicate names ("switch", "switch-label", "switch-frame") make name lookups find
            // the left-aligned variant first. To reach the right one, query within the
            // "right-aligned" container.
            root.Add(rightAlignedContainer);

            return root;
        }

        /// <summary>
        /// Builds a single-line text input: a caption label, a frame row with a leading icon box, a
        /// growing TextField and a trailing button, and a row below with help text and a hidden
        /// word counter.
        /// </summary>
        internal static VisualElement ConstructTextFieldSingleLine()
        {
            // create the root container
            VisualElement root = new VisualElement();

            // create the text field label
            Label textFieldLabel = new Label
            {
                text = "Label",
                name = "text-field-label",
                style =
                {
                    marginLeft = 5,
                    marginRight = 5
                }
            };
            textFieldLabel.AddToClassList("text-field-label");

            // create the text field frame
            VisualElement textFieldFrame = new VisualElement
            {
                name = "text-field-frame",
                style =
                {
                flexDirection = FlexDirection.Row,
                alignItems = Align.Center
            }
            };
            // The leading and trailing elements are absolutely positioned and take no room in the
            // row, so any space that keeps the text clear of them has to come from padding or
            // margins set elsewhere.
            textFieldFrame.AddToClassList("text-field-lead");
            textFieldFrame.AddToClassList("text-field-trail");

            // create the leading element
            VisualElement leadingElement = new VisualElement
            {
                name = "leading-element",
                style =
                {
                    position = Position.Absolute,
                    left = 5,
                    height = 34,
                    width = 34,
                    alignItems = Align.Center,
                    justifyContent= Justify.Center,
                }
            };

            // create the leading icon
            VisualElement leadingIcon = new VisualElement
            {
                name = "leading-icon",
            };
            // The icon is centered in a 34 × 34 box, 5 from the frame's left edge. It gets its
            // look from these two classes and has no inline image.
            leadingIcon.AddToClassList("text-icon");
            leadingIcon.AddToClassList("icon");

            // create the text field
            TextField textField = new TextField
            {
                name = "text-field",
                pickingMode = PickingMode.Ignore,
                value = "This is some filler text.",
                style =
                {
                flexDirection = FlexDirection.Column,
                flexGrow = 1
            }
            };
            // flexGrow 1 lets the field take the frame's whole width. The root box ignores picking
            // while the inner input keeps its own.
            textField.AddToClassList("tn-input-fields");

            // create the trailing button
            IconButtonWithLabel trailingButton = new IconButtonWithLabel
            {
                name = "trailing-button",
                style =
                {
                position = Position.Absolute,
                right = 0,
                overflow = Overflow.Hidden,
                alignItems = Align.Center,
                justifyContent = Justify.SpaceAround
            }
            };

            // create the text field below
            VisualElement textFieldBelow = new VisualElement
            {
                name = "text-field-below",
                style =
                {
                    flexDirection = FlexDirection.Row
                }
            };

            // create the help text
            Label helpText = new Label
            {
                text = "Help Text",
                name = "text-field-help-text",
                style =
                {
                    marginLeft = 5,
                    marginRight = 5,
                    flexGrow = 1,
                    display = DisplayStyle.Flex
                }
            };
            // The help text grows, so when the counter is shown it is pushed to the right end of
            // the row.
            helpText.AddToClassList("text-field-help-text");

            // create the word counter
            Label wordCounter = new Label
            {
                text = "0 / 20",
                name = "text-field-word-counter",
                style =
                {
                    marginLeft = 5,
                    marginRight = 5,
                    display = DisplayStyle.None
                }
            };
            // The counter starts hidden with display None and fixed text. It shares the help-text
            // class so both lines look alike when it is shown.
            wordCounter.AddToClassList("text-field-help-text");

            // add the leading icon to the leading element
            leadingElement.Add(leadingIcon);

            // add the leading element and text field to the text field frame
            textFieldFrame.Add(leadingElement);
            textFieldFrame.Add(textField);
            textFieldFrame.Add(trailingButton);

            // add the help text and word counter to the text field below
            textFieldBelow.Add(helpText);
            textFieldBelow.Add(wordCounter);

            // add the text field label, text field frame, and text field below to the root container
            root.Add(textFieldLabel);
            root.Add(textFieldFrame);
            root.Add(textFieldBelow);

            return root;
        }

        /// <summary>
        /// Builds a Vector3 editor: a title label, a 15-tall spacer, and a row of three 100-wide
        /// TextFields labelled X, Y and Z, each starting at "0".
        /// </summary>
        internal static VisualElement ConstructTextFieldVector3()
        {
            VisualElement root = new VisualElement();

            Label titleLabel = new Label
            {
                name = "vector3-name",
                text = "Label",
                displayTooltipWhenElided = true
            };
            titleLabel.AddToClassList("-unity-font-style");
            titleLabel.AddToClassList("bold");

            VisualElement paddingElement = new VisualElement
            {
                name = "padding",
                style =
                {
                    height = 15,
                    minWidth = 10
                }
            };

            // The row holds at least 300, and the three fields need 3 × (100 + 2 + 2) = 312 with
            // margins, so the fields' own widths set the row's width.
            VisualElement transformPosition = new VisualElement
            {
                name = "transform-position",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.FlexStart,
                    flexGrow = 0,
                    minWidth = 300
                }
            };

            // X
            TextField textFieldX = new TextField
            {
                pickingMode = PickingMode.Ignore,
                label = "X",
                value = "0",
                name = "TextField",
                multiline = false
            };
            // All three fields are named "TextField", so Q<TextField>("TextField") returns X. To
            // tell them apart, go by position in the row or by label.
            textFieldX.AddToClassList("tn-input-fields");
            textFieldX.AddToClassList("vector-three");
            textFieldX.style.width = 100;
            textFieldX.style.marginLeft = 2;
            textFieldX.style.marginRight = 2;
            textFieldX.style.marginTop = 2;
            textFieldX.style.marginBottom = 2;


            // Y
            TextField textFieldY = new TextField
            {
                pickingMode = PickingMode.Ignore,
                label = "Y",
                value = "0",
                name = "TextField"
            };
            textFieldY.AddToClassList("tn-input-fields");
            textFieldY.AddToClassList("vector-three");
            textFieldY.style.width = 100;
            textFieldY.style.marginLeft = 2;
            textFieldY.style.marginRight = 2;
            textFieldY.style.marginTop = 2;
            textFieldY.style.marginBottom = 2;

            // Z
            TextField textFieldZ = new TextField
            {
                pickingMode = PickingMode.Ignore,
                label = "Z",
                value = "0",
                name = "TextField",
                isReadOnly = false
            };
            textFieldZ.AddToClassList("tn-input-fields");
            textFieldZ.AddToClassList("vector-three");
            textFieldZ.style.width = 100;
            textFieldZ.style.marginLeft = 2;
            textFieldZ.style.marginRight = 2;
            textFieldZ.style.marginTop = 2;
            textFieldZ.style.marginBottom = 2;

            transformPosition.Add(textFieldX);
            transformPosition.Add(textFieldY);
            transformPosition.Add(textFieldZ);

            root.Add(titleLabel);
            root.Add(paddingElement);
            root.Add(transformPosition);

            return root;
        }

        /// <summary>
        /// Builds a 28 × 28 box that centers a Toggle named "foldout-toggle". The toggle's
        /// appearance comes from the "unity-toggle__arrow" class.
        /// </summary>
        internal static VisualElement ConstructFoldoutToggle()
        {
            // Create the parent visual element
            VisualElement visualElement = new VisualElement
            {
                style =
                {
                    width = 28,
                    height = 28,
                    justifyContent = Justify.Center,
                    alignItems = Align.Center
                }
            };

            // Create the toggle element
            Toggle toggleElement = new Toggle
            {
                name = "foldout-toggle",
            };

            toggleElement.AddToClassList("unity-toggle__arrow");

            // Add the toggle element to the visual element
            visualElement.Add(toggleElement);

            return visualElement;
        }

        /// <summary>
        /// Builds a 28 × 28 box that centers a white, zero-margin Toggle styled by the eye and
        /// visibility classes.
        /// </summary>
        internal static VisualElement ConstructVisibilityToggle()
        {
            // Create the parent visual element
            VisualElement visualElement = new VisualElement
            {
                style =
                {
                width = 28,
                height = 28,
                justifyContent = Justify.Center,
                alignItems = Align.Center
            }
            };

            // Create the toggle element
            Toggle toggleElement = new Toggle
            {
                name = "visibility-toggle",
                style =
                {
                    color = new StyleColor(Color.white),
                    // margin: 0
                    marginLeft = 0,
                    marginRight = 0,
                    marginTop = 0,
                    marginBottom = 0
                }
            };

            toggleElement.AddToClassList("eye_toggle");
            toggleElement.AddToClassList("visibility_toggle");

            // Add the toggle element to the visual element
            visualElement.Add(toggleElement);

            return visualElement;
        }

        internal static VisualElement ConstructColorField()
        {
            // Returns a new ColorField as is, with no wrapper, name or classes.
            return new ColorField();
        }

        /// <summary>
        /// Builds a color-picker layout. A focusable hue bar holds an absolutely positioned
        /// circular disc with a gradient square and a row of controls, followed by R, G and B bars.
        /// The layout is returned inside an outer element with one class.
        /// </summary>
        internal static VisualElement ConstructColorPopup()
        {
            // Create the root visual element with the "WelveNia.Container.Dropdowns.DropdownPanel" class
            VisualElement rootElement = new VisualElement();
            rootElement.AddToClassList("WelveNia.Container.Dropdowns.DropdownPanel");

            VisualElement hueBarContainer = new VisualElement();
            rootElement.Add(hueBarContainer);

            // Create the "hue-bar" visual element with the "hue-bar" class and add it to its container
            VisualElement hueBarElement = new VisualElement { name = "hue-bar" };
            hueBarElement.focusable = true;
            hueBarElement.AddToClassList("hue-bar");
            hueBarContainer.Add(hueBarElement);

            // Create the "blocking-element" visual element and add it to the "hue-bar" visual element
            VisualElement blockingElement = new VisualElement { name = "blocking-element" };
            blockingElement.pickingMode = PickingMode.Ignore;
            blockingElement.style.position = Position.Absolute;
            // The disc is 85 × 85 with 100 px corner radii. Any radius of at least half the side
            // (42.5) makes it a full circle. It is opaque dark gray, ignores picking and, being
            // absolute, takes no space in the hue bar's flow.
            blockingElement.style.width = 85;
            blockingElement.style.height = 85;
            blockingElement.style.backgroundColor = new StyleColor(new Color32(56, 56, 56, 255));
            blockingElement.style.borderTopLeftRadius =
                blockingElement.style.borderBottomLeftRadius =
                    blockingElement.style.borderTopRightRadius =
                        blockingElement.style.borderBottomRightRadius = 100;
            blockingElement.style.justifyContent = Justify.Center;
            blockingElement.style.alignItems = Align.Center;
            hueBarElement.Add(blockingElement);

            // Create the "gradient-bar" visual element and add it to the "blocking-element" visual element
            VisualElement gradientBarElement = new VisualElement { name = "gradient-bar" };
            // A 60 × 60 focusable square centered in the 85 disc leaves a 12.5 margin around it.
            // No background is set here, so its look comes from elsewhere.
            gradientBarElement.focusable = true;
            gradientBarElement.style.width = 60;
            gradientBarElement.style.height = 60;
            blockingElement.Add(gradientBarElement);

            // Create the "red-color-bar" visual element with the classes "Red", "label", and "R", and add it to the "hue-bar" visual element
            VisualElement redColorBarElement = new VisualElement { name = "red-color-bar" };
            // Each bar gets a color-name class, "label" and a channel letter, and no inline size,
            // so its size and color come only from style sheets.
            redColorBarElement.AddToClassList("Red");
            redColorBarElement.AddToClassList("label");
            redColorBarElement.AddToClassList("R");
            hueBarElement.Add(redColorBarElement);

            // Create the "green-color-bar" visual element with the classes "Green", "label", and "G", and add it to the "hue-bar" visual element
            VisualElement greenColorBarElement = new VisualElement { name = "green-color-bar" };
            greenColorBarElement.AddToClassList("Green");
            greenColorBarElement.AddToClassList("label");
            greenColorBarElement.AddToClassList("G");
            hueBarElement.Add(greenColorBarElement);

            // Create the "blue-color-bar" visual element with the classes "Blue", "label", and "B", and add it to the "hue-bar" visual element
            VisualElement blueColorBarElement = new VisualElement { name = "blue-color-bar" };
            blueColorBarElement.AddToClassList("Blue");
            blueColorBarElement.AddToClassList("label");
            blueColorBarElement.AddToClassList("B");
            hueBarElement.Add(blueColorBarElement);

            // Create the visual element inside the "blocking-element"
            VisualElement visualElement = new VisualElement();
            // This row is added to the disc after the gradient square, so in the disc's column it
            // comes below the square, with 20 of top padding.
            visualElement.style.flexDirection = FlexDirection.Row;
            visualElement.style.justifyContent = Justify.SpaceAround;
            visualElement.style.paddingTop = 20;
            blockingElement.Add(visualElement);

            // Create the visual element inside the previously created visual element
            VisualElement visualElement2 = new VisualElement();
            visualElement2.style.flexDirection = FlexDirection.Row;
            visualElement.Add(visualElement2);

            // Create the icon button element
            IconButtonWithLabel iconButtonWithLabel = new IconButtonWithLabel();
            // The previous-color and current-color buttons are nested in an inner row, so they
            // stay together inside the outer row.
            iconButtonWithLabel.name = "previous-color-icon-button";
            iconButtonWithLabel.AddToClassList("Prev.");
            iconButtonWithLabel.AddToClassList("IconAddress");
            iconButtonWithLabel.AddToClassList("Icons/custom-icons/palette.png");
            visualElement2.Add(iconButtonWithLabel);

            // Create the other icon button element
            IconButtonWithLabel iconButtonWithLabel2 = new IconButtonWithLabel();
            iconButtonWithLabel2.name = "current-color-icon-button";
            iconButtonWithLabel2.AddToClassList("Current");
            iconButtonWithLabel2.AddToClassList("IconAddress");
            iconButtonWithLabel2.AddToClassList("Icons/custom-icons/palette.png");
            visualElement2.Add(iconButtonWithLabel2);

            // Create the text input field element
            TextFieldSingleLine textInputElement = new TextFieldSingleLine();
            textInputElement.name = "hexadecimal-input";
            textInputElement.AddToClassList("Hexadecimal");
            textInputElement.AddToClassList("Label");
            // The hex input is 50 wide and sits in the outer row after the button pair.
            textInputElement.style.width = 50;
            visualElement.Add(textInputElement);

            return rootElement;
        }

        internal static VisualElement ConstructColorSlider()
        {
            // An R channel slider with an upper bound of 255 and the default lower bound of 0, 200
            // wide. showInputField adds UI Toolkit's own numeric field beside the track.
            Slider sliderElement = new Slider
            {
                pickingMode = PickingMode.Ignore,
                label = "R",
                value = 200.0f,
                highValue = 255,
                showInputField = true,

                style =
                {
                    width = 200,

                },
            };
            sliderElement.AddToClassList("bar-slider-horizontal");
            sliderElement.AddToClassList("slider");


            return sliderElement;
        }

        internal static VisualElement ConstructColorSlider2D()
        {
            // A 100 × 100 area with a dark teal-gray background (about 0.184, 0.243, 0.243) that
            // centers a single "dragger" child. Nothing here positions the dragger.
            VisualElement visualElement = new VisualElement
            {
                name = "area",
                style =
                {
                    alignItems = Align.Center,
                    justifyContent = Justify.Center,
                    width = 100,
                    height = 100,

                    backgroundColor = new Color(47f / 255f, 62f / 255f, 62f / 255f)
                }
            };
            visualElement.AddToClassList("slider-2d");

            VisualElement cursorElement = new VisualElement
            {
                name = "dragger",
            };
            cursorElement.AddToClassList("slider-2d-dragger");
            cursorElement.AddToClassList("foo");

            visualElement.Add(cursorElement);

            return visualElement;
        }

        /// <summary>
        /// Construct a dropdown UI element.
        /// </summary>
        internal static VisualElement ConstructDropdownSelector()
        {
            // Both the wrapper and the DropdownField get the "dropdown" class, so a rule for that
            // class applies to both.
            VisualElement visualElement = new VisualElement();
            visualElement.AddToClassList("dropdown");

            DropdownField dropdownElement = new DropdownField();
            dropdownElement.AddToClassList("dropdown");
            // index -1 means nothing is selected. choices is a new empty list, so nothing can be
            // picked until a caller fills it in or replaces it.
            dropdownElement.index = -1;
            dropdownElement.choices = new List<string>();

            visualElement.Add(dropdownElement);

            return visualElement;
        }

        /// <summary>
        /// Construct a button UI element
        /// </summary>
        internal static VisualElement ConstructIconButton()
        {
            // A Button named "icon-button", with an absolute "event-handler" overlay and an icon
            // on top of it.
            Button visualElement = new Button();
            visualElement.name = "icon-button";
            visualElement.AddToClassList("icon-button-standard");
            visualElement.displayTooltipWhenElided = true;

            // Create the main element
            VisualElement mainElement = new VisualElement { name = "event-handler" };
            mainElement.style.position = Position.Absolute;
            mainElement.style.width = 100;
            mainElement.style.height = 100;
            // The overlay is added before the icon, so the icon is drawn above it. Because the
            // icon ignores picking, a pointer over the icon is caught by the overlay or by the
            // button.
            visualElement.Add(mainElement);

            // Create the icon element
            VisualElement iconElement = new VisualElement { name = "icon" };
            iconElement.pickingMode = PickingMode.Ignore;
            iconElement.AddToClassList("button-icon-standard");
            iconElement.AddToClassList("icon");
            visualElement.Add(iconElement);

            return visualElement;
        }

        /// <summary>
        /// Construct a button combining icon and label elements
        /// </summary>
        internal static VisualElement ConstructIconButtonWithLabel()
        {
            // Builds a labelled icon button. A Button holds a row with a hidden 5 × 5 icon and the
            // main icon, a centered label, an absolute "event-handler" overlay, and an absolute
            // pick-ignoring Toggle added last.
            Button root = new Button();
            root.name = "icon-button-with-label";
            root.AddToClassList("icon-button-with-label");
            root.style.justifyContent = Justify.Center;

            VisualElement iconButtonWithBackgroundShape = new VisualElement()
            {
                pickingMode = PickingMode.Ignore,
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.FlexStart,
                    alignItems = Align.Stretch
                }
            };

            // "icon2" visual element
            VisualElement icon2 = new VisualElement
            {
                name = "icon2",
                pickingMode = PickingMode.Ignore,
                style =
                {
                width = 5,
                height = 5,
                backgroundImage = new StyleBackground(default(Background)),
                display = DisplayStyle.None
            }
            };
            // icon2 starts with display None and an empty background, so it takes no space until a
            // caller shows it and gives it an image.
            iconButtonWithBackgroundShape.Add(icon2);

            // "icon-button-icon" visual element
            VisualElement iconButtonIcon = new VisualElement
            {
                name = "icon-button-icon",
                pickingMode = PickingMode.Ignore,
            };
            iconButtonIcon.AddToClassList("button-icon-standard");
            iconButtonIcon.AddToClassList("icon");
            iconButtonWithBackgroundShape.Add(iconButtonIcon);

            root.Add(iconButtonWithBackgroundShape);

            // "icon-button-label" visual element
            Label iconButtonLabel = new Label
            {
                name = "icon-button-label",
                pickingMode = PickingMode.Ignore,
                text = "Label",
                style =
            {
                unityTextAlign = TextAnchor.MiddleCenter
            }
            };
            root.Add(iconButtonLabel);

            // "event-handler" visual element
            VisualElement eventHandler = new VisualElement
            {
                name = "event-handler",
                style =
                {
                    position = Position.Absolute,
                    width = 100,
                    height = 100
                }
            };
            // Added after the icon row and the label, the absolute overlay is drawn over them.
            // Since both ignore picking, pointer events over that area go to the overlay.
            root.Add(eventHandler);

            // "toggle" visual element
            Toggle icon4 = new Toggle
            {
                name = "toggle",
                pickingMode = PickingMode.Ignore,
                style =
                {
                    color = new StyleColor(new Color(1f, 0.96862745f, 0.96862745f)),
                    unityFontStyleAndWeight = FontStyle.Normal,
                    marginLeft = 0,
                    marginRight = 0,
                    marginTop = 0,
                    marginBottom = 0,
                    position = Position.Absolute,
                    flexDirection = FlexDirection.Column
                }
            };
            icon4.AddToClassList("visibility_toggle");
            // The toggle is absolute and added last, so it is drawn on top. It ignores picking, so
            // it never takes pointer events away from the overlay beneath it.
            root.Add(icon4);

            return root;
        }
        

        /// <summary>
        /// Builds a slider with minus and plus icon boxes on either side, a value field and a Reset
        /// button, under a title row. The Slider keeps UI Toolkit's default range, 0 to 10.
        /// </summary>
        internal static VisualElement ConstructSliderBBCenter()
        {
            VisualElement visualElement = new VisualElement
            {
                name = "slider-standard"
            };

            VisualElement sliderTitleElement = new VisualElement
            {
                name = "slider-title",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.FlexStart,
                    alignItems = Align.Center
                }
            };

            VisualElement sliderTitleIconElement = new VisualElement
            {
                name = "slider-title-icon",
            };
            sliderTitleIconElement.AddToClassList("text-icon");
            sliderTitleIconElement.AddToClassList("icon");

            Label sliderTitleLabel = new Label
            {
                text = "Slider Title",
                name = "slider-title-label"
            };

            VisualElement sliderFrameElement = new VisualElement
            {
                name = "slider-frame",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center,
                    justifyContent = Justify.SpaceBetween
                }
            };
            sliderFrameElement.AddToClassList("slider-num-field");

            VisualElement leftIconAreaElement = new VisualElement
            {
                style =
                {
                    flexDirection = FlexDirection.Row,
                    flexGrow = 1,
                    justifyContent = Justify.SpaceAround,
                    display = DisplayStyle.Flex
                }
            };

            // Each icon box is 24 wide plus 2 + 2 margin, 28 in all. The two boxes take 56 of the
            // growing area, and the rest goes to the slider.
            VisualElement iconLeftElement = new VisualElement
            {
                name = "icon-left",
                style =
                {
                    alignItems = Align.Center,
                    justifyContent = Justify.SpaceAround,
                    flexGrow = 0,
                    width = 24f,
                    marginLeft = 2f,
                    marginRight = 2f
                }
            };
            iconLeftElement.AddToClassList("icon-minus");

            VisualElement iconInsideLeftElement = new VisualElement
            {
                name = "icon",
                style =
                {
                    backgroundImage = new StyleBackground(default(Background))
                }
            };
            iconInsideLeftElement.AddToClassList("text-icon");
            iconInsideLeftElement.AddToClassList("icon");

            iconLeftElement.Add(iconInsideLeftElement);
            leftIconAreaElement.Add(iconLeftElement);

            Slider sliderElement = new Slider
            {
                name = "slider",
            };
            sliderElement.AddToClassList("slider");
            sliderElement.AddToClassList("slider-bounce-back");
            leftIconAreaElement.Add(sliderElement);

            // The plus box is added to the same growing area after the slider, which puts it to
            // the slider's right inside that area.
            VisualElement iconRightElement = new VisualElement
            {
                name = "icon-right",
                style =
                {
                alignItems = Align.Center,
                justifyContent = Justify.SpaceAround,
                width = 24f,
                marginLeft = 2f,
                marginRight = 2f
            }
            };
            iconRightElement.AddToClassList("icon-plus");

            VisualElement iconInsideRightElement = new VisualElement
            {
                name = "icon",
                style =
                {
                    backgroundImage = new StyleBackground(default(Background))
                }
            };
            iconInsideRightElement.AddToClassList("text-icon");
            iconInsideRightElement.AddToClassList("icon");

            iconRightElement.Add(iconInsideRightElement);
            leftIconAreaElement.Add(iconRightElement);

            sliderFrameElement.Add(leftIconAreaElement);

            TextField sliderValueField = new TextField
            {
                name = "slider-value-field",
                style =
                {
                display = DisplayStyle.Flex
            }
            };
            sliderValueField.AddToClassList("tn-input-fields");
            sliderFrameElement.Add(sliderValueField);

            IconButtonWithLabel sliderResetButton = new IconButtonWithLabel
            {
                LabelText = "Reset",
                IconAddress = "icons-white/rotate-ccw.png",
                name = "slider-reset-button",
                style =
                {
                    flexShrink = 0
                }
            };
            // flexShrink 0 keeps the Reset button at full width when the frame is too narrow, so
            // the growing area shrinks instead.
            sliderFrameElement.Add(sliderResetButton);

            sliderTitleElement.Add(sliderTitleIconElement);
            sliderTitleElement.Add(sliderTitleLabel);

            visualElement.Add(sliderTitleElement);
            visualElement.Add(sliderFrameElement);

            return visualElement;
        }
        
        /// <summary>
        /// Builds a standard slider block. A frame row holds a Slider, a MinMaxSlider and a
        /// SliderInt, all hidden with display None, followed by a value-and-range box and a Reset
        /// button. Only those last two are visible at first.
        /// </summary>
        internal static VisualElement ConstructSliderStandardH()
        {
            VisualElement root = new VisualElement();

            VisualElement sliderStandard = new VisualElement
            {
                name = "slider-standard"
            };
            root.Add(sliderStandard);

            VisualElement sliderTitle = new VisualElement
            {
                name = "slider-title",
                style =
                {
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.FlexStart,
                    alignItems = Align.Center
                }
            };
            sliderStandard.Add(sliderTitle);

            VisualElement sliderTitleIcon = new VisualElement
            {
                name = "slider-title-icon"
            };
            sliderTitleIcon.AddToClassList("text-icon");
            sliderTitleIcon.AddToClassList("icon");
            sliderTitle.Add(sliderTitleIcon);

            Label sliderTitleLabel = new Label
            {
                name = "slider-title-label",
                text = "Slider Title"
            };
            sliderTitle.Add(sliderTitleLabel);

            VisualElement sliderFrame = new VisualElement
            {
                name = "slider-frame",
                style =
            {
                flexDirection = FlexDirection.Row,
                alignItems = Align.Center,
                justifyContent = Justify.SpaceBetween
            }
            };
            sliderStandard.Add(sliderFrame);

            Slider slider = new Slider
            {
                name = "slider",
                style =
                {
                maxWidth = 300,
                width = 220,
                display = DisplayStyle.None,
                flexShrink = 0
            }
            };
            slider.AddToClassList("slider");
            sliderFrame.Add(slider);

            // The selected span of 10 to 12 lies inside limits of -10 to 40, a 2-unit span on a
            // 50-unit track. Like the other two sliders it starts hidden and is 220 wide.
            MinMaxSlider minMaxSlider = new MinMaxSlider
            {
                label = "Min/Max Slider",
                minValue = 10f,
                maxValue = 12f,
                lowLimit = -10f,
                highLimit = 40f,
                style =
                {
                display = DisplayStyle.None,
                flexGrow = 0,
                width = 220
            }
            };
            minMaxSlider.AddToClassList("slider");
            sliderFrame.Add(minMaxSlider);
            // An integer slider whose upper bound is 100. It starts hidden like the other two.
            SliderInt sliderInt = new SliderInt
            {
                label = "SliderInt",
                value = 42,
                highValue = 100,
                style =
                {
                display = DisplayStyle.None,
                width = 220,
                flexShrink = 0
            }
            };
            sliderInt.AddToClassList("slider");
            sliderFrame.Add(sliderInt);

            // Both this box and the value field inside it get "slider-num-field", so rules for
            // that class style both levels.
            VisualElement sliderValueRangeFrame = new VisualElement();
            sliderValueRangeFrame.AddToClassList("slider-num-field");
            sliderFrame.Add(sliderValueRangeFrame);

            TextField sliderValueField = new TextField
            {
                name = "slider-value-field",
                value = "0.00",
                style =
                {
                    display = DisplayStyle.Flex
                }
            };
            sliderValueField.AddToClassList("tn-input-fields");
            sliderValueField.AddToClassList("slider-num-field");
            sliderValueRangeFrame.Add(sliderValueField);

            // The range label uses the help-text class and shows fixed text beside the value
            // field.
            Label sliderRangeLabel = new Label
            {
                name = "slider-range-label",
                text = "0 / 20",
                style =
                {
                marginLeft = 5,
                marginRight = 5
            }
            };
            sliderRangeLabel.AddToClassList("text-field-help-text");
            sliderValueRangeFrame.Add(sliderRangeLabel);

            IconButtonWithLabel sliderResetButton = new IconButtonWithLabel
            {
                LabelText = "Reset",
                IconAddress = "icons-white/rotate-ccw.png",
                name = "slider-reset-button",
                style =
                {
                    flexShrink = 0
                }
            };
            // flexShrink 0 keeps the Reset button's width. The Slider in this frame is also set
            // not to shrink.
            sliderFrame.Add(sliderResetButton);

            return root;
        }
    }
}
