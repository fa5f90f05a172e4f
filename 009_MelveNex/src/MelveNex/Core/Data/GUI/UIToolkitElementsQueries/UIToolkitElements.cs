/*
 * Holds a static, typed reference to each UI Toolkit element the application drives, such as
 * panels, buttons, toggles, sliders, lists and text fields, found by element name through
 * UIToolkitQueries. C# runs static field initializers in textual order inside the type
 * initializer, so the queries run together, once, and the fields are not re-queried afterwards.
 * Many lookups pass an earlier field as the container to search, or read a sub-part such as
 * Button, Toggle or TextFieldElement from an earlier result, so declaration order matters. Two
 * properties instead forward each read to UIToolkitElementsInitializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveNia;
using WelveNia.Advanced;
using WelveNia.Container;
using WelveNia.Container.Dropdowns;
using WelveNia.Container.Lists;
using WelveNia.InputControls.Advanced;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI.UIToolkitElementsQueries
{
    using WelveNia = global::WelveNia;

    /// <summary>
    /// Every member is static, so callers reach elements as UIToolkitElements.Name without an
    /// instance. Inside this namespace the WelveNia alias points at global::WelveNia, so each fully
    /// qualified WelveNia type name in the fields below resolves from the global namespace rather
    /// than from any nested namespace of that name. There is no explicit static constructor, so the
    /// runtime may run the initializers at any point up to the first read of one of the static
    /// fields.
    /// </summary>
    public static class UIToolkitElements
    {
        /// <summary>
        /// Has no initializer, so it holds null until some code assigns it. It is neither readonly
        /// nor filled by a query, unlike most fields here, and any code can overwrite it at any
        /// time.
        /// </summary>
        public static WelveNia.InputControls.Advanced.BreadcrumbsControls RootBreadCrumb;

        /// <summary>
        /// Evaluated on each read rather than cached at start-up, so it returns whatever
        /// UIToolkitElementsInitializer.AllRoots holds at that moment. The ! only silences the
        /// compiler's nullable warning and adds no runtime check, so a null there reaches the
        /// caller unchanged. Declared internal, so only this assembly can see it.
        /// </summary>
        internal static IEnumerable<VisualElement> AllRoots => UIToolkitElementsInitializer.AllRoots!;

        /// <summary>
        /// Forwards to the initializer on every read, the same way AllRoots does, so it reflects
        /// later changes there. Unlike AllRoots it is public and typed as a mutable List, so
        /// callers can add and remove roots through it.
        /// </summary>
        public static List<VisualElement> OpenRoots => UIToolkitElementsInitializer.OpenRoots!;

        /// <summary>
        /// Queried once, by element name, when the type initializer runs. As a readonly field it
        /// can't be reassigned afterwards, but the element it refers to stays mutable, so callers
        /// may still change its style, children or contents.
        /// </summary>
        public static readonly VisualElement BreadCrumbsContainer =
            UIToolkitQueries.QueryFirst<VisualElement>("bread-crumbs");

        /// <summary>
        /// The generic argument asks QueryFirst for a WelveNixListView rather than a plain
        /// ListView, so the field exposes that control's own members.
        /// </summary>
        public static readonly WelveNixListView BreadCrumbList =
            UIToolkitQueries.QueryFirst<WelveNixListView>("breadcrumb-list");

        /// <summary>
        /// Kept as the DropdownPanel control itself, so callers work with the dropdown through that
        /// type rather than through a plain VisualElement.
        /// </summary>
        public static readonly DropdownPanel CollabDropdownPanel =
            UIToolkitQueries.QueryFirst<DropdownPanel>("collab-dropdown");

        public static readonly VisualElement ConnectedUsersPanel =
            UIToolkitQueries.QueryFirst<VisualElement>("connected-users-list-panel");

        /// <summary>
        /// The start and stop buttons are separate elements with their own names. Both fields keep
        /// the IconButtonWithLabel wrapper rather than its inner Button, unlike fields further down
        /// that append .Button, so handlers here are attached through the wrapper's API.
        /// </summary>
        public static readonly IconButtonWithLabel StartCollab =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("start-collab-button");

        public static readonly IconButtonWithLabel StopCollab =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("stop-collab-button");

        /// <summary>
        /// SessionLight and SessionLights query the same name. QueryFirst keeps a single element,
        /// while QueryAll on the next field gathers the matches into a List, so code can update
        /// every copy of the light together.
        /// </summary>
        public static readonly VisualElement SessionLight =
            UIToolkitQueries.QueryFirst<VisualElement>("session-light");

        /// <summary>
        /// Not readonly, so assignment can replace the whole List after start-up. Readonly on the
        /// other list fields only fixes the reference; their contents can still change.
        /// </summary>
        public static List<VisualElement> SessionLights = UIToolkitQueries.QueryAll<VisualElement>("session-light");

        /// <summary>
        /// CollabStatusText and CollabProjectText are public static without readonly, so any code
        /// may assign a different Label to them. Until that happens they hold the queried elements.
        /// </summary>
        public static Label CollabStatusText = UIToolkitQueries.QueryFirst<Label>("collab-status-text");
        public static Label CollabProjectText = UIToolkitQueries.QueryFirst<Label>("selected-project-collab");

        /// <summary>
        /// The next two fields are plain UI Toolkit ListView controls, so callers drive them
        /// through ListView members such as itemsSource, makeItem and bindItem.
        /// </summary>
        public static readonly ListView ConnectedUsersList =
            UIToolkitQueries.QueryFirst<ListView>("connected-users-list");

        public static readonly ListView AvailableSessionsList =
            UIToolkitQueries.QueryFirst<ListView>("available-sessions-list");

        /// <summary>
        /// Queried directly as a UI Toolkit Button by its element name, with no wrapper control
        /// around it.
        /// </summary>
        public static readonly Button RefreshSessionsList =
            UIToolkitQueries.QueryFirst<Button>("refresh-session-list-button");

        public static readonly IconButtonWithLabel AddSessionButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("add-session-button");

        /// <summary>
        /// Reads TextFieldElement from the TextFieldSingleLine wrapper while the type initializer
        /// runs. If the query yields null, this member access throws NullReferenceException inside
        /// the initializer, and the runtime then throws TypeInitializationException on each later
        /// access to the class. Every field below that dereferences a query result, with .Button,
        /// .Toggle, .TextFieldElement, .Rollback or .BasicSlider, shares this rule.
        /// </summary>
        public static readonly TextField SessionNamingField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("session-name-textfield").TextFieldElement;

        /// <summary>
        /// SelectionToggles is not among the using directives, so SwitchControl and Checkbox are
        /// written with their full WelveNia path here and in the fields below that use them.
        /// </summary>
        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl MicrophoneEnabled =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                "mute-microphone");

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl SpeakerEnabled =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>("mute-speaker");

        /// <summary>
        /// Another SwitchControl kept whole, so callers can use both its value and its other
        /// members. Some later fields keep only the inner Toggle.
        /// </summary>
        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl AutomaticCollabToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                "auto-collab-toggle");

        /// <summary>
        /// Not readonly, so like the other collab labels it can be reassigned after start-up.
        /// </summary>
        public static Label AutoCollabProjectLabel = UIToolkitQueries.QueryFirst<Label>("auto-collab-project-text");

        public static readonly VisualElement SpawnServerPanel =
            UIToolkitQueries.QueryFirst<VisualElement>("spawn-server-panel");

        /// <summary>
        /// Keeps only the Button inside the TextButtonWithIcon and does not store the wrapper, so
        /// click handlers attach to the Button directly.
        /// </summary>
        public static readonly Button SpawnServerButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>("spawn-server-button").Button;

        public static readonly VisualElement Screen = UIToolkitQueries.QueryFirst<VisualElement>("Screen");

        public static readonly VisualElement PanelsArea = UIToolkitQueries.QueryFirst<VisualElement>("panels-area");

        /// <summary>
        /// Takes a type argument but no element name. The result is a readonly List whose contents
        /// callers can still change.
        /// </summary>
        public static readonly List<FloatingWindow1> AllFloatingWindow1s = UIToolkitQueries.QueryAll<FloatingWindow1>();

        /// <summary>
        /// Collects every button with this name into a List instead of keeping the first, so
        /// callers can treat all the panel close buttons in one loop. The next field does the same
        /// for the settings buttons.
        /// </summary>
        public static readonly List<Button> AllPanelCloseButton =
            UIToolkitQueries.QueryAll<Button>("panel-close-button");

        public static readonly List<Button> AllPanelSettingsButton =
            UIToolkitQueries.QueryAll<Button>("win-controls-more");

        /// <summary>
        /// A single anchor element, looked up by name like the other fields, for code that needs a
        /// reference point among the panels.
        /// </summary>
        public static readonly VisualElement CenterPoint =
            UIToolkitQueries.QueryFirst<VisualElement>("centered-panels-global-center-point");

        /// <summary>
        /// Kept as a WelveNixVisualElement, the library's own element type, not a plain
        /// VisualElement. The three fields after it search inside it.
        /// </summary>
        public static readonly WelveNixVisualElement ExplorerPanel =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("explorer-container");

        /// <summary>
        /// Passes ExplorerPanel as the first argument. Static initializers run in textual order, so
        /// ExplorerPanel is already set when this line runs. If this field moved above it, the read
        /// would give null, because a static field read before its initializer runs still holds its
        /// default value.
        /// </summary>
        public static readonly VisualElement ExplorerTabPanel =
            UIToolkitQueries.QueryFirst<VisualElement>(ExplorerPanel, "tab-frame", true);

        /// <summary>
        /// Scoped to ExplorerPanel like the tab frame above, so it relies on the same ordering.
        /// </summary>
        public static readonly Label ExplorerTabLabel =
            UIToolkitQueries.QueryFirst<Label>(ExplorerPanel, "explorer-tab-label", true);

        public static readonly VisualElement ExplorerBottomFrame =
            UIToolkitQueries.QueryFirst<VisualElement>(ExplorerPanel, "explorer-bottom-frame", true);

        /// <summary>
        /// The add and delete explorer buttons are looked up across the whole tree by their names,
        /// not inside ExplorerPanel, unlike the three fields above.
        /// </summary>
        public static readonly IconButtonWithLabel AddExplorerButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("add-button");

        public static readonly IconButtonWithLabel DeleteExplorerButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("delete-button");

        /// <summary>
        /// ExplorerUnloadSpace uses the element name "unload-space". UnloadSpace, further down, is
        /// a separate element named "project-button-remove" inside ProjectInspector.
        /// </summary>
        public static readonly IconButtonWithLabel ExplorerUnloadSpace =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("unload-space");

        public static readonly IconButtonWithLabel ExplorerDataImporter =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("open-data-importer");

        /// <summary>
        /// The next fields cover adding a 3D object: the button that opens the choice, the
        /// container of object types, its cancel button and a draggable sphere entry.
        /// </summary>
        public static readonly IconButtonWithLabel AddObject3DButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("add-3d-object");
        
        public static readonly VisualElement Objects3dByType =
            UIToolkitQueries.QueryFirst<VisualElement>("objects-3d-by-type");

        /// <summary>
        /// Takes the inner Button of an IconButtonWithLabel, so the wrapper for the cancel control
        /// is not kept anywhere.
        /// </summary>
        public static readonly Button Objects3dAddObjectCancel =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("objects-3d-add-object-cancel").Button;
        
        /// <summary>
        /// DraggableObjectControl is written with its WelveNia.InputControls path because that
        /// namespace is not imported directly.
        /// </summary>
        public static readonly WelveNia.InputControls.DraggableObjectControl Object3DSphere =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DraggableObjectControl>("objects-3d-sphere");
        
        
        public static readonly IconButtonWithLabel CloseExplorerButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("close-explorer-button");

        public static readonly IconButtonWithLabel ExplorerOptionsButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("explorer-options-button");

        /// <summary>
        /// A UI Toolkit ScrollView, unlike the ListView on the next field, so its entries are added
        /// as children rather than through item binding.
        /// </summary>
        public static readonly ScrollView ExplorerList =
            UIToolkitQueries.QueryFirst<ScrollView>("explorer-list");

        public static readonly ListView ExplorerAvailableProjectsList =
            UIToolkitQueries.QueryFirst<ListView>("projects-list");

        public static readonly IconButtonWithLabel SortList =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("available-projects-sort");

        /// <summary>
        /// The three tab fields here keep only the inner Button, while ProjectsTabButton below
        /// keeps the whole IconButtonWithLabel. The sibling tabs therefore have different field
        /// types, and code that handles them must use the matching API.
        /// </summary>
        public static readonly Button LocalDataTabButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("explorer-tab-button").Button;

        public static readonly Button AnnotationsTabButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotations-tab-button").Button;

        public static readonly Button AnalysisTabButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("analysis-tab-button").Button;

        /// <summary>
        /// Kept as the wrapper, unlike the three tab buttons just above.
        /// </summary>
        public static readonly IconButtonWithLabel ProjectsTabButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("server-tab-button");

        public static readonly VisualElement ExplorerMainFrame =
            UIToolkitQueries.QueryFirst<VisualElement>("explorer-main-frame");

        /// <summary>
        /// The three quick-bar buttons here are kept as IconButtonWithLabel wrappers. The
        /// annotations and analysis buttons that follow keep only their inner Button.
        /// </summary>
        public static readonly IconButtonWithLabel OpenExplorerButton
            = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("qb-button-open-full");

        public static readonly IconButtonWithLabel OpenProjectsButton
            = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("qb-button-projects");

        public static readonly IconButtonWithLabel OpenLocalButton
            = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("qb-button-explorer");


        /// <summary>
        /// Reads .Button from the queried wrapper, so a missing "qb-button-annotations" element
        /// stops the type initializer.
        /// </summary>
        public static readonly Button OpenAnnotationsButton
            = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("qb-button-annotations").Button;

        public static readonly Button OpenAnalysisButton
            = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("qb-button-analysis").Button;

        /// <summary>
        /// Kept as a WelveNixVisualElement, the same type as RightQB further down.
        /// </summary>
        public static readonly WelveNixVisualElement LeftQB =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("left-quickbar");


        /// <summary>
        /// The next four fields form a chain. Each one reads from the field before it, so they must
        /// stay in this order.
        /// </summary>
        public static readonly VisualElement ImageViewerPanel =
            UIToolkitQueries.QueryFirst<VisualElement>("image-viewer-panel");

        /// <summary>
        /// Uses UI Toolkit's Q extension on the panel instead of UIToolkitQueries. The search is
        /// limited to the image viewer panel's hierarchy and returns the first element named
        /// "content" of the requested type, or null if there is none.
        /// </summary>
        public static readonly VisualElement ImageViewerPanelContent =
            ImageViewerPanel.Q<VisualElement>("content");

        /// <summary>
        /// Same pattern as the content field, looking up a Label named "file-path" inside the
        /// panel.
        /// </summary>
        public static readonly Label ImageViewerPanelFilePath =
            ImageViewerPanel.Q<Label>("file-path");

        public static readonly IconButtonWithLabel ImageViewerPanelZoomExploreButtonControl =
            ImageViewerPanel.Q<IconButtonWithLabel>("zoom-explore-button");

        /// <summary>
        /// A second level of lookup: Q on the wrapper control found just above returns its inner
        /// Button named "icon-button-with-label". That field must be initialized first, or Q is
        /// called on a null element.
        /// </summary>
        public static readonly Button ImageViewerPanelZoomExploreButton =
            ImageViewerPanelZoomExploreButtonControl.Q<Button>("icon-button-with-label");


        public static readonly WelveNixVisualElement InspectorPanel =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("inspector-container");

        /// <summary>
        /// Searched across the whole tree by name, not inside InspectorPanel. Later fields such as
        /// InspectorSubheader and the state buttons use it as their container.
        /// </summary>
        public static readonly VisualElement InspectorContent =
            UIToolkitQueries.QueryFirst<VisualElement>("inspector-content");

        public static readonly IconButtonWithLabel OpenInspectorButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("qb-button-open-full-right");

        public static readonly IconButtonWithLabel CloseInspectorButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("close-inspector-button");

        public static readonly VisualElement InspectorButtons =
            UIToolkitQueries.QueryFirst<VisualElement>("inspector-buttons");

        public static readonly IconButtonWithLabel ExpandInspectorButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("expand-inspector-button");

        /// <summary>
        /// Typed as WelveNixVisualElementContainer, a different library type from the
        /// WelveNixVisualElement frames below, so callers use that type's API.
        /// </summary>
        public static readonly WelveNixVisualElementContainer InspectorDataFrame =
            UIToolkitQueries.QueryFirst<WelveNixVisualElementContainer>("inspector-data-frame");

        /// <summary>
        /// Keeps the TextFieldSingleLine wrapper. The next field repeats the same lookup to take
        /// its TextFieldElement, so the wrapper and its inner TextField are exposed as two separate
        /// fields.
        /// </summary>
        public static readonly TextFieldSingleLine InspectorTargetGameObjectName =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("inspector-target-game-object-name");

        /// <summary>
        /// Runs a second query for the same element name rather than reading the field above, then
        /// dereferences TextFieldElement from its result.
        /// </summary>
        public static readonly TextField InspectorTargetGameObjectNameTextField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("inspector-target-game-object-name").TextFieldElement;

        public static readonly Label InspectorTargetGameObjectType =
            UIToolkitQueries.QueryFirst<Label>("inspector-target-game-object-type");

        public static readonly ScrollView InspectorScrollView =
            UIToolkitQueries.QueryFirst<ScrollView>("inspector-scroll-view");

        /// <summary>
        /// Looked up by the name "inspector-show-selected-content-toggle". The field name does not
        /// match it, so search by the element name when tracing it in the layout.
        /// </summary>
        public static readonly IconButtonWithLabel HideShowQuickAccess =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("inspector-show-selected-content-toggle");

        /// <summary>
        /// Two buttons with different element names, one in a quick bar and one in the inspector.
        /// Each is paired with one of the two GizmoQuickBarControl instances below.
        /// </summary>
        public static readonly IconButtonWithLabel OpenGizmoHandlersQB =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("open-gizmo-handlers-button-qb");

        public static readonly IconButtonWithLabel OpenGizmoHandlersInspector =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("open-gizmo-handlers-button-inspector");

        /// <summary>
        /// Gathers every match for "go-to-object-button" into a List, so the same handler can be
        /// added to each copy.
        /// </summary>
        public static readonly List<IconButtonWithLabel> GoToObjectButtons =
            UIToolkitQueries.QueryAll<IconButtonWithLabel>("go-to-object-button");

        /// <summary>
        /// Not taken from the layout. Each field builds its own GizmoQuickBarControl with
        /// target-typed new() while the type initializer runs, so the two fields hold distinct
        /// instances that share no state through this class.
        /// </summary>
        public static readonly GizmoQuickBarControl GizmoQuickBarControlQB = new();
        public static readonly GizmoQuickBarControl GizmoQuickBarControlInspector = new();


        // Header

        public static readonly VisualElement InspectorHeader =
            UIToolkitQueries.QueryFirst<VisualElement>("inspector-header-frame");

        /// <summary>
        /// EditName and ContentIcon are looked up across the whole tree by name, like the header
        /// frame just above, with no container argument.
        /// </summary>
        public static readonly IconButtonWithLabel EditName = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("edit-name");
        public static readonly WelveNixVisualElement ContentIcon = UIToolkitQueries.QueryFirst<WelveNixVisualElement>("content-icon");

        /// <summary>
        /// Scoped to InspectorContent, so only a "subheader-frame" inside the inspector content
        /// matches, even if another element elsewhere has that name.
        /// </summary>
        public static readonly WelveNixVisualElement InspectorSubheader =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>(InspectorContent, "subheader-frame", true);

        public static readonly WelveNixVisualElement InspectorDataFrameCommon =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("inspector-data-frame-common");

        public static readonly WelveNixVisualElement InspectorDataFrameBlocks =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("inspector-data-frame-blocks");

        /// <summary>
        /// TransformControl is queried by its library type, so the field exposes that control's
        /// members rather than a plain VisualElement.
        /// </summary>
        public static readonly WelveNia.Advanced.TransformControl TransformControls =
            UIToolkitQueries.QueryFirst<WelveNia.Advanced.TransformControl>("inspector-transform");

        /// <summary>
        /// A UI Toolkit RadioButtonGroup. Its value is the index of the selected choice, and it
        /// holds -1 when no choice is selected.
        /// </summary>
        public static readonly RadioButtonGroup ChildrenStateList =
            UIToolkitQueries.QueryFirst<RadioButtonGroup>("state-radio-group");

        /// <summary>
        /// The branch, merge and delete-state buttons are all scoped to InspectorContent, which
        /// must therefore be declared before them.
        /// </summary>
        public static readonly IconButtonWithLabel BranchStateButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>(InspectorContent, "branch-state-button", true);

        public static readonly IconButtonWithLabel MergeStateButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>(InspectorContent, "merge-state-button", true);

        public static readonly IconButtonWithLabel DeleteStateButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>(InspectorContent, "delete-state-version-button", true);

        // Inspector Bottom

        public static readonly VisualElement InspectorBottom =
            UIToolkitQueries.QueryFirst<VisualElement>("inspector-bottom-frame");

        /// <summary>
        /// The next fields cover sharing: a server-space frame, the sharing dropdown, an email text
        /// field and two buttons.
        /// </summary>
        public static readonly WelveNixVisualElement InspectorBottomServerSpace =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("inspector-bottom-server-space");

        public static readonly DropdownPanel InspectorBottomSharingPanel =
            UIToolkitQueries.QueryFirst<DropdownPanel>("sharing-panel");

        /// <summary>
        /// Keeps the TextFieldSingleLine wrapper, not its inner TextField, so the typed text is
        /// read through the wrapper.
        /// </summary>
        public static readonly TextFieldSingleLine ShareSpaceTextField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("share-space-with-email");

        public static readonly IconButtonWithLabel ShareSpaceButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("accept-sharing-project");

        public static readonly IconButtonWithLabel OpenSharingButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("open-share-button");

        // Annotation Inspector
        public static readonly VisualElement AnnotationInspectorBlocks =
            UIToolkitQueries.QueryFirst<VisualElement>("annotation-inspector-blocks-new");

        /// <summary>
        /// The parent element and the scroll view of the annotation blocks are queried separately
        /// by name, not found through the blocks element declared just before.
        /// </summary>
        public static readonly VisualElement AnnotationInspectorBlocksParent =
            UIToolkitQueries.QueryFirst<VisualElement>("annotation-inspector-blocks-parent");

        public static readonly ScrollView AnnotationInspectorBlocksScrollView =
            UIToolkitQueries.QueryFirst<ScrollView>("annotation-inspector-blocks-new-scroll");

        // Probe Inspector
        public static readonly VisualElement ProbeInspectorBlocks =
            UIToolkitQueries.QueryFirst<VisualElement>("probe-inspector-blocks-new");


        // Annotation Blocks quickbar
        public static readonly SimplePanel BlocksInspector =
            UIToolkitQueries.QueryFirst<SimplePanel>("blocks-simple-panel");

        /// <summary>
        /// The selected-block quick bar panel and simple panel are separate lookups with different
        /// types, QuickBarPanel and SimplePanel.
        /// </summary>
        public static readonly QuickBarPanel SelectedBlockQuickBarPanel =
            UIToolkitQueries.QueryFirst<QuickBarPanel>("selected-blocks-quickbar-panel");

        public static readonly SimplePanel SelectedBlockSimplePanel =
            UIToolkitQueries.QueryFirst<SimplePanel>("selected-block-simple-panel");

        /// <summary>
        /// The add-block button, the container of block types and one button per block type follow.
        /// Each is looked up across the whole tree by its own name, and the cancel button at the
        /// end closes the group.
        /// </summary>
        public static readonly IconButtonWithLabel AnnotationInspectorAddBlockButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-block");

        public static readonly VisualElement AnnotationInspectorAddBlockByType =
            UIToolkitQueries.QueryFirst<VisualElement>("annotation-inspector-add-block-by-type");

        public static readonly IconButtonWithLabel AnnotationInspectorAddCalloutBlockButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-callout-block");

        public static readonly IconButtonWithLabel AnnotationInspectorAddImageBlockButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-image-block");

        public static readonly IconButtonWithLabel AnnotationInspectorAddSketchButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-sketch-block");

        public static readonly IconButtonWithLabel AnnotationInspectorAddNoteBlockButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-note-block");

        public static readonly IconButtonWithLabel AnnotationInspectorAddClipBlockButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-clipping-block");

        public static readonly IconButtonWithLabel AnnotationInspectorAddViewBlockButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-view-block");

        public static readonly IconButtonWithLabel AnnotationInspectorAddVideoBlockButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-video-block");

        public static readonly IconButtonWithLabel AnnotationInspectorAddSensorBlockButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-sensor-block");

        /// <summary>
        /// The cancel button for adding a block, kept as the wrapper like the add buttons above.
        /// </summary>
        public static readonly IconButtonWithLabel AnnotationInspectorAddBlockCancelButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("annotation-inspector-add-block-cancel");


        // GEOMODELING INSPECTOR

        public static readonly SimplePanel GeomodelInspector =
            UIToolkitQueries.QueryFirst<SimplePanel>("geomodeling-panel-1");

        /// <summary>
        /// The geomodeling panel has three ListView controls: the structural features here, and the
        /// surface-point and orientation lists further down.
        /// </summary>
        public static readonly ListView StructuralFeaturesListView =
            UIToolkitQueries.QueryFirst<ListView>("structural-feature-list");

        public static readonly IconButtonWithLabel SaveGeomodelButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("save-geomodel-button");

        public static readonly IconButtonWithLabel ComputeGeomodelButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("compute-geomodel-button");

        public static readonly IconButtonWithLabel DeleteInputPoint =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("delete-input-point-button");

        /// <summary>
        /// A SwitchControl kept whole, so both its state and its other members stay reachable.
        /// </summary>
        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl AutoComputeSwitch =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                "auto-compute-switch");

        public static readonly ListView SurfacePointsList =
            UIToolkitQueries.QueryFirst<ListView>("surface-points-list");

        public static readonly ListView OrientationsList = UIToolkitQueries.QueryFirst<ListView>("orientations-list");

        // ------

        public static readonly WelveNixVisualElement RightQB =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("right-quickbar");

        /// <summary>
        /// The next quick bar panels share the QuickBarPanel type and differ only in element name,
        /// so code can treat them alike through that type.
        /// </summary>
        public static readonly QuickBarPanel TransformQuickbarPanel =
            UIToolkitQueries.QueryFirst<QuickBarPanel>("transform-quickbar-panel");

        public static readonly QuickBarPanel TransformGizmoQuickbarPanel =
            UIToolkitQueries.QueryFirst<QuickBarPanel>("gizmos-quickbar-panel");

        public static readonly QuickBarPanel LoadSpaceQuickbarPanel =
            UIToolkitQueries.QueryFirst<QuickBarPanel>("load-space-quickbar-panel");

        public static readonly QuickBarPanel OfflineAvailabilityQuickbarPanel =
            UIToolkitQueries.QueryFirst<QuickBarPanel>("offline-availability-quickbar-panel");

        public static readonly QuickBarPanel UnloadSpaceQuickbarPanel =
            UIToolkitQueries.QueryFirst<QuickBarPanel>("unload-space-quickbar-panel");

        public static readonly QuickBarPanel BlocksQuickbarPanel =
            UIToolkitQueries.QueryFirst<QuickBarPanel>("blocks-quickbar-panel");

        // data source inspector

        public static readonly WelveNixVisualElement RemoteSpaceInspector =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("projects-metadata");

        /// <summary>
        /// Private, so no other class sees it. It only serves as the container for the expansion
        /// panel below, and it is itself scoped to RemoteSpaceInspector, which must be declared
        /// before it.
        /// </summary>
        private static readonly VisualElement OfflineAvailabilityContainer =
            UIToolkitQueries.QueryFirst<VisualElement>(RemoteSpaceInspector, "OfflineAvailability", true);

        /// <summary>
        /// Gives only the container and no element name, which leaves the ExpansionPanel type
        /// argument as the only other criterion. It relies on OfflineAvailabilityContainer being
        /// set just above.
        /// </summary>
        public static readonly WelveNia.Container.ExpansionPanel.ExpansionPanel OfflineAvailabilityExpansionPanel =
            UIToolkitQueries.QueryFirst<WelveNia.Container.ExpansionPanel.ExpansionPanel>(OfflineAvailabilityContainer);

        /// <summary>
        /// The Checkbox wrapper stays private. Only its Toggle is exposed, through the next field,
        /// which reads .Toggle while the initializer runs and so must come after this one.
        /// </summary>
        private static readonly WelveNia.InputControls.SelectionToggles.Checkbox
            ProjectAvailableOfflineCheckboxControl =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>(
                    "available-offline-toggle");

        /// <summary>
        /// Callers see only the UI Toolkit Toggle, so they work with value and change events and
        /// never with the Checkbox wrapper.
        /// </summary>
        public static readonly Toggle ProjectAvailableOfflineToggle = ProjectAvailableOfflineCheckboxControl.Toggle;

        /// <summary>
        /// The ready and not-ready indicators are two separate elements, both scoped to
        /// RemoteSpaceInspector.
        /// </summary>
        public static readonly VisualElement ProjectReadyForOfflineUseIndicator =
            UIToolkitQueries.QueryFirst<VisualElement>(RemoteSpaceInspector, "ready-indicator", true);

        public static readonly VisualElement ProjectNotReadyForOfflineUseIndicator =
            UIToolkitQueries.QueryFirst<VisualElement>(RemoteSpaceInspector, "not-ready-indicator", true);

        public static readonly WelveNixVisualElement ProjectInspector =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("project-data");

        /// <summary>
        /// Looked up across the whole tree and reduced to its Toggle. ProjectBoxToggle below is
        /// scoped to ProjectInspector and keeps the whole Checkbox.
        /// </summary>
        public static readonly Toggle ProjectBoxBlockSelectionToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>(
                "project-box-block-selection-toggle").Toggle;

        public static readonly WelveNia.InputControls.SelectionToggles.Checkbox ProjectBoxToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>(
                ProjectInspector, "project-box-toggle", true);

        /// <summary>
        /// Looks up "vertical-exaggeration" across the whole tree and takes Rollback.Button from
        /// that slider. VerticalExaggeration below repeats the lookup scoped to ProjectInspector,
        /// so the two fields come from two separate queries on one name.
        /// </summary>
        public static readonly Button RollbackVerticalExaggeration =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                "vertical-exaggeration").Rollback.Button;

        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard VerticalExaggeration =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                ProjectInspector, "vertical-exaggeration", true);

        /// <summary>
        /// Scoped to ProjectInspector, which is declared above. This is the "project-button-remove"
        /// element, not the explorer's "unload-space" button.
        /// </summary>
        public static readonly IconButtonWithLabel UnloadSpace =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>(ProjectInspector, "project-button-remove", true);

        /// <summary>
        /// A List of every "multiplayer-button" inside ProjectInspector, not just the first one.
        /// </summary>
        public static readonly List<Button> MultiplayerButton =
            UIToolkitQueries.QueryAll<Button>(ProjectInspector, "multiplayer-button");

        // Projected Reference System

        public static readonly VisualElement CoordinateSystemFunctionalFrame =
            UIToolkitQueries.QueryFirst<VisualElement>("functional-frame-coordinate-system");

        /// <summary>
        /// The datum, projection and hemisphere controls each pair a Button that opens a choice
        /// with a Label that shows the current one.
        /// </summary>
        public static readonly Button DatumDropdownButton = UIToolkitQueries.QueryFirst<Button>("datum-dropdown-button");
        public static readonly Label DatumLabel = UIToolkitQueries.QueryFirst<Label>("datum-label");

        public static readonly Button ProjectionDropdownButton =
            UIToolkitQueries.QueryFirst<Button>("projection-dropdown-button");

        public static readonly Label ProjectionLabel = UIToolkitQueries.QueryFirst<Label>("projection-label");

        public static readonly VisualElement UtmOptions = UIToolkitQueries.QueryFirst<VisualElement>("utm-menu");

        /// <summary>
        /// Takes the inner TextField of the zone wrapper, so its text value is read directly from
        /// this field.
        /// </summary>
        public static readonly TextField ZoneTextfield =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("zone-textfield").TextFieldElement;

        public static readonly Button HemisphereDropdownButton =
            UIToolkitQueries.QueryFirst<Button>("hemisphere-dropdown-button");

        public static readonly Label HemisphereLabel = UIToolkitQueries.QueryFirst<Label>("hemisphere-label");

        /// <summary>
        /// The warning label, current-system label and valid icon are looked up by name across the
        /// whole tree.
        /// </summary>
        public static readonly Label ProjectionWarningLabel =
            UIToolkitQueries.QueryFirst<Label>("projection-warning-message");
        
        public static readonly Label CurrentCoordinateSystemLabel =
            UIToolkitQueries.QueryFirst<Label>("current-set-coordinate-system-label");

        public static readonly VisualElement CoordinateSystemValidIcon =
            UIToolkitQueries.QueryFirst<VisualElement>("coordinate-system-valid-icon");

        // Clipping

        public static readonly WelveNixVisualElement ClippingPrimitiveInspector =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("clipping-primitives-panel");

        /// <summary>
        /// The clipping controls here are Lists from QueryAll, so callers handle every copy of each
        /// add, delete and toggle control together.
        /// </summary>
        public static readonly List<IconButtonWithLabel> AddClippingPlane =
            UIToolkitQueries.QueryAll<IconButtonWithLabel>("add-clipping-plane");

        public static readonly List<IconButtonWithLabel> DeleteClippingPlane =
            UIToolkitQueries.QueryAll<IconButtonWithLabel>("delete-clipping-plane");

        /// <summary>
        /// Queried as plain UI Toolkit Toggle elements, not through Checkbox or SwitchControl
        /// wrappers.
        /// </summary>
        public static readonly List<Toggle> ClippingPlaneOutlineToggle =
            UIToolkitQueries.QueryAll<Toggle>("clipping-plane-outline-toggle");

        public static readonly List<Toggle> EnableClippingToggle =
            UIToolkitQueries.QueryAll<Toggle>("enable-clipping-toggle");

        /// <summary>
        /// Two ListView controls, one for clipping primitives and one for modifiers.
        /// </summary>
        public static readonly ListView ClippingPrimitivesList =
            UIToolkitQueries.QueryFirst<ListView>("clipping-primitives-list");

        public static readonly ListView ModifiersList = UIToolkitQueries.QueryFirst<ListView>("modifiers-list");

        // Mesh (Surface, STL*) Inspector
        public static readonly WelveNixVisualElement StaticMeshInspector =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("static-surfaces-data-panel");

        // Object3d Inspector
        public static readonly SimplePanel Object3DInspector =
                UIToolkitQueries.QueryFirst<SimplePanel>("object-3d-panel");
        
        // Color picker

        public static readonly IconButtonWithLabel MeshColorPickerButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("color-picker-button");

        /// <summary>
        /// UsedImplicitly, from JetBrains.Annotations, tells JetBrains code inspections not to
        /// report this field as unused.
        /// </summary>
        [UsedImplicitly]
        public static readonly WelveNia.Container.Lists.ListElement4 ColorPickerElement =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Lists.ListElement4>("color-picker-element");

        /// <summary>
        /// Keeps only the inner Button of the rollback control for the color picker.
        /// </summary>
        public static readonly Button MeshColorPickerRollbackButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("rollback-color-picker").Button;

        /// <summary>
        /// FlipInsideOut and IsTranslucent keep the whole SwitchControl, while IsTopography between
        /// them keeps only its Toggle. Neighbouring fields of one kind therefore differ in type.
        /// </summary>
        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl FlipInsideOut =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                "toggle-inside-out-mesh");

        public static readonly Toggle IsTopography = UIToolkitQueries
            .QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>("toggle-is-topography").Toggle;

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl IsTranslucent =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                "toggle-translucent");

        /// <summary>
        /// The head of a three-level chain: this frame inside StaticMeshInspector, then a container
        /// for each count inside it, then a value label inside each container.
        /// </summary>
        public static readonly VisualElement MeshCellsAndVertices =
            UIToolkitQueries.QueryFirst<VisualElement>(StaticMeshInspector, "cells-and-vertices", true);

        /// <summary>
        /// Private, used only as the container for the vertex count label.
        /// </summary>
        private static readonly VisualElement MeshVertexCountContainer =
            UIToolkitQueries.QueryFirst<VisualElement>(MeshCellsAndVertices, "vertex-count", true);

        /// <summary>
        /// Both this field and MeshCellCountValue ask for a Label named "property-value". Only the
        /// first argument tells them apart, MeshVertexCountContainer here and
        /// MeshCellCountContainer there, so each label comes from its own count container.
        /// </summary>
        public static readonly Label MeshVertexCountValue =
            UIToolkitQueries.QueryFirst<Label>(MeshVertexCountContainer, "property-value", true);

        /// <summary>
        /// Private, used only as the container for the cell count label below.
        /// </summary>
        private static readonly VisualElement MeshCellCountContainer =
            UIToolkitQueries.QueryFirst<VisualElement>(MeshCellsAndVertices, "cell-count", true);

        public static readonly Label MeshCellCountValue =
            UIToolkitQueries.QueryFirst<Label>(MeshCellCountContainer, "property-value", true);

        // Inspector Gizmos

        public static readonly WelveNixVisualElement InspectorTransformGizmoControls =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("inspector-transform-gizmo-controls");

        /// <summary>
        /// Two levels of lookup: QueryFirst returns the SliderStandard wrapper, then UI Toolkit's Q
        /// finds its inner UnityEngine.UIElements.Slider named "slider". The field holds only that
        /// inner slider.
        /// </summary>
        public static readonly UnityEngine.UIElements.Slider GizmoSizeSlider =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                "gizmo-slider-size").Q<UnityEngine.UIElements.Slider>("slider");

        /// <summary>
        /// The two Checkbox wrappers are public here, unlike the private offline checkbox. Their
        /// Toggles are also exposed by the next two fields, which must follow them.
        /// </summary>
        public static readonly WelveNia.InputControls.SelectionToggles.Checkbox Gizmo2DCheckboxControl =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>("gizmo-2d");

        public static readonly WelveNia.InputControls.SelectionToggles.Checkbox GizmoLocalCheckboxControl =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>("gizmo-local");

        /// <summary>
        /// Reads the Toggle of Gizmo2DCheckboxControl, so it depends on that field being set first.
        /// </summary>
        public static readonly Toggle Gizmo2DToggle = Gizmo2DCheckboxControl.Toggle;

        public static readonly Toggle GizmoLocalToggle = GizmoLocalCheckboxControl.Toggle;

        /// <summary>
        /// The move, rotate, scale and no-gizmo buttons are four separate wrappers, each with its
        /// own element name.
        /// </summary>
        public static readonly IconButtonWithLabel GizmoMoveButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("move-gizmo-button");

        public static readonly IconButtonWithLabel GizmoRotateButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("rotate-gizmo-button");

        public static readonly IconButtonWithLabel GizmoScaleButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("scale-gizmo-button");

        public static readonly IconButtonWithLabel GizmoNoneButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("no-gizmo-button");

        // Volume Inspector

        public static readonly WelveNixVisualElement VolumeInspector =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("volume-data-panel");

        /// <summary>
        /// A List of every gradient picker button, kept as TextButtonWithIcon wrappers.
        /// </summary>
        public static readonly List<WelveNia.InputControls.Buttons.TextButtonWithIcon> GradientPickerButton =
            UIToolkitQueries.QueryAll<WelveNia.InputControls.Buttons.TextButtonWithIcon>(
                "gradient-picker-button");

        public static readonly Button RollbackGradient = UIToolkitQueries
            .QueryFirst<WelveNia.InputControls.Buttons.IconButtonWithLabel>("rollback-gradient-picker").Button;

        /// <summary>
        /// The threshold slider is kept whole, and the next field reads its rollback button without
        /// another query.
        /// </summary>
        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard VolumeThreshold =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                "volume-slider-threshold");

        /// <summary>
        /// Built from VolumeThreshold, with no query of its own, so it relies on that field being
        /// initialized first.
        /// </summary>
        public static readonly Button RollbackVolumeThreshold = VolumeThreshold.Rollback.Button;

        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard VolumeTimeSlider =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                "volume-slider-time");

        /// <summary>
        /// Same pattern as the threshold rollback, built from VolumeTimeSlider declared just above.
        /// </summary>
        public static readonly Button RollbackVolumeTime = VolumeTimeSlider.Rollback.Button;

        /// <summary>
        /// Keeps only the Toggle of the cross-section switch control.
        /// </summary>
        public static readonly Toggle VolumeCrossSectionIsActive =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                "toggle-cross-section").Toggle;

        public static readonly WelveNia.InputControls.Buttons.TextButtonWithIcon SelectCrossSection =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButtonWithIcon>(
                "select-cross-section");

        /// <summary>
        /// Takes BasicSlider from the "num-steps" SliderStandard, so the field is a plain UI
        /// Toolkit Slider and the wrapper is not kept.
        /// </summary>
        public static readonly Slider VolumeNumSteps = UIToolkitQueries
            .QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>("num-steps").BasicSlider;

        /// <summary>
        /// The four particle sliders are kept as SliderStandard wrappers, so their rollback buttons
        /// and other members remain reachable through these fields.
        /// </summary>
        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard ParticlesSourceLocation =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                "source-location");

        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard ParticlesSourceWidth =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>("source-width");

        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard ParticlesSpeedMultiplier =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                "particles-speed-multiplier");

        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard ParticlesSpawnRate =
            UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                "particles-spawn-rate");

        // Wells Inspector

        public static readonly TemplateContainer WellsInspector =
            UIToolkitQueries.QueryFirst<TemplateContainer>("wells-data");

        /// <summary>
        /// This floating window is the container for the category, entry and content lookups that
        /// follow.
        /// </summary>
        public static readonly FloatingWindow1 LiquidpediaPanel =
            UIToolkitQueries.QueryFirst<FloatingWindow1>("liquidpedia-window");

        /// <summary>
        /// The categories frame is scoped to the window above, and the list on the next field is
        /// scoped to this frame, so these three fields must stay in order.
        /// </summary>
        public static readonly VisualElement LiquidpediaCategories =
            UIToolkitQueries.QueryFirst<VisualElement>(LiquidpediaPanel, "liquidpedia-categories", true);

        public static readonly ListView LiquidpediaCategoriesList =
            UIToolkitQueries.QueryFirst<ListView>(LiquidpediaCategories, "liquidpedia-categories-list", true);

        /// <summary>
        /// The entries frame and its list follow the same two-step scoping as the categories.
        /// </summary>
        public static readonly VisualElement LiquidpediaEntries =
            UIToolkitQueries.QueryFirst<VisualElement>(LiquidpediaPanel, "liquidpedia-item", true);

        public static readonly ListView LiquidpediaEntriesList =
            UIToolkitQueries.QueryFirst<ListView>(LiquidpediaEntries, "liquidpedia-entries-list", true);

        public static readonly VisualElement LiquidpediaEntryContent =
            UIToolkitQueries.QueryFirst<VisualElement>(LiquidpediaPanel, "liquidpedia-content", true);

        /// <summary>
        /// Private, used only as the container in which SigninWindow is found.
        /// </summary>
        private static readonly TemplateContainer SigninWindowTemplateContainer =
            UIToolkitQueries.QueryFirst<TemplateContainer>("signin");

        /// <summary>
        /// Finds the "popUp" element inside the sign-in template container. Later fields scope
        /// their lookups to it.
        /// </summary>
        public static readonly WelveNixVisualElement SigninWindow =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>(SigninWindowTemplateContainer, "popUp", true);

        /// <summary>
        /// The logo, welcome message and login button are looked up across the whole tree, not
        /// inside SigninWindow.
        /// </summary>
        public static readonly VisualElement LoginLogo =
            UIToolkitQueries.QueryFirst<VisualElement>("jalrabex-logo-white-login");

        public static readonly Label LoginWelcomeMessage =
            UIToolkitQueries.QueryFirst<Label>("welcome-message");

        public static readonly WelveNia.InputControls.Buttons.TextButton LoginButtonTextButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButton>("login-button");

        /// <summary>
        /// Exposes the EventHandler element of the TextButton, typed as a VisualElement, instead of
        /// the button wrapper itself.
        /// </summary>
        public static readonly VisualElement LoginButton = LoginButtonTextButton.EventHandler;

        /// <summary>
        /// The user and password fields keep only their inner TextField from each
        /// TextFieldSingleLine wrapper.
        /// </summary>
        public static readonly TextField LoginUser =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("login-user").TextFieldElement;

        public static readonly TextField LoginPassword =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("login-password").TextFieldElement;

        public static readonly WelveNia.InputControls.SelectionToggles.Checkbox RememberAccount =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>(
                "remember-account-toggle");

        /// <summary>
        /// Queried directly as a UI Toolkit Toggle, unlike RememberAccount just above, which keeps
        /// a Checkbox wrapper.
        /// </summary>
        public static readonly Toggle ShowPassword = UIToolkitQueries.QueryFirst<Toggle>("show-password-toggle");

        public static readonly Label LoginFailureMessage =
            UIToolkitQueries.QueryFirst<Label>("login-failure-message");

        /// <summary>
        /// The offline start action has two elements, a TextButton and an IconButtonWithLabel.
        /// OfflineStartButton takes the Button of the icon variant only.
        /// </summary>
        public static readonly WelveNia.InputControls.Buttons.TextButton OfflineStartButtonControl =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButton>("offline-start-button");

        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel
            OfflineStartIconButtonControl =
                UIToolkitQueries.QueryFirst<IconButtonWithLabel>("offline-start-icon-button");

        /// <summary>
        /// Derived from OfflineStartIconButtonControl, declared just above.
        /// </summary>
        public static readonly Button OfflineStartButton = OfflineStartIconButtonControl.Button;

        public static readonly WelveNia.InputControls.Buttons.TextButton CreateAccountButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButton>("create-new-account-button");

        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel SettingsButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("settings-button-signin");

        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel LiquidpediaButtonSignin =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("liquidpedia-button-signin");
        
        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel AccountButtonSignin =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("account-button-signin");

        /// <summary>
        /// The two sign-up labels are scoped to SigninWindow, which must be declared before them.
        /// </summary>
        public static readonly Label SignUpNowLabel =
            UIToolkitQueries.QueryFirst<Label>(SigninWindow, "sign-up-now", true);

        public static readonly Label SignUpPanelContinueWithGuestViewerLabel =
            UIToolkitQueries.QueryFirst<Label>(SigninWindow, "login-panel-continue-with-guest-viewer", true);

        public static readonly Label WelveNixVersion = UIToolkitQueries.QueryFirst<Label>("welvenix-version");

        // Network dropdown

        public static readonly DropdownPanel NetworkPanel =
            UIToolkitQueries.QueryFirst<DropdownPanel>("user-and-network-dropdown");

        /// <summary>
        /// UserNameLabels, UserLicense and UserImage are Lists, so code can update every copy of
        /// the user's name, label and picture together. UserLicense gathers labels named
        /// "user-email-label".
        /// </summary>
        public static readonly List<Label> UserNameLabels = UIToolkitQueries.QueryAll<Label>("user-name-label");

        public static readonly List<Label> UserLicense = UIToolkitQueries.QueryAll<Label>("user-email-label");

        public static readonly List<VisualElement> UserImage = UIToolkitQueries.QueryAll<VisualElement>("user-image");

        public static readonly List<IconButtonWithLabel> AddUserImage =
            UIToolkitQueries.QueryAll<IconButtonWithLabel>("add-user-picture");

        /// <summary>
        /// Only the first "user-initials" label is kept, unlike the user labels above, which are
        /// collected into Lists.
        /// </summary>
        public static readonly Label UserInitials = UIToolkitQueries.QueryFirst<Label>("user-initials");

        /// <summary>
        /// The user panel buttons are scoped to NetworkPanel, which must be declared earlier.
        /// </summary>
        public static readonly TextButtonWithIcon UserPanelLoginButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>(NetworkPanel, "user-panel-login-button", true);

        public static readonly TextButtonWithIcon UserPanelSwitchUserButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>(NetworkPanel, "user-panel-switch-user-button", true);

        public static readonly TextButtonWithIcon UserPanelGoOfflineButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>(NetworkPanel, "user-panel-go-offline-button", true);

        /// <summary>
        /// The latency and connection-status labels are looked up across the whole tree, not inside
        /// NetworkPanel.
        /// </summary>
        public static readonly Label LatencyLabel = UIToolkitQueries.QueryFirst<Label>("latency-number");

        public static readonly Label CloudConnectionStatus = UIToolkitQueries.QueryFirst<Label>("connection-status");

        public static readonly IconButtonWithLabel NetworkButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("network-button");

        public static readonly TextButtonWithIcon UserPanelLogoutButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>(NetworkPanel, "user-log-out-button", true);

        public static readonly TextButtonWithIcon UserPanelOpenWebPortalButton = UIToolkitQueries
            .QueryFirst<TextButtonWithIcon>(NetworkPanel, "user-open-web-portal-button", true);

        public static readonly TextButtonWithIcon UserPanelAccountEditButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>(NetworkPanel, "user-account-edit-button", true);

        public static readonly TextButtonWithIcon UserPanelDeleteAccountButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>(NetworkPanel, "user-account-delete-button", true);

        // Popup

        [Obsolete]
        public static readonly FloatingWindow1 StaticPopupWindow =
            UIToolkitQueries.QueryFirst<FloatingWindow1>("static-popup-floating-window");

        /// <summary>
        /// The same static popup window, by the name PopupWindow uses.
        /// </summary>
        [Obsolete]
        public static FloatingWindow1 PopupWindow => StaticPopupWindow;

        /// <summary>
        /// Parent elements for popups, guide panels and dropdowns, looked up by name so that
        /// content can be added under them.
        /// </summary>
        public static readonly VisualElement PopupWindowParent =
                        UIToolkitQueries.QueryFirst<VisualElement>("popup-window-parent");

        public static readonly VisualElement StandardGuideSectionPanelParent =
            UIToolkitQueries.QueryFirst<VisualElement>("guide-section-restart-panels");

        public static readonly VisualElement XRDropdownPanelParent =
            UIToolkitQueries.QueryFirst<VisualElement>("xr-dropdown-panel-parent");

        public static readonly VisualElement PrimaryTopPanel =
            UIToolkitQueries.QueryFirst<VisualElement>("top-frame");

        public static readonly VisualElement XRPrimaryCenterPanel =
            UIToolkitQueries.QueryFirst<VisualElement>("xr-centered-panels");

        public static readonly VisualElement XRPrimaryRightPanel =
            UIToolkitQueries.QueryFirst<VisualElement>("xr-right-anchored-panels");

        /// <summary>
        /// Typed as WelveNixVisualElementContainer rather than a plain VisualElement, unlike the
        /// panels above it.
        /// </summary>
        public static readonly WelveNixVisualElementContainer XRTooltipsContainer =
            UIToolkitQueries.QueryFirst<WelveNixVisualElementContainer>("xr-tooltips-container");

        // Projects metadata

        public static readonly VisualElement ProjectThumbnail =
            UIToolkitQueries.QueryFirst<VisualElement>("project-image");

        public static readonly IconButtonWithLabel AddThumbnailButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("add-space-thumbnail");

        public static readonly VisualElement ProjectMetadata =
            UIToolkitQueries.QueryFirst<VisualElement>("project-metadata");

        /// <summary>
        /// The project name, owner and attribution fields keep their TextFieldSingleLine wrappers,
        /// not the inner TextField.
        /// </summary>
        public static readonly TextFieldSingleLine ProjectName =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("project-name");

        public static readonly TextFieldSingleLine ProjectOwner =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("project-owner");

        public static readonly TextFieldSingleLine ProjectAttribution =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("project-attribution");

        /// <summary>
        /// MinExtent and MaxExtent are TextFieldVector3 controls, each holding one vector for one
        /// corner of the extent.
        /// </summary>
        public static readonly WelveNia.InputControls.TextFields.TextFieldVector3 MinExtent =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.TextFields.TextFieldVector3>("min-extent");

        public static readonly WelveNia.InputControls.TextFields.TextFieldVector3 MaxExtent =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.TextFields.TextFieldVector3>("max-extent");

        public static readonly IconButtonWithLabel RecalculateExtentFromContents =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("recalculate-extent-from-content");


        /// <summary>
        /// Two TextButtonWithIcon controls for loading and unloading, kept as wrappers.
        /// </summary>
        public static readonly TextButtonWithIcon LoadSpaceButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>("load-project-button");

        public static readonly TextButtonWithIcon MetaUnloadSpaceButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>("meta-unload-space-button");

        public static readonly IconButtonWithLabel EditProjectData =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("edit-mode-button");

        /// <summary>
        /// Derived from EditProjectData on the line above, with no second query.
        /// </summary>
        public static readonly Button EditProjectDataButton = EditProjectData.Button;


        public static readonly TextButtonWithIcon ProjectAcceptChanges =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>("project-accept-changes");

        /// <summary>
        /// Keeps only the Button of the "cancel-edits-button" control.
        /// </summary>
        public static readonly Button CancelEditProjectData =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>("cancel-edits-button").Button;

        public static readonly IconButtonWithLabel CopyPublicLinkToSpaceButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("copy-deep-link-button");

        public static readonly IconButtonWithLabel DuplicateSpaceButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("duplicate-space");

        /// <summary>
        /// AcceptAddSpace and CancelEditSpace keep only the inner Buttons of "accept-add-space" and
        /// "cancel-add-space".
        /// </summary>
        public static readonly Button AcceptAddSpace =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>("accept-add-space").Button;

        public static readonly Button CancelEditSpace =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>("cancel-add-space").Button;

        public static readonly Label AddSpaceLabel =
            UIToolkitQueries.QueryFirst<Label>("subspace-edit-label");

        // projects metadata buttons for different situations
        public static readonly WelveNixVisualElement ProjectsMetaButtonsDefault =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("projects-metadata-default");

        public static readonly WelveNixVisualElement ProjectsMetaButtonsEdit =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("projects-metadata-edit");

        public static readonly WelveNixVisualElement ProjectsMetaButtonsSubspaces =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("projects-metadata-subspaces");

        /// <summary>
        /// Three ListView controls for available data, subspaces and users with access, each looked
        /// up across the whole tree.
        /// </summary>
        public static readonly ListView AvailableDataListView = UIToolkitQueries.QueryFirst<ListView>("available-data");
        public static readonly ListView SubspacesList = UIToolkitQueries.QueryFirst<ListView>("spaces-list-project-meta");

        public static readonly ListView UsersWithAccessList =
            UIToolkitQueries.QueryFirst<ListView>("users-with-access-list");

        // Settings Panel

        public static readonly FloatingWindow1 SettingsPanel =
            UIToolkitQueries.QueryFirst<FloatingWindow1>("general-settings");

        // display related
        public static readonly VisualElement SettingsDisplayTab =
            UIToolkitQueries.QueryFirst<VisualElement>(SettingsPanel, "settings-graphics-tab-button", true);


        /// <summary>
        /// Scoped to SettingsPanel, like most settings fields below. SettingsPanel is declared
        /// earlier, so it is set when these lookups run.
        /// </summary>
        public static readonly WelveNia.Container.Advanced.ExpandRight SettingsDisplayThemeExpandRight =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Advanced.ExpandRight>(
                SettingsPanel, "theme-settings", true);
        
        public static readonly VisualElement SettingsDataTab =
            UIToolkitQueries.QueryFirst<VisualElement>(SettingsPanel, "settings-data-tab-button", true);

        public static readonly VisualElement SettingsAdvancedTab =
            UIToolkitQueries.QueryFirst<VisualElement>(SettingsPanel, "settings-advanced-tab-button", true);

        /// <summary>
        /// The cancel and accept buttons keep only the Button of each TextButtonWithIcon found
        /// inside SettingsPanel.
        /// </summary>
        public static readonly Button SettingsCancelButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>(SettingsPanel, "settings-cancel-button", true).Button;

        public static readonly Button SettingsAcceptButton =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>(SettingsPanel, "settings-accept-button", true).Button;

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsARCameraEnabledControl =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-ar-camera-enabled-control", true);

        /// <summary>
        /// The DropdownSelectorControl fields are all scoped to SettingsPanel and differ only by
        /// element name.
        /// </summary>
        public static readonly WelveNia.InputControls.DropdownSelectorControl SettingsArOcclusionModeDropdown =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                SettingsPanel, "settings-ar-occlusion-mode-dropdown", true);
        
        public static readonly WelveNia.InputControls.DropdownSelectorControl SettingsAutoCacheSizeLimitDropdown =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                SettingsPanel, "settings-auto-cache-size-limit-dropdown", true);

        // render resolutions
        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard
            SettingsGUIScaleControl =
                UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                    SettingsPanel, "settings-gui-scale-control", true);

        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard
            SettingsGUIReferenceDPISlider =
                UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                    SettingsPanel, "settings-display-gui-reference-dpi-slider", true);
        
        // other performance elements that alter quality

        public static readonly VisualElement DisplayResolutionFeatureFrame =
            UIToolkitQueries.QueryFirst<VisualElement>(SettingsPanel, "display-resolution-feature-frame", true);
        
        public static readonly WelveNia.InputControls.DropdownSelectorControl
            SettingsDisplayTargetFrameRateDropdown =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                    SettingsPanel, "settings-display-target-frame-rate-dropdown", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl
            SettingsDisplayVSyncPassesDropdown =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                    SettingsPanel, "settings-display-vsync-passes-dropdown", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl
            SettingsBaselineGraphicsQualityDropdown =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                    SettingsPanel, "settings-graphics-quality-baseline-dropdown", true);

        /// <summary>
        /// The three camera speed containers and the three sliders after them are separate lookups,
        /// all scoped to SettingsPanel.
        /// </summary>
        public static readonly WelveNia.WelveNixVisualElementContainer
            SettingsCameraMoveSpeedContainer =
                UIToolkitQueries.QueryFirst<WelveNia.WelveNixVisualElementContainer>(SettingsPanel,
                    "settings-camera-move-speed", true);
        
        public static readonly WelveNia.WelveNixVisualElementContainer
            SettingsCameraLookSpeedContainer =
                UIToolkitQueries.QueryFirst<WelveNia.WelveNixVisualElementContainer>(SettingsPanel,
                    "settings-camera-look-speed", true);
        
        
        public static readonly WelveNia.WelveNixVisualElementContainer
            SettingsCameraZoomSpeedContainer =
                UIToolkitQueries.QueryFirst<WelveNia.WelveNixVisualElementContainer>(SettingsPanel,
                    "settings-camera-zoom-speed", true);
        
        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard
            SettingsCameraMoveSpeedSlider =
                UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                    SettingsPanel,
                    "settings-camera-move-speed-slider", true);

        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard
            SettingsCameraLookSpeedSlider =
                UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                    SettingsPanel,
                    "settings-camera-look-speed-slider", true);
        
        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard
            SettingsCameraZoomSpeedSlider =
                UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                    SettingsPanel,
                    "settings-camera-zoom-speed-slider", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsPerformanceMonitorEnabledToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-performance-monitor-toggle", true);


        /// <summary>
        /// A ListElement4 holding the developer-mode settings. The toggles after it are looked up
        /// inside SettingsPanel, not inside this element.
        /// </summary>
        public static readonly WelveNia.Container.Lists.ListElement4 DeveloperModePanel =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Lists.ListElement4>(
                SettingsPanel, "dev-mode-settings", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsDeveloperModeEnabledCheckbox =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-dev-mode-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsPreviewModeEnabledCheckbox =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-preview-mode-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsMixedRealityGUIOverlayModeAllowedToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "setting-allow-xr-gui-overlay-mode-toggle", true);

        public static readonly WelveNia.InputControls.Buttons.TextButtonWithIcon SettingsOpenConsoleButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButtonWithIcon>(
                SettingsPanel, "settings-open-console-button", true);

        /// <summary>
        /// A TextButtonWithIcon kept whole, like the console button above.
        /// </summary>
        public static readonly WelveNia.InputControls.Buttons.TextButtonWithIcon SettingsRunAllUberTestsButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButtonWithIcon>(
                SettingsPanel, "run-all-uber-tests-button", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl SettingsDebugGUIToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                SettingsPanel, "settings-debug-gui-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsDebugLiquidpediaToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-debug-liquidpedia-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl SettingsDebugTooltipsToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                SettingsPanel, "settings-debug-tooltips-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsDebugControlsToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-debug-controls-toggle", true);

        /// <summary>
        /// The popup switches are kept as SwitchControl wrappers, so callers read their state
        /// through that type.
        /// </summary>
        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsPopUpWelcomeEnabledToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-popup-welcome-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsPopUpRestoreSessionEnabledToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-popup-restore-session-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsPopUpPublicLinkEnabledToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-popup-public-link-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsPopUpOneSidedMeshEnabledToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-popup-one-sided-mesh-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsShowTooltipsToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    SettingsPanel, "settings-show-tooltips-toggle", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl
            SettingsSelectedContentHighlightModeDropdown =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                    SettingsPanel,
                    "settings-highlight-mode-dropdown", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl SettingsColorThemeDropdown =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                SettingsPanel, "settings-color-theme-dropdown", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl SettingsBackgroundDropdown =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                SettingsPanel, "settings-background-dropdown", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl SettingsFloorDropdown =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                SettingsPanel, "settings-floor-dropdown", true);

        /// <summary>
        /// The collab, mic and audio switches are scoped to SettingsPanel. They are separate
        /// elements from MicrophoneEnabled, SpeakerEnabled and AutomaticCollabToggle near the top.
        /// </summary>
        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl SettingsCollabAutoToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                SettingsPanel, "settings-auto-collab-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl SettingsMicEnabledToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                SettingsPanel, "settings-mic-enabled-toggle", true);

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl SettingsAudioEnabledToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                SettingsPanel, "settings-audio-enabled-toggle", true);

        public static readonly WelveNia.NavigationalControls.Sliders.SliderStandard
            SettingsSharingLinkExpirationSlider =
                UIToolkitQueries.QueryFirst<WelveNia.NavigationalControls.Sliders.SliderStandard>(
                    SettingsPanel,
                    "settings-sharing-link-expiration-slider", true);

        /// <summary>
        /// Unlike the settings controls around them, this field and the next pass no SettingsPanel
        /// container, so they match by name across the whole tree.
        /// </summary>
        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsShowSelectorIndicatorToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    "show-selection-indicator-toggle");

        public static readonly WelveNia.InputControls.SelectionToggles.SwitchControl
            SettingsShowDistanceIndicatorToggle =
                UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.SwitchControl>(
                    "show-distance-indicator-toggle");

        /// <summary>
        /// These labels are scoped to SettingsPanel, so only matches inside the settings window are
        /// used.
        /// </summary>
        public static readonly Label AutoCacheSizeValueLabel =
            UIToolkitQueries.QueryFirst<Label>(SettingsPanel, "auto-cache-size-value-label", true);

        public static readonly Label OfflineProjectsSizeValueLabel =
            UIToolkitQueries.QueryFirst<Label>(SettingsPanel, "offline-projects-size-value-label", true);

        public static readonly Label ActualAppViewportResolution =
            UIToolkitQueries.QueryFirst<Label>(SettingsPanel, "actual-app-viewport-resolution", true);

        /// <summary>
        /// Uses the same element name as SettingsDisplayTab above but is looked up across the whole
        /// tree and typed as ListElement1. SettingsDisplayTab is scoped to SettingsPanel and typed
        /// as VisualElement.
        /// </summary>
        public static readonly WelveNia.Container.Lists.ListElement1 SettingsDefaultTab =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Lists.ListElement1>(
                "settings-graphics-tab-button");
        
        public static readonly WelveNia.InputControls.Buttons.TextButtonWithIcon RestoreDefaultSettingsButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButtonWithIcon>(
                SettingsPanel, "restore-default-settings-button", true);

        /// <summary>
        /// The four About labels are scoped to SettingsPanel, one lookup each.
        /// </summary>
        public static readonly Label AboutVersionLabel =
            UIToolkitQueries.QueryFirst<Label>(SettingsPanel, "about-version", true);

        public static readonly Label AboutBuildLabel =
            UIToolkitQueries.QueryFirst<Label>(SettingsPanel, "about-build", true);

        public static readonly Label AboutLicenseLabel =
            UIToolkitQueries.QueryFirst<Label>(SettingsPanel, "about-license", true);

        public static readonly Label AboutCopyrightLabel =
            UIToolkitQueries.QueryFirst<Label>(SettingsPanel, "about-copyright", true);

        
        // Spatial menu

        public static readonly VisualElement SpatialMenu = UIToolkitQueries.QueryFirst<VisualElement>("Spatial-dropdown");

        /// <summary>
        /// MappingProgress and AnchorSelectedProject are not readonly, so any code can replace them
        /// after start-up.
        /// </summary>
        public static Label MappingProgress = UIToolkitQueries.QueryFirst<Label>("mapping-progress");

        public static Label AnchorSelectedProject = UIToolkitQueries.QueryFirst<Label>("selected-project");

        /// <summary>
        /// The anchor list comes first. The anchor buttons after it are queried directly as UI
        /// Toolkit Button elements, with no wrapper.
        /// </summary>
        public static readonly ListView AnchorList = UIToolkitQueries.QueryFirst<ListView>("current-anchor-list");

        public static readonly Button ApplyAnchorButton = UIToolkitQueries.QueryFirst<Button>("apply-anchor");

        public static readonly Button CreateAnchor = UIToolkitQueries.QueryFirst<Button>("create-anchor");

        public static readonly Button DeleteAnchor = UIToolkitQueries.QueryFirst<Button>("delete-anchor");

        /// <summary>
        /// Each confirmation popup has its own accept and cancel buttons, looked up by distinct
        /// names.
        /// </summary>
        public static readonly Button AcceptCreateAnchor = UIToolkitQueries.QueryFirst<Button>("accept-new-anchor-name");

        public static readonly Button CancelCreateAnchor = UIToolkitQueries.QueryFirst<Button>("cancel-new-anchor");

        public static readonly Button AcceptDeleteAnchor = UIToolkitQueries.QueryFirst<Button>("accept-delete-anchor");

        public static readonly Button CancelDeleteAnchor = UIToolkitQueries.QueryFirst<Button>("cancel-delete-anchor");

        /// <summary>
        /// Keeps only the inner TextField of the anchor naming wrapper.
        /// </summary>
        public static readonly TextField AnchorNamingField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("anchor-naming").TextFieldElement;

        /// <summary>
        /// The creation and deletion popups are separate elements whose visibility can be set on
        /// their own.
        /// </summary>
        public static readonly VisualElement AnchorCreationPopUp =
            UIToolkitQueries.QueryFirst<VisualElement>("new-anchor-creation-popup");

        public static readonly VisualElement AnchorDeletionPopUp =
            UIToolkitQueries.QueryFirst<VisualElement>("anchor-deletion-popup");

        /// <summary>
        /// Not readonly, so it can be reassigned. The element name starts with a capital letter, as
        /// does "StartGPS" on the next field.
        /// </summary>
        public static Label HorizontalAccuracy = UIToolkitQueries.QueryFirst<Label>("HorizontalAccuracy");

        public static readonly Button StartGPS = UIToolkitQueries.QueryFirst<Button>("StartGPS");

        /// <summary>
        /// These tablet anchor buttons are public static without readonly, unlike most
        /// IconButtonWithLabel fields, so they can be replaced by assignment.
        /// </summary>
        public static IconButtonWithLabel AnchorToTabletButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("anchor-tablet");

        public static IconButtonWithLabel SelectTabletAnchor =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("select-tablet-anchor");

        public static IconButtonWithLabel SpawnTabletAnchor =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("spawn-tablet-anchor");

        public static IconButtonWithLabel MovingTabletAnchor =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("moving-virtual-tablet");

        public static IconButtonWithLabel DeleteTabletAnchor =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("delete-virtual-tablet");

        /// <summary>
        /// The top-bar buttons from here down to IssuesButton are kept as IconButtonWithLabel
        /// wrappers and looked up by name across the whole tree.
        /// </summary>
        public static readonly IconButtonWithLabel DeselectAllButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("deselect-all-button");

        public static readonly IconButtonWithLabel SettingsMoreButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("settings-button");

        public static readonly IconButtonWithLabel HelpDropdownButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("help-dropdown-button");

        public static readonly IconButtonWithLabel CollabMenuButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("collab-button");

        public static readonly IconButtonWithLabel CameraModeIconButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("camera-mode-button");

        public static readonly IconButtonWithLabel BackwardButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("backward-button");

        public static readonly IconButtonWithLabel ForwardButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("forward-button");

        public static readonly IconButtonWithLabel SpatialMenuButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("spatial-menu-toggle-button");

        /// <summary>
        /// The issues list and the button for it are separate lookups.
        /// </summary>
        public static readonly ListView IssuesList = UIToolkitQueries.QueryFirst<ListView>("issues-list");

        public static readonly IconButtonWithLabel IssuesButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("issues-button");

        public static readonly VisualElement TopBarRight = UIToolkitQueries.QueryFirst<VisualElement>("top-right");

        public static readonly VisualElement AdvancedFeatures =
            UIToolkitQueries.QueryFirst<VisualElement>("advanced-features");

        /// <summary>
        /// Queried directly as a UI Toolkit Button, paired with the mode dropdown element on the
        /// next field.
        /// </summary>
        public static readonly Button Mode = UIToolkitQueries.QueryFirst<Button>("menu-button-mode");

        public static readonly VisualElement ModeDropdown = UIToolkitQueries.QueryFirst<VisualElement>("mode-dropdown");

        public static readonly VisualElement LogWindow = UIToolkitQueries.QueryFirst<VisualElement>("log-window");

        /// <summary>
        /// Obsolete makes every use of this label a compiler warning. UserMessagesTextField below
        /// is a separate element with its own name.
        /// </summary>
        [Obsolete] public static readonly Label UserMessages = UIToolkitQueries.QueryFirst<Label>("user-messages");

        public static readonly TextFieldSingleLine UserMessagesTextField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("user-message-text-field");

        /// <summary>
        /// A WelveNixProgressBar kept as that type, for progress shown beside the log.
        /// </summary>
        public static readonly WelveNixProgressBar UserLogProgressBar =
        UIToolkitQueries.QueryFirst<WelveNixProgressBar>("user-log-progress-bar");

        public static readonly WelveNixVisualElement LogListPanel =
            UIToolkitQueries.QueryFirst<WelveNixVisualElement>("log-list-panel");

        /// <summary>
        /// The log ListView inside the log list panel, looked up by name across the whole tree.
        /// </summary>
        public static readonly ListView LogList =
            UIToolkitQueries.QueryFirst<ListView>("log-list");

        public static readonly IconButtonWithLabel ExpandLogButton =
            UIToolkitQueries.QueryFirst<IconButtonWithLabel>("expand-log");

        // Miscellaneous

        public static readonly Button CloseVideoButton =
                    UIToolkitQueries.QueryFirst<Button>("close-video-button");

        /// <summary>
        /// The video player element and the element for opening it are separate lookups, alongside
        /// CloseVideoButton.
        /// </summary>
        public static readonly VisualElement VideoPlayerElement =
            UIToolkitQueries.QueryFirst<VisualElement>("video-player");

        public static readonly VisualElement OpenVideoElement =
            UIToolkitQueries.QueryFirst<VisualElement>("open-video-player");

        // Import objects
        public static readonly WelveNia.Container.Notebook ImportDataNotebook =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Notebook>("add-data-pages");


        /// <summary>
        /// An ExpandRight control. The path field below reads from the ExpandDown declared after
        /// it.
        /// </summary>
        public static readonly WelveNia.Container.Advanced.ExpandRight ExpandRightObj =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Advanced.ExpandRight>("import-obj-button");

        public static readonly WelveNia.Container.Advanced.ExpandDown ObjPathExpandDown =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Advanced.ExpandDown>("obj-path-expand-down");

        /// <summary>
        /// Three steps: the ListItemPath inside ObjPathExpandDown, its TextFieldSingleLine, then
        /// that wrapper's TextFieldElement. A null at any step stops the type initializer.
        /// </summary>
        public static readonly TextField PathToObj =
            UIToolkitQueries.QueryFirst<ListItemPath>(ObjPathExpandDown, "obj-path-element", true)
                .TextFieldSingleLine.TextFieldElement;

        /// <summary>
        /// Kept as a TextButtonWithIcon wrapper, looked up across the whole tree.
        /// </summary>
        public static readonly TextButtonWithIcon AddTextureField =
            UIToolkitQueries.QueryFirst<TextButtonWithIcon>("add-texture-field");

        public static readonly TextFieldSingleLine ObjDataNameField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("obj-surface-data-name");

        public static readonly WelveNia.Container.Advanced.ExpandDown ObjOtherSettingsExpandDown =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Advanced.ExpandDown>("obj-other-settings");

        /// <summary>
        /// ZupToggle and FlipXToggle each keep only the Toggle of a Checkbox.
        /// </summary>
        public static readonly Toggle ZupToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>("z-up-toggle").Toggle;

        public static readonly Toggle FlipXToggle =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>("flip-x-toggle")
                .Toggle;

        // Wizard Window
        public static readonly FloatingWindow1 DataWizardWindow =
            UIToolkitQueries.QueryFirst<FloatingWindow1>("data-wizard");

        // Pages
        public static readonly WelveNia.Container.SectionLarge DataImporterDefaultPage =
            UIToolkitQueries.QueryFirst<WelveNia.Container.SectionLarge>("add-surfaces-page");


        /// <summary>
        /// A ListElement1 tab, the same type as SettingsDefaultTab, here used for the importer's
        /// default page.
        /// </summary>
        public static readonly WelveNia.Container.Lists.ListElement1 DataImporterDefaultPageTab =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Lists.ListElement1>("data-surface-tab-button");

        public static readonly TextFieldSingleLine DXFDataNameField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("dxf-surface-data-name");

        /// <summary>
        /// The DXF, GLTF and OMF groups each repeat one pattern: an ExpandDown control, a path
        /// TextField read from a ListItemPath inside it, and a name field. Each path field must
        /// follow its ExpandDown.
        /// </summary>
        public static readonly WelveNia.Container.Advanced.ExpandDown DXFExpandDown =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Advanced.ExpandDown>("dxf-path-expand-down");

        public static readonly TextField PathToDXF =
            UIToolkitQueries.QueryFirst<ListItemPath>(DXFExpandDown, "dxf-path-element", true)
                .TextFieldSingleLine.TextFieldElement;

        public static readonly WelveNia.Container.Advanced.ExpandDown GLTFExpandDown =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Advanced.ExpandDown>("gltf-path-expand-down");

        /// <summary>
        /// Reads through GLTFExpandDown, declared just above, and follows the same three-step chain
        /// as PathToObj.
        /// </summary>
        public static readonly TextField PathToGLTF =
            UIToolkitQueries.QueryFirst<ListItemPath>(GLTFExpandDown, "gltf-path-element", true)
                .TextFieldSingleLine.TextFieldElement;

        public static readonly TextFieldSingleLine GLTFDataNameField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("gltf-surface-data-name");

        /// <summary>
        /// Keeps only the Toggle of the "apply-transforms-to-mesh" Checkbox.
        /// </summary>
        public static readonly Toggle ApplyTransformsToggle = UIToolkitQueries
            .QueryFirst<WelveNia.InputControls.SelectionToggles.Checkbox>("apply-transforms-to-mesh").Toggle;

        public static readonly WelveNia.Container.Advanced.ExpandDown OMFExpandDown =
            UIToolkitQueries.QueryFirst<WelveNia.Container.Advanced.ExpandDown>("omf-path-expand-down");

        /// <summary>
        /// Reads through OMFExpandDown in the same way as the DXF and GLTF path fields.
        /// </summary>
        public static readonly TextField PathToOMF =
            UIToolkitQueries.QueryFirst<ListItemPath>(OMFExpandDown, "omf-path-element", true)
                .TextFieldSingleLine.TextFieldElement;

        public static readonly TextFieldSingleLine OMFDataNameField =
            UIToolkitQueries.QueryFirst<TextFieldSingleLine>("omf-surface-data-name");

        /// <summary>
        /// The load and cancel buttons of the data importer are kept as TextButtonWithIcon
        /// wrappers.
        /// </summary>
        public static readonly WelveNia.InputControls.Buttons.TextButtonWithIcon ImportDataButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButtonWithIcon>(
                "data-importer-load-button");

        public static readonly WelveNia.InputControls.Buttons.TextButtonWithIcon ImportDataCancelButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButtonWithIcon>(
                "data-importer-cancel-button");

        /// <summary>
        /// This floating window is the container for most of the modifier fields that follow, so it
        /// must stay above them.
        /// </summary>
        public static readonly FloatingWindow1 AddModifierWindow =
            UIToolkitQueries.QueryFirst<FloatingWindow1>("add-modifier-window");


        /// <summary>
        /// The two ExpansionPanelLower sections are scoped to AddModifierWindow.
        /// </summary>
        public static readonly WelveNia.Container.ExpansionPanel.ExpansionPanelLower ModifiersManualPanel =
            UIToolkitQueries.QueryFirst<WelveNia.Container.ExpansionPanel.ExpansionPanelLower>(
                AddModifierWindow, "modifiers-manual-panel", true);

        public static readonly WelveNia.Container.ExpansionPanel.ExpansionPanelLower ModifiersCoordSysPanel =
            UIToolkitQueries.QueryFirst<WelveNia.Container.ExpansionPanel.ExpansionPanelLower>(
                AddModifierWindow, "modifiers-projections", true);

        /// <summary>
        /// Looked up across the whole tree, not scoped to AddModifierWindow.
        /// </summary>
        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel CaptureModifierFromTransf =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.IconButtonWithLabel>(
                "capture-modifier-from-transform");

        /// <summary>
        /// Position, rotation and scale use the short names "position", "rotation" and "scale".
        /// Scoping them to AddModifierWindow keeps them from matching elements with the same name
        /// elsewhere.
        /// </summary>
        public static readonly WelveNia.InputControls.TextFields.TextFieldVector3 PositionModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.TextFields.TextFieldVector3>(
                AddModifierWindow, "position", true);

        public static readonly WelveNia.InputControls.TextFields.TextFieldVector3 RotationModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.TextFields.TextFieldVector3>(
                AddModifierWindow, "rotation", true);

        public static readonly WelveNia.InputControls.TextFields.TextFieldVector3 ScaleModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.TextFields.TextFieldVector3>(
                AddModifierWindow, "scale", true);

        /// <summary>
        /// The from and to datum, projection and hemisphere dropdowns are six
        /// DropdownSelectorControl lookups, all inside AddModifierWindow.
        /// </summary>
        public static readonly WelveNia.InputControls.DropdownSelectorControl FromDatumModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                AddModifierWindow, "from-datum-modifier", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl FromProjectionModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                AddModifierWindow, "from-projection-modifier", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl FromHemisphereModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                AddModifierWindow, "from-hemisphere-modifier", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl ToDatumModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                AddModifierWindow, "to-datum-modifier", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl ToProjectionModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                AddModifierWindow, "to-projection-modifier", true);

        public static readonly WelveNia.InputControls.DropdownSelectorControl ToHemisphereModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.DropdownSelectorControl>(
                AddModifierWindow, "to-hemisphere-modifier", true);

        /// <summary>
        /// Looked up across the whole tree, while the close and accept buttons after it are scoped
        /// to AddModifierWindow.
        /// </summary>
        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel AddModifierButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.IconButtonWithLabel>("add-modifier");

        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel CloseModifierPanelButton =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.IconButtonWithLabel>(
                AddModifierWindow, "close-panel-button", true);

        public static readonly WelveNia.InputControls.Buttons.TextButtonWithIcon AcceptChangesModifier =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.TextButtonWithIcon>(
                AddModifierWindow, "accept-changes", true);

        /// <summary>
        /// The manual and coordinate-system tab buttons are looked up across the whole tree and
        /// kept as IconButtonWithLabel wrappers.
        /// </summary>
        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel ModifiersManualTab =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.IconButtonWithLabel>(
                "modifiers-manual-tab-button");

        public static readonly WelveNia.InputControls.Buttons.IconButtonWithLabel ModifiersCoordSysTab =
            UIToolkitQueries.QueryFirst<WelveNia.InputControls.Buttons.IconButtonWithLabel>(
                "modifiers-coord-sys-tab-button");
    }
}
