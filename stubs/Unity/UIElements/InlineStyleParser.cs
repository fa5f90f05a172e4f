// Stand-in for the inline "style" attribute of Unity's UXML (UIElementsModule): reads the common
// properties ("display: none; width: 50%; flex-direction: row; ...") into an element's inline style.
using System;
using System.Globalization;

namespace UnityEngine.UIElements
{
    internal static class InlineStyleParser
    {
        public static void Apply(IStyle s, string text)
        {
            foreach (var decl in text.Split(';'))
            {
                var i = decl.IndexOf(':');
                if (i <= 0) continue;
                var prop = decl.Substring(0, i).Trim();
                var val = decl.Substring(i + 1).Trim();
                try
                {
                    Set(s, prop, val);
                }
                catch (FormatException)
                {
                    // A value this stand-in cannot read is skipped, as a style sheet skips a bad value.
                }
            }
        }

        private static StyleLength Len(string v)
        {
            // Only auto, initial and numbers with px, % or no unit are read here. Keywords such as
            // none, which Unity accepts for max-width or max-height, throw FormatException, so the
            // declaration is dropped.
            if (v == "auto") return StyleKeyword.Auto;
            if (v == "initial") return StyleKeyword.Initial;
            if (v.EndsWith("%")) return new Length(Num(v.TrimEnd('%')), LengthUnit.Percent);
            return new Length(Num(v.Replace("px", "")));
        }

        private static float Num(string v) => float.Parse(v.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

        private static T En<T>(string v) where T : struct => Enum.TryParse<T>(v.Replace("-", ""), true, out var r) ? r : throw new FormatException(v);

        private static void Set(IStyle s, string prop, string v)
        {
            switch (prop)
            {
                case "display": s.display = En<DisplayStyle>(v); break;
                case "visibility": s.visibility = En<Visibility>(v); break;
                case "position": s.position = En<Position>(v); break;
                case "overflow": s.overflow = En<Overflow>(v); break;
                case "flex-direction": s.flexDirection = En<FlexDirection>(v); break;
                case "flex-wrap": s.flexWrap = En<Wrap>(v); break;
                case "align-items": s.alignItems = En<Align>(v); break;
                case "align-self": s.alignSelf = En<Align>(v); break;
                case "justify-content": s.justifyContent = En<Justify>(v); break;
                case "white-space": s.whiteSpace = En<WhiteSpace>(v); break;
                case "flex-grow": s.flexGrow = Num(v); break;
                case "flex-shrink": s.flexShrink = Num(v); break;
                case "opacity": s.opacity = Num(v); break;
                case "width": s.width = Len(v); break;
                case "height": s.height = Len(v); break;
                case "min-width": s.minWidth = Len(v); break;
                case "min-height": s.minHeight = Len(v); break;
                case "max-width": s.maxWidth = Len(v); break;
                case "max-height": s.maxHeight = Len(v); break;
                case "left": s.left = Len(v); break;
                case "top": s.top = Len(v); break;
                case "right": s.right = Len(v); break;
                case "bottom": s.bottom = Len(v); break;
                case "flex-basis": s.flexBasis = Len(v); break;
                case "font-size": s.fontSize = Len(v); break;
                case "margin-left": s.marginLeft = Len(v); break;
                case "margin-right": s.marginRight = Len(v); break;
                case "margin-top": s.marginTop = Len(v); break;
                case "margin-bottom": s.marginBottom = Len(v); break;
                case "padding-left": s.paddingLeft = Len(v); break;
                case "padding-right": s.paddingRight = Len(v); break;
                case "padding-top": s.paddingTop = Len(v); break;
                case "padding-bottom": s.paddingBottom = Len(v); break;
                // Only the first value of the shorthand is read here, and it is applied to all
                // four sides. Unity applies the CSS rules for one to four values, so "margin: 4px
                // 8px" gives 4px on every side here but 8px left and right in Unity.
                case "margin":
                    s.marginLeft = s.marginRight = s.marginTop = s.marginBottom = Len(v.Split(' ')[0]);
                    break;
                case "padding":
                    s.paddingLeft = s.paddingRight = s.paddingTop = s.paddingBottom = Len(v.Split(' ')[0]);
                    break;
            }
        }
    }
}
