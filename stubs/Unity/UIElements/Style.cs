// Stand-in for Unity's UnityEngine.UIElements.IStyle and IResolvedStyle (UIElementsModule): the inline
// style keeps every value set and gives it back; the resolved style answers from the inline style and the
// stand-in layout.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Declares only part of Unity's IStyle. Properties such as transitions, rotate or letter
    /// spacing are absent, so code that sets them does not compile against this stub.
    /// </summary>
    public interface IStyle
    {
        StyleEnum<Align> alignContent { get; set; }
        StyleEnum<Align> alignItems { get; set; }
        StyleEnum<Align> alignSelf { get; set; }
        StyleColor backgroundColor { get; set; }
        StyleBackground backgroundImage { get; set; }
        StyleColor borderBottomColor { get; set; }
        StyleLength borderBottomLeftRadius { get; set; }
        StyleLength borderBottomRightRadius { get; set; }
        StyleFloat borderBottomWidth { get; set; }
        StyleColor borderLeftColor { get; set; }
        StyleFloat borderLeftWidth { get; set; }
        StyleColor borderRightColor { get; set; }
        StyleFloat borderRightWidth { get; set; }
        StyleColor borderTopColor { get; set; }
        StyleLength borderTopLeftRadius { get; set; }
        StyleLength borderTopRightRadius { get; set; }
        StyleFloat borderTopWidth { get; set; }
        StyleLength bottom { get; set; }
        StyleColor color { get; set; }
        StyleEnum<DisplayStyle> display { get; set; }
        StyleLength flexBasis { get; set; }
        StyleEnum<FlexDirection> flexDirection { get; set; }
        StyleFloat flexGrow { get; set; }
        StyleFloat flexShrink { get; set; }
        StyleEnum<Wrap> flexWrap { get; set; }
        StyleLength fontSize { get; set; }
        StyleLength height { get; set; }
        StyleEnum<Justify> justifyContent { get; set; }
        StyleLength left { get; set; }
        StyleLength marginBottom { get; set; }
        StyleLength marginLeft { get; set; }
        StyleLength marginRight { get; set; }
        StyleLength marginTop { get; set; }
        StyleLength maxHeight { get; set; }
        StyleLength maxWidth { get; set; }
        StyleLength minHeight { get; set; }
        StyleLength minWidth { get; set; }
        StyleFloat opacity { get; set; }
        StyleEnum<Overflow> overflow { get; set; }
        StyleLength paddingBottom { get; set; }
        StyleLength paddingLeft { get; set; }
        StyleLength paddingRight { get; set; }
        StyleLength paddingTop { get; set; }
        StyleEnum<Position> position { get; set; }
        StyleLength right { get; set; }
        StyleScale scale { get; set; }
        StyleEnum<TextOverflow> textOverflow { get; set; }
        StyleLength top { get; set; }
        StyleTransformOrigin transformOrigin { get; set; }
        StyleTranslate translate { get; set; }
        StyleColor unityBackgroundImageTintColor { get; set; }
        StyleEnum<ScaleMode> unityBackgroundScaleMode { get; set; }
        StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        StyleEnum<TextAnchor> unityTextAlign { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleEnum<WhiteSpace> whiteSpace { get; set; }
        StyleLength width { get; set; }
    }

    /// <summary>The inline style of one element: a value per property; an unset property reads as keyword Null.</summary>
    internal sealed class InlineStyle : IStyle
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly VisualElement _owner;

        public InlineStyle(VisualElement owner)
        {
            _owner = owner;
        }

        internal bool IsSet(string property) => _values.ContainsKey(property);

        private T Get<T>([CallerMemberName] string property = null) where T : struct
        {
            return _values.TryGetValue(property, out var v) ? (T)v : Unset<T>.Value;
        }

        /// <summary>A property's value while unset (keyword Null), made once per type.</summary>
        private static class Unset<T> where T : struct
        {
            public static readonly T Value = (T)Activator.CreateInstance(typeof(T), StyleKeyword.Null);
        }

        private void Set<T>(T value, StyleKeyword keyword, [CallerMemberName] string property = null) where T : struct
        {
            if (keyword == StyleKeyword.Null)
            {
                _values.Remove(property);
            }
            else
            {
                _values[property] = value;
            }
            // Bumps LayoutVersion and calls the owner's OnStyleChanged on every write, even one
            // that stores the value already held. Unity's inline style returns early when the new
            // value equals the stored one.
            VisualElement.LayoutVersion++;
            _owner?.OnStyleChanged(property);
        }

        public StyleEnum<Align> alignContent { get => Get<StyleEnum<Align>>(); set => Set(value, value.keyword); }
        public StyleEnum<Align> alignItems { get => Get<StyleEnum<Align>>(); set => Set(value, value.keyword); }
        public StyleEnum<Align> alignSelf { get => Get<StyleEnum<Align>>(); set => Set(value, value.keyword); }
        public StyleColor backgroundColor { get => Get<StyleColor>(); set => Set(value, value.keyword); }
        public StyleBackground backgroundImage { get => Get<StyleBackground>(); set => Set(value, value.keyword); }
        public StyleColor borderBottomColor { get => Get<StyleColor>(); set => Set(value, value.keyword); }
        public StyleLength borderBottomLeftRadius { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength borderBottomRightRadius { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleFloat borderBottomWidth { get => Get<StyleFloat>(); set => Set(value, value.keyword); }
        public StyleColor borderLeftColor { get => Get<StyleColor>(); set => Set(value, value.keyword); }
        public StyleFloat borderLeftWidth { get => Get<StyleFloat>(); set => Set(value, value.keyword); }
        public StyleColor borderRightColor { get => Get<StyleColor>(); set => Set(value, value.keyword); }
        public StyleFloat borderRightWidth { get => Get<StyleFloat>(); set => Set(value, value.keyword); }
        public StyleColor borderTopColor { get => Get<StyleColor>(); set => Set(value, value.keyword); }
        public StyleLength borderTopLeftRadius { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength borderTopRightRadius { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleFloat borderTopWidth { get => Get<StyleFloat>(); set => Set(value, value.keyword); }
        public StyleLength bottom { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleColor color { get => Get<StyleColor>(); set => Set(value, value.keyword); }
        public StyleEnum<DisplayStyle> display { get => Get<StyleEnum<DisplayStyle>>(); set => Set(value, value.keyword); }
        public StyleLength flexBasis { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleEnum<FlexDirection> flexDirection { get => Get<StyleEnum<FlexDirection>>(); set => Set(value, value.keyword); }
        public StyleFloat flexGrow { get => Get<StyleFloat>(); set => Set(value, value.keyword); }
        public StyleFloat flexShrink { get => Get<StyleFloat>(); set => Set(value, value.keyword); }
        public StyleEnum<Wrap> flexWrap { get => Get<StyleEnum<Wrap>>(); set => Set(value, value.keyword); }
        public StyleLength fontSize { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength height { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleEnum<Justify> justifyContent { get => Get<StyleEnum<Justify>>(); set => Set(value, value.keyword); }
        public StyleLength left { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength marginBottom { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength marginLeft { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength marginRight { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength marginTop { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength maxHeight { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength maxWidth { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength minHeight { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength minWidth { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleFloat opacity { get => Get<StyleFloat>(); set => Set(value, value.keyword); }
        public StyleEnum<Overflow> overflow { get => Get<StyleEnum<Overflow>>(); set => Set(value, value.keyword); }
        public StyleLength paddingBottom { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength paddingLeft { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength paddingRight { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleLength paddingTop { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleEnum<Position> position { get => Get<StyleEnum<Position>>(); set => Set(value, value.keyword); }
        public StyleLength right { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleScale scale { get => Get<StyleScale>(); set => Set(value, value.keyword); }
        public StyleEnum<TextOverflow> textOverflow { get => Get<StyleEnum<TextOverflow>>(); set => Set(value, value.keyword); }
        public StyleLength top { get => Get<StyleLength>(); set => Set(value, value.keyword); }
        public StyleTransformOrigin transformOrigin { get => Get<StyleTransformOrigin>(); set => Set(value, value.keyword); }
        public StyleTranslate translate { get => Get<StyleTranslate>(); set => Set(value, value.keyword); }
        public StyleColor unityBackgroundImageTintColor { get => Get<StyleColor>(); set => Set(value, value.keyword); }
        public StyleEnum<ScaleMode> unityBackgroundScaleMode { get => Get<StyleEnum<ScaleMode>>(); set => Set(value, value.keyword); }
        public StyleEnum<FontStyle> unityFontStyleAndWeight { get => Get<StyleEnum<FontStyle>>(); set => Set(value, value.keyword); }
        public StyleEnum<TextAnchor> unityTextAlign { get => Get<StyleEnum<TextAnchor>>(); set => Set(value, value.keyword); }
        public StyleEnum<Visibility> visibility { get => Get<StyleEnum<Visibility>>(); set => Set(value, value.keyword); }
        public StyleEnum<WhiteSpace> whiteSpace { get => Get<StyleEnum<WhiteSpace>>(); set => Set(value, value.keyword); }
        public StyleLength width { get => Get<StyleLength>(); set => Set(value, value.keyword); }
    }

    public interface IResolvedStyle
    {
        Background backgroundImage { get; }
        Color backgroundColor { get; }
        Color color { get; }
        DisplayStyle display { get; }
        float height { get; }
        float width { get; }
        float left { get; }
        float top { get; }
        float marginBottom { get; }
        float marginLeft { get; }
        float marginRight { get; }
        float marginTop { get; }
        float paddingBottom { get; }
        float paddingLeft { get; }
        float paddingRight { get; }
        float paddingTop { get; }
        float opacity { get; }
        IEnumerable<TimeValue> transitionDelay { get; }
        Vector3 translate { get; }
        Visibility visibility { get; }
    }

    /// <summary>Computed values: the inline style where set, else defaults; sizes and positions from the layout.</summary>
    internal sealed class ResolvedStyle : IResolvedStyle
    {
        private readonly VisualElement _ve;

        public ResolvedStyle(VisualElement ve)
        {
            _ve = ve;
        }

        /// <summary>
        /// Reads only the inline style, so a value given by a style sheet counts here as unset and
        /// gets the default below. Unity's resolved style also applies style sheets.
        /// </summary>
        private IStyle S => _ve.style;
        private float ParentWidth => _ve.hierarchy.parent?.layout.width ?? 0;

        /// <summary>
        /// Every keyword, Auto included, gives 0, and a percent is taken of the parent's layout
        /// width (0 without a parent). Unity reads resolved margins and paddings from the computed
        /// layout, so an auto margin there can come out larger than 0.
        /// </summary>
        private float Px(StyleLength l) => l.keyword == StyleKeyword.Undefined ? l.value.Resolve(ParentWidth) : 0;

        public Background backgroundImage => S.backgroundImage.keyword == StyleKeyword.Undefined ? S.backgroundImage.value : default;
        public Color backgroundColor => S.backgroundColor.keyword == StyleKeyword.Undefined ? S.backgroundColor.value : default;
        public Color color => S.color.keyword == StyleKeyword.Undefined ? S.color.value : _ve.hierarchy.parent?.resolvedStyle.color ?? Color.black;
        public DisplayStyle display => S.display.keyword == StyleKeyword.Undefined ? S.display.value : DisplayStyle.Flex;
        public float height => _ve.layout.height;
        public float width => _ve.layout.width;
        public float left => _ve.layout.x;
        public float top => _ve.layout.y;
        public float marginBottom => Px(S.marginBottom);
        public float marginLeft => Px(S.marginLeft);
        public float marginRight => Px(S.marginRight);
        public float marginTop => Px(S.marginTop);
        public float paddingBottom => Px(S.paddingBottom);
        public float paddingLeft => Px(S.paddingLeft);
        public float paddingRight => Px(S.paddingRight);
        public float paddingTop => Px(S.paddingTop);
        public float opacity => S.opacity.keyword == StyleKeyword.Undefined ? S.opacity.value : 1f;
        /// <summary>
        /// Always a single zero-second delay, whatever the style. Unity returns the element's
        /// computed transition delays.
        /// </summary>
        public IEnumerable<TimeValue> transitionDelay => new[] { new TimeValue(0) };
        public Vector3 translate
        {
            get
            {
                if (S.translate.keyword != StyleKeyword.Undefined) return Vector3.zero;
                var t = S.translate.value;
                var l = _ve.layout;
                return new Vector3(t.x.Resolve(l.width), t.y.Resolve(l.height), t.z);
            }
        }
        public Visibility visibility => S.visibility.keyword == StyleKeyword.Undefined
            ? S.visibility.value
            : _ve.hierarchy.parent?.resolvedStyle.visibility ?? Visibility.Visible;
    }
}
