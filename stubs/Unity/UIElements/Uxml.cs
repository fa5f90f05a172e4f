// Stand-in for Unity's UXML factories and traits (UnityEngine.UIElements.UxmlFactory<T, TTraits>,
// UxmlTraits, IUxmlAttributes, CreationContext, Uxml*AttributeDescription, UxmlChildElementDescription;
// UIElementsModule): a factory makes its element and lets its traits read the UXML attributes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.UIElements
{
    public interface IUxmlAttributes
    {
        bool TryGetAttributeValue(string attributeName, out string value);
    }

    /// <summary>The attributes of one UXML element.</summary>
    internal sealed class UxmlAttributeBag : IUxmlAttributes
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public bool TryGetAttributeValue(string attributeName, out string value) => Values.TryGetValue(attributeName, out value);
    }

    public struct CreationContext
    {
        public static readonly CreationContext Default = new CreationContext();
        public VisualElement target { get; internal set; }
        public VisualTreeAsset visualTreeAsset { get; internal set; }
    }

    public struct UxmlChildElementDescription
    {
        public UxmlChildElementDescription(Type t)
        {
            elementName = t.Name;
            elementNamespace = t.Namespace;
        }
        public string elementName { get; }
        public string elementNamespace { get; }
    }

    public interface IUxmlFactory
    {
        string uxmlName { get; }
        string uxmlNamespace { get; }
        string uxmlQualifiedName { get; }
        Type uxmlType { get; }
        VisualElement Create(IUxmlAttributes bag, CreationContext cc);
    }

    public abstract class UxmlTraits
    {
        public bool canHaveAnyAttribute { get; protected set; } = true;
        public virtual IEnumerable<UxmlChildElementDescription> uxmlChildElementsDescription
        {
            get { yield return new UxmlChildElementDescription(typeof(VisualElement)); }
        }
        public virtual void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc) { }
    }

    public class UxmlFactory<TCreatedType, TTraits> : IUxmlFactory
        where TCreatedType : VisualElement, new() where TTraits : UxmlTraits, new()
    {
        protected TTraits m_Traits = new TTraits();
        public virtual string uxmlName => typeof(TCreatedType).Name;
        public virtual string uxmlNamespace => typeof(TCreatedType).Namespace ?? string.Empty;
        public virtual string uxmlQualifiedName => string.IsNullOrEmpty(uxmlNamespace) ? uxmlName : uxmlNamespace + "." + uxmlName;
        public virtual Type uxmlType => typeof(TCreatedType);

        public virtual VisualElement Create(IUxmlAttributes bag, CreationContext cc)
        {
            var ve = new TCreatedType();
            m_Traits.Init(ve, bag, cc);
            return ve;
        }
    }

    public class UxmlFactory<TCreatedType> : UxmlFactory<TCreatedType, VisualElement.UxmlTraits> where TCreatedType : VisualElement, new()
    {
    }

    public abstract class UxmlAttributeDescription
    {
        public string name { get; set; }
        public string type { get; protected set; }
        public string typeNamespace { get; protected set; } = "http://www.w3.org/2001/XMLSchema";
        /// <summary>
        /// A bool that nothing here reads, and the lookup in TryGet uses only name; in Unity this
        /// holds a list of older attribute names that are looked up too.
        /// </summary>
        public bool obsoleteNames { get; set; }
        public abstract string defaultValueAsString { get; }

        /// <summary>The raw attribute value, when the bag holds it.</summary>
        protected bool TryGet(IUxmlAttributes bag, out string value)
        {
            value = null;
            return bag != null && name != null && bag.TryGetAttributeValue(name, out value);
        }
    }

    public abstract class TypedUxmlAttributeDescription<T> : UxmlAttributeDescription
    {
        public T defaultValue { get; set; }
        public override string defaultValueAsString => defaultValue?.ToString() ?? string.Empty;
        public abstract T GetValueFromBag(IUxmlAttributes bag, CreationContext cc);

        public bool TryGetValueFromBag(IUxmlAttributes bag, CreationContext cc, ref T value)
        {
            if (!TryGet(bag, out _)) return false;
            value = GetValueFromBag(bag, cc);
            return true;
        }

        protected T Read(IUxmlAttributes bag, Func<string, (bool ok, T value)> parse)
        {
            if (TryGet(bag, out var s))
            {
                var r = parse(s);
                if (r.ok) return r.value;
            }
            return defaultValue;
        }
    }

    public class UxmlStringAttributeDescription : TypedUxmlAttributeDescription<string>
    {
        public UxmlStringAttributeDescription() { type = "string"; defaultValue = string.Empty; }
        public override string GetValueFromBag(IUxmlAttributes bag, CreationContext cc) => Read(bag, s => (true, s));
    }

    public class UxmlBoolAttributeDescription : TypedUxmlAttributeDescription<bool>
    {
        public UxmlBoolAttributeDescription() { type = "boolean"; }
        public override bool GetValueFromBag(IUxmlAttributes bag, CreationContext cc) => Read(bag, s => (bool.TryParse(s, out var v), v));
    }

    public class UxmlIntAttributeDescription : TypedUxmlAttributeDescription<int>
    {
        public UxmlIntAttributeDescription() { type = "int"; }
        public override int GetValueFromBag(IUxmlAttributes bag, CreationContext cc)
            => Read(bag, s => (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v), v));
    }

    public class UxmlLongAttributeDescription : TypedUxmlAttributeDescription<long>
    {
        public UxmlLongAttributeDescription() { type = "long"; }
        public override long GetValueFromBag(IUxmlAttributes bag, CreationContext cc)
            => Read(bag, s => (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v), v));
    }

    public class UxmlFloatAttributeDescription : TypedUxmlAttributeDescription<float>
    {
        public UxmlFloatAttributeDescription() { type = "float"; }
        public override float GetValueFromBag(IUxmlAttributes bag, CreationContext cc)
            => Read(bag, s => (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v), v));
    }

    public class UxmlDoubleAttributeDescription : TypedUxmlAttributeDescription<double>
    {
        public UxmlDoubleAttributeDescription() { type = "double"; }
        public override double GetValueFromBag(IUxmlAttributes bag, CreationContext cc)
            => Read(bag, s => (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v), v));
    }

    public class UxmlEnumAttributeDescription<T> : TypedUxmlAttributeDescription<T> where T : struct, IConvertible
    {
        public UxmlEnumAttributeDescription() { type = "string"; }
        public override T GetValueFromBag(IUxmlAttributes bag, CreationContext cc)
            => Read(bag, s => (Enum.TryParse<T>(s, true, out var v), v));
    }

    public partial class VisualElement
    {
        public class UxmlFactory : UxmlFactory<VisualElement, UxmlTraits>
        {
        }

        /// <summary>Reads the attributes every element has: name, picking-mode, tooltip, focusable, tabindex.</summary>
        public class UxmlTraits : UnityEngine.UIElements.UxmlTraits
        {
            private readonly UxmlStringAttributeDescription _name = new UxmlStringAttributeDescription { name = "name" };
            private readonly UxmlStringAttributeDescription _viewDataKey = new UxmlStringAttributeDescription { name = "view-data-key" };
            private readonly UxmlEnumAttributeDescription<PickingMode> _pickingMode = new UxmlEnumAttributeDescription<PickingMode> { name = "picking-mode" };
            private readonly UxmlStringAttributeDescription _tooltip = new UxmlStringAttributeDescription { name = "tooltip" };
            private readonly UxmlIntAttributeDescription _tabIndex = new UxmlIntAttributeDescription { name = "tabindex" };
            private readonly UxmlBoolAttributeDescription _focusable = new UxmlBoolAttributeDescription { name = "focusable" };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                if (bag.TryGetAttributeValue("name", out _)) ve.name = _name.GetValueFromBag(bag, cc);
                if (bag.TryGetAttributeValue("view-data-key", out _)) ve.viewDataKey = _viewDataKey.GetValueFromBag(bag, cc);
                if (bag.TryGetAttributeValue("picking-mode", out _)) ve.pickingMode = _pickingMode.GetValueFromBag(bag, cc);
                if (bag.TryGetAttributeValue("tooltip", out _)) ve.tooltip = _tooltip.GetValueFromBag(bag, cc);
                if (bag.TryGetAttributeValue("tabindex", out _)) ve.tabIndex = _tabIndex.GetValueFromBag(bag, cc);
                if (bag.TryGetAttributeValue("focusable", out _)) ve.focusable = _focusable.GetValueFromBag(bag, cc);
            }
        }
    }
}
