/*
 * Builds a collapsible explorer group: a header with title, optional icon, a visibility toggle and
 * an open-in-inspector button over a lower panel that holds the children. The private constructor
 * instantiates a shared UXML template once per class and wires the named parts of it to fields.
 * The public constructor then applies the label, elevation style and icon. Callers attach
 * behaviour afterwards through the registration methods, and RebuildListViews refreshes every list
 * view inside the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.ExpansionPanel;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace WelveNia.Advanced
{
    /// <summary>
    /// Children added through Add go into the lower expansion panel, because contentContainer is
    /// redirected there.
    /// </summary>
    public class ExplorerGroup : WelveNixVisualElement
    {
        private readonly Label                    TitleText;
        public readonly  Toggle                   ExpansionPanelToggle;
        private readonly Toggle                   VisibilityToggle;
        private readonly Button                   OpenInspector;
        private readonly ListView                 ListView;
        private          ExpansionPanel           _expansionPanel;
        private readonly ExpansionPanelLower      _expansionPanelLower;
        private readonly ExpansionPanelTop        _expansionPanelTop;
        private readonly VisualElement            _titleIcon;
        public           EventCallback<ChangeEvent<bool>>    Callback;
        public           IVisualElementScheduledItem          Update;
        public           ExplorerGroupControl                SubspaceGroupControl;
        /// <summary>
        /// Set only from the UXML attribute of the same name. It is still empty while the private
        /// constructor runs.
        /// </summary>
        private          string IconAddress { set; get; } = "";
        public MelveNexContentBase MelveNexContent;
        
        /// <summary>
        /// Static, so the eye-unknown texture is fetched once and shared by every group.
        /// </summary>
        private static Texture2D _iconEyeUnknown;
        private readonly IconButtonWithLabel _visibilityToggleIconButtonWithLabel;

        /// <summary>
        /// Assigned in the private constructor after the template root has gone in through
        /// hierarchy.Add. Add calls made before that assignment would not land in the lower panel.
        /// </summary>
        public override VisualElement contentContainer {
            get;
        }

        /// <summary>
        /// Runs the private constructor first, so every queried field is already set here.
        /// </summary>
        public ExplorerGroup(string groupLabel, bool foldoutList = false, Texture2D icon = null, int elevationDepth = -1) : this() {
            // Any depth other than -1 cycles through ElevationStyle. For example, depth 7 gives 7
            // % 6 = 1, which is "dp04-solid".
            string elevationStyle = elevationDepth == -1 ? "dp24-solid" : ElevationStyle[elevationDepth % ElevationStyle.Count]; 
            AddToClassList(elevationStyle);
            TitleText.text = groupLabel;
            TitleText.style.flexGrow   = 1;
            TitleText.style.flexShrink = 1;
            TitleText.style.flexBasis  = new Length(180, LengthUnit.Pixel);
            TitleText.style.fontSize   = 12;
            name                      = groupLabel;
            // The appended Guid keeps the lower panel's name unique even when two groups share a
            // label.
            _expansionPanelLower.name = groupLabel + " Expansion Panel lower" + Guid.NewGuid();
            _expansionPanel.RegisterOpenCloseCallback(_expansionPanelLower);
            SetVisibilityIconToUnknown();

            if (icon != null) {
                _titleIcon.style.display         = DisplayStyle.Flex;
                _titleIcon.style.backgroundImage = icon;
            }
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<ExplorerGroupControl, UxmlTraits>
        {
        }
        

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
	        /// <summary>
	        /// Reads the IconAddress attribute from UXML, defaulting to an empty string.
	        /// </summary>
	        UxmlStringAttributeDescription iconAddress = new() {name = "IconAddress", defaultValue = "" };

	        public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc) {
		        base.Init(ve, bag, cc);
		        var castVe        = ve as ExplorerGroup;
		        // Stores the address first and then loads the icon only when the address is
		        // non-empty.
		        castVe.IconAddress = iconAddress.GetValueFromBag(bag, cc);

		        if (!string.IsNullOrEmpty(castVe.IconAddress)) {
			        castVe.SetImage(castVe.IconAddress);
		        }
	        }
        }

        /// <summary>
        /// Static cache, so the template is looked up once and reused by every later instance.
        /// </summary>
        private static VisualTreeAsset _template;

        private static readonly List<string> ElevationStyle = new List<string> {
	        "dp02-solid",
	        "dp04-solid",
	        "dp06-solid",
	        "dp08-solid",
	        "dp12-solid",
	        "dp16-solid",
        };

        private ExplorerGroup() {
	        if (_template == null) {
		        _template = UIToolkitTemplates.ExplorerGroupControl;
	        }
	        
            // Only the first child of the instantiated template is kept. It goes in through
            // hierarchy because contentContainer is not assigned yet.
            VisualElement menu = _template.Instantiate().Children().First();
            hierarchy.Add(menu);

            
            _expansionPanelLower  = menu.Q<ExpansionPanelLower>();
            _expansionPanelTop    = menu.Q<ExpansionPanelTop>();
            _expansionPanel       = menu.Q<ExpansionPanel>();
            OpenInspector         = menu.Q<IconButtonWithLabel>("open-in-inspector-button").Button;
            _visibilityToggleIconButtonWithLabel = menu.Q<IconButtonWithLabel>("visibility-toggle");
            ListView              = menu.Q<ListView>("foldout-list");
            _titleIcon            = _expansionPanelTop.TitleIcon;
            TitleText             = _expansionPanelTop.TitleText;
            VisibilityToggle      = _visibilityToggleIconButtonWithLabel.Toggle;
            ExpansionPanelToggle  = _expansionPanel.ExpansionPanelToggle;
            // Every group starts with the expansion toggle set to false.
            ExpansionPanelToggle.value       = false;
            contentContainer                = _expansionPanelLower;

            // The list view is detached from the tree, but the field still holds it so that
            // RebuildListViews can rebuild it.
            ListView.RemoveFromHierarchy();
            _expansionPanelTop.MoreOptionsButton.RemoveFromHierarchy();

            AddToClassList("explorer-group");

            // Row-reverse flips the order of the title and the header buttons.
            _expansionPanelTop.TitleAndButtons.style.flexDirection = FlexDirection.RowReverse;

            // IconAddress is always empty at this point, so the icon starts hidden. Only the
            // public constructor's icon argument or SetImage makes it visible.
            if (string.IsNullOrEmpty(IconAddress)) {
                _titleIcon.style.display = DisplayStyle.None;
            }
        }

        private void SetVisibilityIconToUnknown() {
            _iconEyeUnknown ??= UIToolkitIcons.EyeUnknown;
            _visibilityToggleIconButtonWithLabel.Icon.style.backgroundImage = _iconEyeUnknown;
        }

        /// <summary>
        /// Loads a texture by addressable key and shows it as the title icon. An
        /// InvalidKeyException is logged as a warning, and the icon keeps its current display
        /// state.
        /// </summary>
        private void SetImage(string address) {
            try {
                Texture2D icon = MelveNexLoader.Addressable<Texture2D>(address);
                _titleIcon.style.backgroundImage = icon;
                _titleIcon.style.display         = DisplayStyle.Flex;
            }
            catch (InvalidKeyException error) {
                Debug.LogWarning(error);
            }
        }

        public void RegisterActionToVisibilityToggle(EventCallback<ChangeEvent<bool>> callback) {
	        VisibilityToggle.RegisterValueChangedCallback(callback);
        }

        public void RegisterTaskOnOpenInspectorButtonClicked(Func<Task> taskFunc) {
            // Each call adds another handler, so registering twice runs both tasks on every click.
            OpenInspector.clicked += async () => await taskFunc.Invoke();
        }

        /// <summary>
        /// Rebuilds the detached list view first. It then rebuilds every ListView found under this
        /// element, using a snapshot taken with ToList.
        /// </summary>
        public void RebuildListViews() {
            ListView.Rebuild();
            IEnumerable<ListView> list = this.Query<ListView>().ToList();
            foreach (ListView listView in list) {
                listView.Rebuild();
            }
        }
    }
}
