/*
 * Builds a floating panel from a shared UXML template: a title bar with icon, label and close,
 * minimize and maximize buttons, over a content area that receives the caller's children. When the
 * window comes from UXML, UxmlTraits.Init copies the icon address, label and minimize flag and
 * then calls PostInit to apply them; a window built in code gets those values applied only when
 * PostInit runs. OpenWindow records whether a transition was used, and CloseWindow closes the same
 * way. Minimizing closes the window and places a linked pair of restore buttons into two shared
 * panels, and clicking either one reopens the window and removes both buttons.
 */
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using Task = System.Threading.Tasks.Task;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;


namespace WelveNia.Container
{
    public partial class FloatingWindow1 : WelveNixVisualElementContainer
    {
        /// <summary>
        /// AddMinimizedWindow reuses _iconAddress and _label, so each restore button shows the
        /// window's own icon and title.
        /// </summary>
        internal string _iconAddress = "";
        string _label = "";

        public override VisualElement contentContainer { get; }
        /// <summary>
        /// When true, CloseWindow calls SetDefaultValue after a 10 ms delay and before the window
        /// closes.
        /// </summary>
        public bool WipeInputControlsOnClosing;

        /// <summary>
        /// Selected on every close; null skips it.
        /// </summary>
        public SectionLarge DefaultPageOnClosing;



        private bool m_IsDragging;
        private Vector3 m_Start;
        readonly VisualElement topBar;
        readonly IconButtonWithLabel _maximizePanelButton;
        public readonly IconButtonWithLabel closePanelButton;
        readonly IconButtonWithLabel _minimizePanelButton;
        /// <summary>
        /// The UXML attribute defaults to true, but this field defaults to false, so if PostInit
        /// runs without UXML setting it, the minimize button is hidden.
        /// </summary>
        internal bool minimizeButton;
        /// <summary>
        /// Registered on topBar only through RegisterDragWindow; its transformPosition is put back
        /// as the translate when a minimized window is restored.
        /// </summary>
        readonly MelveNex.Core.GUI.WelveNia.Dragger _dragger = new MelveNex.Core.GUI.WelveNia.Dragger();

        readonly Label _labelElement;

        /// <summary>
        /// Static, so it is loaded once and shared, and each constructor instantiates its own copy.
        /// </summary>
        static VisualTreeAsset _template;

        /// <summary>
        /// Set by OpenWindow and read by CloseWindow; false until OpenWindow is first called.
        /// </summary>
        bool  _useTransitionToClose;
        [Preserve]
        public new class UxmlFactory : UxmlFactory<FloatingWindow1, UxmlTraits>
        {
        }


        [Preserve]
        public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
        {
            readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription { name = "IconAddress", defaultValue = "" };
            readonly UxmlStringAttributeDescription labelText = new UxmlStringAttributeDescription { name = "Label", defaultValue = "" };
            readonly UxmlBoolAttributeDescription minimizeButton = new UxmlBoolAttributeDescription { name = "minimize-button", defaultValue = true };


            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                // base.Init runs first so shared attributes are applied before the cast fields are
                // set and PostInit uses them.
                base.Init(ve, bag, cc);
                (ve as FloatingWindow1)._iconAddress = iconAddress.GetValueFromBag(bag, cc);
                (ve as FloatingWindow1)._label = labelText.GetValueFromBag(bag, cc);
                (ve as FloatingWindow1).minimizeButton = minimizeButton.GetValueFromBag(bag, cc);
                (ve as FloatingWindow1).PostInit();
            }
        }


        public FloatingWindow1()
        {
            const string templatePath = "UXML_Templates/Containers/floating-window1.uxml";
            
            // The addressable is loaded only on the first construction; later windows reuse the
            // cached asset.
            if(_template == null)
             _template=MelveNexLoader.Addressable<VisualTreeAsset>(templatePath);
                
            var headerFromUxml = _template.Instantiate().Children().First();
            // The header goes in through hierarchy because Add targets contentContainer, which is
            // the panel-content element inside this same template.
            hierarchy.Add(headerFromUxml);

            // Children added later with Add land in panel-content rather than beside the header.
            contentContainer = this.Q<VisualElement>("panel-content");
            topBar = this.Q<VisualElement>("panel-top-frame");

            _maximizePanelButton = headerFromUxml.Q<IconButtonWithLabel>("maximize-panel-button");
            _minimizePanelButton = this.Q<IconButtonWithLabel>("minimize-panel-button");
            closePanelButton = this.Q<IconButtonWithLabel>("close-panel-button");
            _labelElement = this.Q<Label>("window-title");


            // The window fills its parent up to 700 by 600 pixels, and the same limits are copied
            // to window-container so the inner frame matches.
            style.width = Length.Percent(100);
            style.height = Length.Percent(100);
            style.maxWidth = 700;
            style.maxHeight = 600;

            var windowContainer = this.Q<VisualElement>("window-container");
            windowContainer.style.width = style.width;
            windowContainer.style.height = style.height;
            windowContainer.style.maxWidth = style.maxWidth;
            windowContainer.style.maxHeight = style.maxHeight;
            
            // Absolute positioning lets the window sit over its siblings and move by translate.
            style.position = Position.Absolute;
            style.alignItems = new StyleEnum<Align>(Align.Center);
            
            closePanelButton.Button.clicked += CloseWindow;
            _minimizePanelButton.Button.clicked += MinimizeWindow;
            _maximizePanelButton.Button.clicked += MaximizeWindow;

            // The maximize handler is attached, but the button starts hidden.
            _maximizePanelButton.style.display = DisplayStyle.None;
            
            ControlHideMode = UIControlsHideType.FlexHide;

            // Pointer events on the left part of the bar pass through its children, so presses
            // there reach topBar, the drag handle.
            GUIUtilFunctions.SetPickingModeToAllChildren(topBar.Q<VisualElement>("left"), PickingMode.Ignore);
        }


