// Stand-in for Unity's UnityEngine.UIElements.Image, Box, GroupBox, IMGUIContainer, DropdownField
// (PopupField<string>) and ColorField (UIElementsModule): plain elements that keep their values; a pointer
// on a popup field shows its choices (GenericDropdownMenu), and a pointer on a choice picks it.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public class Image : VisualElement
    {
        public Image()
        {
            AddToClassList("unity-image");
        }

        public Texture image { get; set; }
        public Sprite sprite { get; set; }
        public VectorImage vectorImage { get; set; }
        public Rect sourceRect { get; set; }
        public Rect uv { get; set; } = new Rect(0, 0, 1, 1);
        public ScaleMode scaleMode { get; set; } = ScaleMode.ScaleToFit;
        public Color tintColor { get; set; } = Color.white;
    }

    public class Box : VisualElement
    {
        public Box()
        {
            AddToClassList("unity-box");
        }
    }

    public class GroupBox : BindableElement
    {
        public GroupBox() : this(null) { }

        public GroupBox(string text)
        {
            AddToClassList("unity-group-box");
            this.text = text;
        }

        public string text { get; set; }
    }

    /// <summary>Holds an immediate-mode GUI handler; nothing draws, so the handler is kept and not called.</summary>
    public class IMGUIContainer : VisualElement
    {
        public IMGUIContainer() : this(null) { }

        public IMGUIContainer(Action onGUIHandler)
        {
            AddToClassList("unity-imgui-container");
            this.onGUIHandler = onGUIHandler;
        }

        public Action onGUIHandler { get; set; }
    }

    public class PopupField<T> : BaseField<T>
    {
        private List<T> _choices = new List<T>();

        public PopupField() : this(null) { }

        public PopupField(string label) : base(label, new TextElement { name = "unity-base-popup-field__text", pickingMode = PickingMode.Ignore })
        {
            AddToClassList("unity-popup-field");
            RegisterCallback<PointerDownEvent>(e =>
            {
                if (e.button == 0 && enabledInHierarchy) ShowMenu();
            });
        }

        /// <summary>
        /// Shows the choices under the field, over the whole document (as Unity's GenericDropdownMenu): a pointer
        /// released on a choice sets the value and closes the menu; a pointer pressed beside the choices closes it.
        /// </summary>
        private void ShowMenu()
        {
            VisualElement root = this;
            while (root.parent != null && root.parent != panel?.visualTree) root = root.parent;
            var menu = new VisualElement { name = "unity-base-dropdown" };
            menu.AddToClassList("unity-base-dropdown");
            menu.style.position = Position.Absolute;
            menu.style.width = Length.Percent(100);
            menu.style.height = Length.Percent(100);
            menu.RegisterCallback<PointerDownEvent>(e =>
            {
                if (e.target == menu) menu.RemoveFromHierarchy();
            });
            var items = new VisualElement();
            items.AddToClassList("unity-base-dropdown__container-inner");
            items.style.position = Position.Absolute;
            items.style.left = worldBound.x;
            items.style.top = worldBound.yMax;
            foreach (T choice in _choices)
            {
                var item = new Label(formatListItemCallback?.Invoke(choice) ?? choice?.ToString());
                item.AddToClassList("unity-base-dropdown__item");
                item.RegisterCallback<PointerUpEvent>(e =>
                {
                    menu.RemoveFromHierarchy();
                    value = choice;
                });
                items.Add(item);
            }
            menu.Add(items);
            root.Add(menu);
        }

        public PopupField(string label, List<T> choices, int defaultIndex) : this(label)
        {
            this.choices = choices;
            index = defaultIndex;
        }

        public Func<T, string> formatSelectedValueCallback { get; set; }
        public Func<T, string> formatListItemCallback { get; set; }

        public virtual List<T> choices
        {
            get => _choices;
            set => _choices = value ?? new List<T>();
        }

        public string text => (visualInput as TextElement)?.text;

        /// <summary>The place of value among the choices, or -1; setting it picks that choice.</summary>
        public virtual int index
        {
            get => _choices.IndexOf(value);
            set
            {
                if (value >= 0 && value < _choices.Count) this.value = _choices[value];
                else if (value < 0) this.value = default;
            }
        }

        internal override void UpdateDisplay()
        {
            if (visualInput is TextElement t)
            {
                // The shown text follows the value without a ChangeEvent of its own, which would bubble to the field.
                t.SetValueWithoutNotify(value == null ? string.Empty : formatSelectedValueCallback?.Invoke(value) ?? value.ToString());
            }
        }
    }

    public class DropdownField : PopupField<string>
    {
        public DropdownField() : this(null) { }
        public DropdownField(string label) : base(label) { AddToClassList("unity-dropdown-field"); }
        public DropdownField(List<string> choices, int defaultIndex) : this(null, choices, defaultIndex) { }
        public DropdownField(string label, List<string> choices, int defaultIndex) : this(label)
        {
            this.choices = choices;
            index = defaultIndex;
        }
    }

    public class ColorField : BaseField<Color>
    {
        public ColorField() : this(null) { }
        public ColorField(string label) : base(label, new VisualElement { name = "unity-color-field__input" }) { AddToClassList("unity-color-field"); }
        public bool showAlpha { get; set; } = true;
        public bool hdr { get; set; }
    }
}
