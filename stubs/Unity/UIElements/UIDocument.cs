// Stand-in for Unity's UnityEngine.UIElements.UIDocument, PanelSettings, PanelEventHandler and
// PanelRaycaster (UIElementsModule): a document's root element sits in its panel's tree and holds a
// clone of its visualTreeAsset.
namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        private VisualTreeAsset _visualTreeAsset;
        private TemplateContainer _root;

        public PanelSettings panelSettings;
        public float sortingOrder;

        public VisualTreeAsset visualTreeAsset
        {
            get => _visualTreeAsset;
            set
            {
                _visualTreeAsset = value;
                if (_root != null)
                {
                    _root.Clear();
                    _visualTreeAsset?.CloneTree(_root);
                }
            }
        }

        /// <summary>The document's root, made on first use: attached to the panel and filled from visualTreeAsset.</summary>
        public VisualElement rootVisualElement
        {
            get
            {
                if (_root == null)
                {
                    _root = new TemplateContainer(name + "-container");
                    _root.style.position = Position.Absolute;
                    _root.style.left = 0;
                    _root.style.top = 0;
                    _root.style.width = Length.Percent(100);
                    _root.style.height = Length.Percent(100);
                    _root.pickingMode = PickingMode.Ignore;
                    _visualTreeAsset?.CloneTree(_root);
                    var panel = panelSettings != null ? panelSettings.Panel : Panel.Default;
                    panel.visualTree.Add(_root);
                }
                return _root;
            }
        }
    }

    public class PanelSettings : ScriptableObject
    {
        private Panel _panel;
        public float scale = 1f;
        public float referenceDpi = 96f;
        public float fallbackDpi = 96f;
        public RenderTexture targetTexture;
        internal Panel Panel => _panel ??= new Panel(name);
    }

    /// <summary>Hands the event system's input to a panel; here it only has its enabled flag.</summary>
    public class PanelEventHandler : MonoBehaviour
    {
    }

    /// <summary>Raycasts the event system's pointer into a panel; here it only has its enabled flag.</summary>
    public class PanelRaycaster : MonoBehaviour
    {
    }
}
