/*
 * Builds three UI Toolkit explorer elements, a group header, a bare item row and a scrolling list,
 * all from the same UIToolkitTemplates.ExplorerGroupControl template. In each class the
 * parameterless constructor instantiates the template's first child and binds its named parts to
 * fields. The labelled constructor chains to it, then applies an elevation class, styles the
 * title, shows the unknown-eye visibility icon and optionally sets a title icon. When built from
 * UXML, UxmlTraits.Init runs after the parameterless constructor, reads IconAddress and loads that
 * texture through MelveNexLoader. Each class caches its own template and eye icon in static fields
 * shared by all its instances.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.AddressableAssets;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.ExpansionPanel;
using WelveNia.InputControls.Buttons;


namespace WelveNia.Advanced
{
    /// <summary>
    /// Header panel with title, visibility toggle and inspector button; unless foldoutList is
    /// requested, the labelled constructor hides the expansion toggle and empties the lower panel,
    /// leaving a plain header row.
    /// </summary>
    public class ExplorerGroupControl : VisualElement
    {
        public readonly Label TitleText;
        public readonly Toggle VisibilityToggle;
        public readonly Button OpenInspector;
        public readonly ListView FoldOutList;

        #region Expansion Panel
        private readonly VisualElement _titleIcon;
        public ExpansionPanel _expansionPanel;
        private readonly ExpansionPanelLower _expansionPanelLower;
        public readonly ExpansionPanelTop _expansionPanelTop;
        public readonly Toggle expansionPanelToggle;
        #endregion

        public EventCallback<ChangeEvent<bool>> Callback;
        public IVisualElementScheduledItem Update;
        /// <summary>
        /// Written only by UxmlTraits.Init, which runs after the constructors, so the constructor's
        /// empty-address check always sees the initial value.
        /// </summary>
        public string IconAddress { get; private set; } = "";

        public ExplorerGroupControl SubspaceGroupControl;

        #region VisibilityIcon

        /// <summary>
        /// Static, so the first SetVisibilityIconToUnknown call in any ExplorerGroupControl loads
        /// it and later instances reuse that texture.
        /// </summary>
        static Texture2D _iconEyeUnknown;
        readonly IconButtonWithLabel _visibilityToggleIconButtonWithLabel;
        /// <summary>
        /// Called from the labelled constructor, so the visibility button shows the unknown state
        /// until a caller sets another image.
        /// </summary>
        void SetVisibilityIconToUnknown()
        {
            if (_iconEyeUnknown == null)
            {
                _iconEyeUnknown = UIToolkitIcons.EyeUnknown;
            }
            _visibilityToggleIconButtonWithLabel.Icon.style.backgroundImage = _iconEyeUnknown;
        }
        #endregion

        /// <summary>
        /// An InvalidKeyException from the addressable lookup is logged as a warning instead of
        /// thrown, so a bad IconAddress in UXML leaves the title icon's background unchanged and
        /// the element still builds.
        /// </summary>
        private void SetImage(string address)
        {
            try
            {
                var icon = MelveNexLoader.Addressable<Texture2D>(address);
                _titleIcon.style.backgroundImage = icon;
            }
            catch (InvalidKeyException e)
            {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// elevationDepth -1 selects "dp24-solid"; any other value picks from ElevationStyle by
        /// remainder, e.g. depth 7 gives 7 % 6 = 1, "dp04-solid". Below -1 the remainder is
        /// negative and the list indexer throws.
        /// </summary>
        public ExplorerGroupControl(string groupLabel, bool foldoutList = false, Texture2D icon = null ,int elevationDepth = -1) : this()
        {
            var elevationStyle =
                elevationDepth == -1 ? "dp24-solid" :
                ElevationStyle[elevationDepth % ElevationStyle.Count];
            AddToClassList(elevationStyle);

            TitleText.text = groupLabel;
            TitleText.style.flexGrow = 1;
            TitleText.style.flexShrink = 1;
            TitleText.style.flexBasis = 180;
            TitleText.style.fontSize = 12;
            // FoldOutList.name was built from name in the parameterless constructor, before this
            // assignment, so it does not include groupLabel.
            name = groupLabel;
            SetVisibilityIconToUnknown();
            // Without a fold-out list, the expansion toggle and "toggle-area" are hidden and the
            // lower panel's children are removed, so the panel cannot be expanded to show
            // anything.
            if (!foldoutList)
            {
                expansionPanelToggle.style.display = DisplayStyle.None;
                this.Q("toggle-area").style.display = DisplayStyle.None;
                _expansionPanelLower.Clear();
            }

            // A passed texture overrides the hidden state the parameterless constructor gave the
            // title icon.
            if (icon != null)
            {
                _titleIcon.style.display = DisplayStyle.Flex;
                _titleIcon.style.backgroundImage = icon;
            }
        }

        #region Template

        /// <summary>
        /// Loaded on first construction and reused; the clone is made per instance by Instantiate.
        /// </summary>
        static VisualTreeAsset _template;

        /// <summary>
        /// Six classes indexed by elevationDepth modulo the list count, so depths wrap around:
        /// depth 6 maps back to "dp02-solid".
        /// </summary>
        static readonly List<string> ElevationStyle = new List<string>()
        {
            "dp02-solid",
            "dp04-solid",
            "dp06-solid",
            "dp08-solid",
            "dp12-solid",
            "dp16-solid",
        };

        /// <summary>
        /// Used directly by UxmlFactory and chained by the labelled constructor. First() throws if
        /// the template has no root child, and each Q lookup below expects the named element to
        /// exist in the template.
        /// </summary>
        public ExplorerGroupControl()
        {
            if (_template == null)
            {
                _template = UIToolkitTemplates.ExplorerGroupControl;
            }
            var nested = _template.Instantiate().Children().First();
            // Plain Add is used here, since this class does not override contentContainer.
            Add(nested);
            _expansionPanelLower = nested.Q<ExpansionPanelLower>();
            _expansionPanelTop = nested.Q<ExpansionPanelTop>();
            _expansionPanel = nested.Q<ExpansionPanel>();

            nested.style.flexGrow = 1;
            nested.style.flexShrink = 0;
            // RowReverse reverses the visual order of the title and the buttons in the header row.
            _expansionPanelTop.TitleAndButtons.style.flexDirection = FlexDirection.RowReverse;
            
            _expansionPanelTop.MoreOptionsButton.style.display = DisplayStyle.None;

            AddToClassList("explorer-group");
            _titleIcon = _expansionPanelTop.TitleIcon;
            TitleText = _expansionPanelTop.TitleText;
            OpenInspector = nested.Q<IconButtonWithLabel>("open-in-inspector-button").Button;
            _visibilityToggleIconButtonWithLabel = nested.Q<IconButtonWithLabel>("visibility-toggle");
            VisibilityToggle = _visibilityToggleIconButtonWithLabel.Toggle;
            FoldOutList = nested.Q<ListView>("foldout-list");
            FoldOutList.name = name + "FoldOutList";
            expansionPanelToggle = _expansionPanel.ExpansionPanelToggle;
            // The panel starts collapsed.
            expansionPanelToggle.value = false;

            // Hides the title icon until the labelled constructor is given a texture.
            if (string.IsNullOrEmpty(IconAddress))
            {
                _titleIcon.style.display = DisplayStyle.None;
            }
        }

        /// <summary>
        /// Preserve keeps the factory from being stripped in builds, since UXML loading creates it
        /// by reflection.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<ExplorerGroupControl, UxmlTraits> { }
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription { name = "IconAddress", defaultValue = "" };

            /// <summary>
            /// ve is the instance this factory just created, so the cast yields an
            /// ExplorerGroupControl. The image is loaded only for a non-empty attribute.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var group = ve as ExplorerGroupControl;
                group.IconAddress = iconAddress.GetValueFromBag(bag, cc);
                if (!string.IsNullOrEmpty(group.IconAddress))
                {
                    group.SetImage(group.IconAddress);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Single-row variant: the constructor detaches the list, options button, expansion toggle,
    /// toggle area, lower panel and title icon, leaving the title, visibility toggle and inspector
    /// button.
    /// </summary>
    public class ExplorerItem : WelveNixVisualElement
    {
        public readonly Label TitleText;
        public readonly Toggle VisibilityToggle;
        public readonly IconButtonWithLabel OpenInspector;
        public readonly ListView ListView;

        private readonly VisualElement _titleIcon;
        public ExpansionPanel _expansionPanel;
        private readonly ExpansionPanelLower _expansionPanelLower;
        public readonly ExpansionPanelTop _expansionPanelTop;
        public readonly Toggle expansionPanelToggle;

        public EventCallback<ChangeEvent<bool>> Callback;
        public IVisualElementScheduledItem Update;
        public string IconAddress { get; private set; } = "";

        public ExplorerGroupControl SubspaceGroupControl;

        public MelveNex.Core.Data.MelveNexContent.MelveNexContentBase MelveNexContent;

        #region VisibilityIcon

        static Texture2D _iconEyeUnknown;
        readonly IconButtonWithLabel _visibilityToggleIconButtonWithLabel;
        void SetVisibilityIconToUnknown()
        {
            if (_iconEyeUnknown == null)
            {
                _iconEyeUnknown = UIToolkitIcons.EyeUnknown;
            }
            _visibilityToggleIconButtonWithLabel.Icon.style.backgroundImage = _iconEyeUnknown;
        }
        #endregion

        private void SetImage(string address)
        {
            try
            {
                var icon = MelveNexLoader.Addressable<Texture2D>(address);
                _titleIcon.style.backgroundImage = icon;
            }
            catch (InvalidKeyException e)
            {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// Same elevation mapping and preconditions as in ExplorerGroupControl.
        /// </summary>
        public ExplorerItem(string groupLabel, Texture2D icon = null, int elevationDepth = -1) : this()
        {
            var elevationStyle =
                elevationDepth == -1 ? "dp24-solid" :
                ElevationStyle[elevationDepth % ElevationStyle.Count];
            AddToClassList(elevationStyle);

            TitleText.text = groupLabel;
            name = groupLabel;
            TitleText.style.flexGrow = 1;
            TitleText.style.flexShrink = 1;
            TitleText.style.flexBasis = 180;
            TitleText.style.fontSize = 12;
            SetVisibilityIconToUnknown();
            if (icon != null)
            {
                _titleIcon.style.display = DisplayStyle.Flex;
                _titleIcon.style.backgroundImage = icon;
            }
        }

        #region Template
        /// <summary>
        /// Each call adds another callback; all registered callbacks fire on every value change of
        /// the visibility toggle.
        /// </summary>
        public void RegisterActionToVisibilityToggle(EventCallback<ChangeEvent<bool>> callback)
        {
            VisibilityToggle.RegisterValueChangedCallback(callback);
        }
        /// <summary>
        /// Subscribes to the click of the inner Button; subscribing the same action twice makes it
        /// run twice per click.
        /// </summary>
        public void RegisterActionOnOpenInspector(System.Action action)
        {
            OpenInspector.Button.clicked += action;
        }

        static VisualTreeAsset _template;

        static readonly List<string> ElevationStyle = new List<string>()
        {
            "dp02-solid",
            "dp04-solid",
            "dp06-solid",
            "dp08-solid",
            "dp12-solid",
            "dp16-solid",
        };

        public ExplorerItem()
        {
            if (_template == null)
            {
                _template = UIToolkitTemplates.ExplorerGroupControl;
            }
            var nested = _template.Instantiate().Children().First();
            // hierarchy.Add puts the template root into the element's physical children.
            hierarchy.Add(nested);
            _expansionPanelLower = nested.Q<ExpansionPanelLower>();
            _expansionPanelTop = nested.Q<ExpansionPanelTop>();
            _expansionPanel = nested.Q<ExpansionPanel>();
            // Unlike the other classes, this keeps the whole IconButtonWithLabel, so callers reach
            // the button through OpenInspector.Button.
            OpenInspector = nested.Q<IconButtonWithLabel>("open-in-inspector-button");
            _visibilityToggleIconButtonWithLabel = nested.Q<IconButtonWithLabel>("visibility-toggle");
            ListView = nested.Q<ListView>("foldout-list");
            
            _titleIcon = _expansionPanelTop.TitleIcon;
            TitleText = _expansionPanelTop.TitleText;
            VisibilityToggle = _visibilityToggleIconButtonWithLabel.Toggle;
            expansionPanelToggle = _expansionPanel.ExpansionPanelToggle;
            expansionPanelToggle.value = false;
            ListView.name = name + "FoldOutList";

            // Detached parts stay referenced by the fields, so ListView and expansionPanelToggle
            // remain usable objects but are no longer displayed.
            ListView.RemoveFromHierarchy();
            _expansionPanelTop.MoreOptionsButton.RemoveFromHierarchy();
            expansionPanelToggle.RemoveFromHierarchy();
            // The query runs from this element, which works only because nested was added above.
            this.Q("toggle-area").RemoveFromHierarchy();
            _expansionPanelLower.RemoveFromHierarchy();
            _titleIcon.RemoveFromHierarchy();
            
            _expansionPanelTop.TitleAndButtons.style.flexDirection = FlexDirection.RowReverse;
            AddToClassList("explorer-group");
        }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<ExplorerItem, UxmlTraits> { }
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription { name = "IconAddress", defaultValue = "" };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var group = ve as ExplorerItem;
                group.IconAddress = iconAddress.GetValueFromBag(bag, cc);
                if (!string.IsNullOrEmpty(group.IconAddress))
                {
                    group.SetImage(group.IconAddress);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// List variant whose contentContainer is the ListView, so Add calls on this element are routed
    /// to the list, and whose expansion panel gets open/close handling and custom wheel scrolling.
    /// </summary>
    public sealed class ExplorerList : WelveNixVisualElement
    {
        public readonly Label TitleText;
        public readonly Toggle VisibilityToggle;
        public readonly Button OpenInspector;
        public readonly ListView ListView;

        private readonly VisualElement _titleIcon;
        public ExpansionPanel _expansionPanel;
        private readonly ExpansionPanelLower _expansionPanelLower;
        public readonly ExpansionPanelTop _expansionPanelTop;
        public readonly Toggle expansionPanelToggle;

        public EventCallback<ChangeEvent<bool>> Callback;
        public IVisualElementScheduledItem Update;
        public string IconAddress { get; private set; } = "";

        public ExplorerGroupControl SubspaceGroupControl;

        public MelveNex.Core.Data.MelveNexContent.MelveNexContentBase MelveNexContent;

        #region VisibilityIcon

        static Texture2D _iconEyeUnknown;
        readonly IconButtonWithLabel _visibilityToggleIconButtonWithLabel;
        void SetVisibilityIconToUnknown()
        {
            if (_iconEyeUnknown == null)
            {
                _iconEyeUnknown = UIToolkitIcons.EyeUnknown;
            }
            _visibilityToggleIconButtonWithLabel.Icon.style.backgroundImage = _iconEyeUnknown;
        }
        #endregion

        private void SetImage(string address)
        {
            try
            {
                var icon = MelveNexLoader.Addressable<Texture2D>(address);
                _titleIcon.style.backgroundImage = icon;
            }
            catch (InvalidKeyException e)
            {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// Same elevation mapping and preconditions as in ExplorerGroupControl.
        /// </summary>
        public ExplorerList(string groupLabel, Texture2D icon = null, int elevationDepth = -1) : this()
        {
            var elevationStyle =
                elevationDepth == -1 ? "dp24-solid" :
                ElevationStyle[elevationDepth % ElevationStyle.Count];
            AddToClassList(elevationStyle);

            TitleText.text = groupLabel;
            name = groupLabel;
            TitleText.style.flexGrow = 1;
            TitleText.style.flexShrink = 1;
            TitleText.style.flexBasis = 180;
            TitleText.style.fontSize = 12;
            // A new GUID is appended to the lower panel's name, so each instance's lower panel
            // gets a distinct name before it is passed to RegisterOpenCloseCallback below.
            _expansionPanelLower.name += System.Guid.NewGuid().ToString();

            _expansionPanel.RegisterOpenCloseCallback(_expansionPanelLower);
            SetVisibilityIconToUnknown();
            if (icon != null)
            {
                _titleIcon.style.display = DisplayStyle.Flex;
                _titleIcon.style.backgroundImage = icon;
            }
        }

        /// <summary>
        /// Each call adds another callback; all registered callbacks run on every change of the
        /// visibility toggle.
        /// </summary>
        public void RegisterActionToVisibilityToggle(EventCallback<ChangeEvent<bool>> callback)
        {
            VisibilityToggle.RegisterValueChangedCallback(callback);
        }
        /// <summary>
        /// Here OpenInspector is already the inner Button, so the action is attached to it
        /// directly.
        /// </summary>
        public void RegisterActionOnOpenInspector(System.Action action)
        {
            OpenInspector.clicked += action;
        }

        #region Template
        static VisualTreeAsset _template;

        static readonly List<string> ElevationStyle = new List<string>()
        {
            "dp02-solid",
            "dp04-solid",
            "dp06-solid",
            "dp08-solid",
            "dp12-solid",
            "dp16-solid",
        };

        /// <summary>
        /// Get-only auto property assigned in the constructor; until that assignment it is null, so
        /// the constructor adds the template through hierarchy.Add.
        /// </summary>
        public override VisualElement contentContainer { get; }

        public ExplorerList()
        {
            if (_template == null)
            {
                _template = UIToolkitTemplates.ExplorerGroupControl;
            }
            var nested = _template.Instantiate().Children().First();
            hierarchy.Add(nested);
            _expansionPanelLower = nested.Q<ExpansionPanelLower>();
            _expansionPanelTop = nested.Q<ExpansionPanelTop>();
            _expansionPanel = nested.Q<ExpansionPanel>();
            OpenInspector = nested.Q<IconButtonWithLabel>("open-in-inspector-button").Button;
            _visibilityToggleIconButtonWithLabel = nested.Q<IconButtonWithLabel>("visibility-toggle");
            ListView = nested.Q<ListView>("foldout-list");

            _titleIcon = _expansionPanelTop.TitleIcon;
            TitleText = _expansionPanelTop.TitleText;
            VisibilityToggle = _visibilityToggleIconButtonWithLabel.Toggle;
            expansionPanelToggle = _expansionPanel.ExpansionPanelToggle;
            expansionPanelToggle.value = false;
            ListView.name = name + "FoldOutList";

            // From here on, Add on this element goes to the ListView, not to the template root.
            contentContainer = ListView;
            AddToClassList("explorer-group");
            // The element takes 97% of its parent's width.
            style.width = Length.Percent(97);
            
            _expansionPanelTop.TitleAndButtons.style.flexDirection = FlexDirection.RowReverse;

            // IconAddress still holds its initial value at this point, so the title icon starts
            // hidden.
            if (string.IsNullOrEmpty(IconAddress))
            {
                _titleIcon.style.display = DisplayStyle.None;
            }
            
            // The wheel handler sets the horizontal offset to 0 and moves vertically by 500 per
            // unit of wheel delta, e.g. delta.y 3 from offset 200 gives 200 + 1500 = 1700.
            // StopPropagation keeps the event from bubbling to ancestors.
            var scrollView = ListView.Q<ScrollView>();
            scrollView.RegisterCallback<WheelEvent>(evt => {
                scrollView.scrollOffset = new Vector2(0f, scrollView.scrollOffset.y + 500f * evt.delta.y);
                evt.StopPropagation();
                }, TrickleDown.NoTrickleDown);
        }
        #endregion

        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<ExplorerList, UxmlTraits> { }
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription { name = "IconAddress", defaultValue = "" };

            /// <summary>
            /// ve is the instance this factory just created; an empty IconAddress skips the
            /// addressable lookup.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var group = ve as ExplorerList;
                group.IconAddress = iconAddress.GetValueFromBag(bag, cc);
                if (!string.IsNullOrEmpty(group.IconAddress))
                {
                    group.SetImage(group.IconAddress);
                }
            }
        }
    }

}