        internal void PostInit()
        {
            // With an empty address the template's icon stays.
            if(!string.IsNullOrEmpty(_iconAddress))
                SetImage(_iconAddress);

            SetLabel(_label);

            if(!minimizeButton)
            {
                _minimizePanelButton.ControlHideMode=UIControlsHideType.FlexHide;
              _minimizePanelButton.WelveNixMods=WelveNixMods.AlwaysOff;
                _minimizePanelButton.HideControl();
            }
        }


        public async void CloseWindow()
        {
            if (WipeInputControlsOnClosing)
            {
                await Task.Delay(10);
                SetDefaultValue();
            }

            DefaultPageOnClosing?.SelectThisPage();

            // Before any OpenWindow call the flag is false, so the window closes without a
            // transition.
            if (_useTransitionToClose)
                await WelveNixVisualElement.Close(this);
            else
                WelveNixVisualElement.CloseWithoutTransition(this, true);
        }



        public void OpenWindow(bool useTransition = true)
        {
            _useTransitionToClose = useTransition;
            if (useTransition)
                WelveNixVisualElement.Open(this);
            else
                WelveNixVisualElement.OpenWithoutTransition(this);
        }


        public void HideCloseButton() => closePanelButton.HideControl();

        
        async void MinimizeWindow()
        {
            // Clears the drag offset before closing; the restore button later reapplies
            // _dragger.transformPosition.
            style.translate = new StyleTranslate(StyleKeyword.Null);
            await Task.Yield();
         // The trigger stays disabled while the window is minimized and is re-enabled by the
         // restore button's click.
         this.TransitionsElementsSet.TriggerElement.SetEnabledAndChildren(false);
         await WelveNixVisualElement.Close(this,1);
         var closeElement= AddMinimizedWindow();
            var openElement= AddMinimizedWindow();

            // Each button points at the other, so clicking either removes both.
            closeElement.AuxVisualElement=openElement;
            openElement.AuxVisualElement=closeElement;

            // One button goes into LeftQB and the other into ExplorerTabPanel.
            UIToolkitElementsQueries.UIToolkitElements.LeftQB.Add(closeElement);
            UIToolkitElementsQueries.UIToolkitElements.ExplorerTabPanel.Add(openElement);
        }


        internal void SetImage(string address)
        {
            var icon = this.Q<VisualElement>("window-title-icon");
            // Loads the texture synchronously by address on each call.
            var texture = MelveNexLoader.Addressable<Texture2D>(address);
            icon.style.backgroundImage = texture;
        }


        public void SetLabel(string text)
        {
            _labelElement.text = text;
        }



        /// <summary>
        /// Must be called for the window to be draggable, because the constructor does not register
        /// topBar.
        /// </summary>
        public void RegisterDragWindow()
        {
            _dragger.RegisterDraggedElement(topBar, this);
        }



        IconButtonWithLabel AddMinimizedWindow()
        {
            var button = new IconButtonWithLabel() { IconAddress = _iconAddress, LabelText = _label };
            // PostInit applies the icon and label set in the initializer.
            button.PostInit();
            button.Button.clicked += () =>
            {
                // Restores the position recorded by the dragger, since MinimizeWindow cleared the
                // translate.
                style.translate = _dragger.transformPosition;
                 WelveNixVisualElement.Open(this, 1);
                button.AuxVisualElement.RemoveFromHierarchy();
                button.RemoveFromHierarchy();
                this.TransitionsElementsSet.TriggerElement.SetEnabledAndChildren(true);
            };

            return button;
        }
    }
}
