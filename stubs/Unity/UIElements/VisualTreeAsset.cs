// Stand-in for Unity's UnityEngine.UIElements.VisualTreeAsset, TemplateContainer, StyleSheet and
// VisualElementStyleSheetSet (UIElementsModule). A VisualTreeAsset is a .uxml file: CloneTree/Instantiate
// parse it (System.Xml) and build its elements: each tag names a type (xmlns prefix + name, e.g. "ui:Button"
// or "WelveNia.Container.FloatingWindow1"), made by the type's own UxmlFactory or its parameterless
// constructor; name, class and style attributes are applied, then the traits' Init (or, for a type without
// a factory, its matching properties). <Template>/<Instance> clone other files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace UnityEngine.UIElements
{
    public class VisualTreeAsset : ScriptableObject
    {
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        private string _text;
        private string _path;

        /// <summary>Stand-in factory: the asset of a .uxml file on disk.</summary>
        public static VisualTreeAsset FromFile(string path)
        {
            var asset = CreateInstance<VisualTreeAsset>();
            asset._path = Path.GetFullPath(path);
            asset.name = Path.GetFileNameWithoutExtension(path);
            return asset;
        }

        /// <summary>Stand-in factory: the asset of UXML text; templates are looked up from baseDirectory.</summary>
        public static VisualTreeAsset FromText(string uxml, string baseDirectory = null, string assetName = null)
        {
            var asset = CreateInstance<VisualTreeAsset>();
            asset._text = uxml;
            asset._path = Path.Combine(Path.GetFullPath(baseDirectory ?? "."), (assetName ?? "inline") + ".uxml");
            asset.name = assetName ?? "inline";
            return asset;
        }

        public TemplateContainer Instantiate()
        {
            var container = new TemplateContainer(name);
            CloneTree(container);
            return container;
        }

        public TemplateContainer Instantiate(string bindingPath)
        {
            var container = Instantiate();
            container.bindingPath = bindingPath;
            return container;
        }

        public TemplateContainer CloneTree() => Instantiate();

        public void CloneTree(VisualElement target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            var doc = new XmlDocument();
            if (_text != null) doc.LoadXml(_text); else doc.Load(_path);
            var templates = new Dictionary<string, VisualTreeAsset>();
            var cc = new CreationContext { target = target, visualTreeAsset = this };
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node is XmlElement xe) Build(xe, target, templates, cc);
            }
        }

        public void CloneTree(VisualElement target, out int firstElementIndex, out int elementAddedCount)
        {
            firstElementIndex = target.childCount;
            CloneTree(target);
            elementAddedCount = target.childCount - firstElementIndex;
        }

        private void Build(XmlElement xe, VisualElement parent, Dictionary<string, VisualTreeAsset> templates, CreationContext cc)
        {
            switch (xe.LocalName)
            {
                case "Template":
                    var src = xe.GetAttribute("src");
                    var key = xe.HasAttribute("name") ? xe.GetAttribute("name") : Path.GetFileNameWithoutExtension(src);
                    templates[key] = FromFile(ResolvePath(src));
                    return;
                case "Style":
                    // In Unity, a Style tag adds the sheet to the enclosing element, so its rules
                    // reach only that element and its descendants. The stub instead loads the
                    // rules into one global table that reaches every element carrying the class
                    // anywhere, and it leaves the element's styleSheets unchanged.
                    StyleSheet.Load(ResolvePath(xe.GetAttribute("src")));
                    return;
                case "AttributeOverrides":
                    return;
            }
            var bag = new UxmlAttributeBag();
            foreach (XmlAttribute a in xe.Attributes)
            {
                if (a.Prefix != "xmlns" && a.Name != "xmlns") bag.Values[a.LocalName] = a.Value;
            }
            VisualElement ve;
            if (xe.LocalName == "Instance" || xe.LocalName == "TemplateContainer" && bag.Values.ContainsKey("template"))
            {
                var container = new TemplateContainer(bag.Values.TryGetValue("template", out var t) ? t : null);
                if (t != null && templates.TryGetValue(t, out var asset))
                {
                    asset.CloneTree(container);
                }
                else
                {
                    Debug.LogWarning($"UXML {name}: no template '{t}'");
                }
                ApplyOverrides(xe, container);
                ve = container;
                new VisualElement.UxmlTraits().Init(ve, bag, cc);
            }
            else
            {
                ve = Create(xe, bag, cc);
            }
            if (ve == null) return;
            if (bag.Values.TryGetValue("class", out var classes))
            {
                foreach (var c in classes.Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries)) ve.AddToClassList(c);
            }
            if (bag.Values.TryGetValue("style", out var inline)) InlineStyleParser.Apply(ve.style, inline);
            parent.Add(ve);
            foreach (XmlNode child in xe.ChildNodes)
            {
                if (child is XmlElement ce) Build(ce, ve, templates, cc);
            }
        }

        private static void ApplyOverrides(XmlElement instance, VisualElement container)
        {
            foreach (XmlNode n in instance.ChildNodes)
            {
                if (!(n is XmlElement o) || o.LocalName != "AttributeOverrides") continue;
                var target = container.Q(o.GetAttribute("element-name"));
                if (target == null) continue;
                foreach (XmlAttribute a in o.Attributes)
                {
                    if (a.LocalName != "element-name") SetProperty(target, a.LocalName, a.Value);
                }
            }
        }

        private string ResolvePath(string src)
        {
            src = src.Split('?')[0];
            const string project = "project://database/";
            if (src.StartsWith(project)) src = src.Substring(project.Length);
            src = Uri.UnescapeDataString(src);
            var dir = Path.GetDirectoryName(_path) ?? ".";
            var candidate = Path.GetFullPath(Path.Combine(dir, src.TrimStart('/')));
            if (File.Exists(candidate)) return candidate;
            // "/Assets/..." paths: look for the Assets folder among this file's ancestors.
            var assetsIndex = src.IndexOf("Assets/", StringComparison.Ordinal);
            if (assetsIndex >= 0)
            {
                for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                {
                    var p = Path.Combine(d.FullName, src.Substring(assetsIndex));
                    if (File.Exists(p)) return p;
                }
            }
            return candidate;
        }

        private VisualElement Create(XmlElement xe, UxmlAttributeBag bag, CreationContext cc)
        {
            var fullName = string.IsNullOrEmpty(xe.NamespaceURI) ? xe.LocalName : xe.NamespaceURI + "." + xe.LocalName;
            var type = FindType(fullName);
            if (type == null || !typeof(VisualElement).IsAssignableFrom(type))
            {
                Debug.LogWarning($"UXML {name}: unknown element <{xe.Name}>; made a VisualElement");
                type = typeof(VisualElement);
            }
            var factoryType = type.GetNestedType("UxmlFactory", BindingFlags.Public);
            if (factoryType != null && typeof(IUxmlFactory).IsAssignableFrom(factoryType) && !factoryType.ContainsGenericParameters)
            {
                return ((IUxmlFactory)Activator.CreateInstance(factoryType)).Create(bag, cc);
            }
            var ctor = type.GetConstructor(Type.EmptyTypes);
            if (ctor == null)
            {
                Debug.LogWarning($"UXML {name}: <{xe.Name}> has no parameterless constructor");
                return null;
            }
            var ve = (VisualElement)ctor.Invoke(null);
            new VisualElement.UxmlTraits().Init(ve, bag, cc);
            foreach (var kv in bag.Values)
            {
                if (kv.Key != "name" && kv.Key != "class" && kv.Key != "style") SetProperty(ve, kv.Key, kv.Value);
            }
            return ve;
        }

        /// <summary>Sets the property named like a UXML attribute ("low-value" sets lowValue) from its text.</summary>
        private static void SetProperty(VisualElement ve, string attribute, string text)
        {
            var parts = attribute.Split('-');
            var propName = parts[0] + string.Concat(parts.Skip(1).Select(p => p.Length > 0 ? char.ToUpperInvariant(p[0]) + p.Substring(1) : p));
            var prop = ve.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.Instance);
            if (prop == null || !prop.CanWrite || prop.GetIndexParameters().Length > 0) return;
            try
            {
                var pt = prop.PropertyType;
                object value;
                if (pt == typeof(string)) value = text;
                else if (pt.IsEnum) value = Enum.Parse(pt, text.Replace("-", ""), true);
                else if (pt == typeof(bool) || pt == typeof(int) || pt == typeof(float) || pt == typeof(double) || pt == typeof(long))
                    value = Convert.ChangeType(text, pt, CultureInfo.InvariantCulture);
                else return;
                prop.SetValue(ve, value);
            }
            catch (Exception)
            {
                // A value the property cannot take is left out, as UXML ignores bad attribute values.
            }
        }

        /// <summary>The type with this full name in any loaded assembly; a bare name is looked up in UnityEngine.UIElements.</summary>
        internal static Type FindType(string fullName)
        {
            if (TypeCache.TryGetValue(fullName, out var cached)) return cached;
            Type found = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = asm.GetType(fullName, false);
                if (found != null) break;
            }
            if (found == null && !fullName.Contains('.'))
            {
                found = typeof(VisualElement).Assembly.GetType(typeof(VisualElement).Namespace + "." + fullName, false);
            }
            TypeCache[fullName] = found;
            return found;
        }
    }

    /// <summary>A tree cloned from a VisualTreeAsset.</summary>
    public class TemplateContainer : BindableElement
    {
        public TemplateContainer() : this(null) { }
        public TemplateContainer(string templateId)
        {
            this.templateId = templateId;
            name = templateId;
        }
        public string templateId { get; }
        public VisualTreeAsset templateSource { get; internal set; }
    }

    /// <summary>
    /// A .uss style sheet. The single-class rules (".name { property: value; }") of a sheet a UXML Style tag names apply,
    /// once loaded, to every element that carries the class where its inline style leaves the property unset; the
    /// stand-in layout reads position and left/top/right/bottom through them. Other selectors are skipped.
    /// </summary>
    public class StyleSheet : ScriptableObject
    {
        private static readonly Dictionary<string, InlineStyle> ClassRules = new Dictionary<string, InlineStyle>();

        internal static void Load(string path)
        {
            if (!File.Exists(path)) return;
            var text = Regex.Replace(File.ReadAllText(path), @"/\*.*?\*/", "", RegexOptions.Singleline);
            foreach (Match rule in Regex.Matches(text, @"^\s*\.([\w-]+)\s*\{([^}]*)\}", RegexOptions.Multiline))
            {
                // Rules for one class name merge into a single style, whether they come from
                // several files or from the same file loaded again, and a later value overwrites
                // an earlier one. Unity keeps each sheet's rules apart and ranks them by
                // specificity and order.
                if (!ClassRules.TryGetValue(rule.Groups[1].Value, out var style)) ClassRules[rule.Groups[1].Value] = style = new InlineStyle(null);
                InlineStyleParser.Apply(style, rule.Groups[2].Value);
            }
        }

        /// <summary>The style that gives the element's property: its inline style when set there, else a class rule's.</summary>
        internal static IStyle For(VisualElement element, string property)
        {
            if (((InlineStyle)element.style).IsSet(property)) return element.style;
            // The first class in the element's class-list order that sets the property wins,
            // whatever order the rules had in their sheets. In Unity, among rules of equal
            // specificity, the later rule in the later sheet wins.
            foreach (var c in element.GetClasses())
            {
                if (ClassRules.TryGetValue(c, out var rule) && rule.IsSet(property)) return rule;
            }
            return element.style;
        }
    }

    public struct VisualElementStyleSheetSet : IEquatable<VisualElementStyleSheetSet>
    {
        private readonly VisualElement _owner;
        internal VisualElementStyleSheetSet(VisualElement owner) { _owner = owner; }
        private List<StyleSheet> List => _owner.StyleSheetList ??= new List<StyleSheet>();
        public int count => List.Count;
        public StyleSheet this[int index] => List[index];
        /// <summary>
        /// In this stub the list is only stored: StyleSheet.For never reads it, so adding a sheet
        /// changes no element's style. Unity applies the sheet's rules to the owner and its
        /// descendants.
        /// </summary>
        public void Add(StyleSheet styleSheet)
        {
            if (styleSheet != null && !List.Contains(styleSheet)) List.Add(styleSheet);
        }
        public bool Remove(StyleSheet styleSheet) => List.Remove(styleSheet);
        public bool Contains(StyleSheet styleSheet) => List.Contains(styleSheet);
        public void Clear() => List.Clear();
        public bool Equals(VisualElementStyleSheetSet other) => _owner == other._owner;
        public override bool Equals(object obj) => obj is VisualElementStyleSheetSet s && Equals(s);
        public override int GetHashCode() => _owner?.GetHashCode() ?? 0;
    }
}
