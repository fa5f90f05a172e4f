// Stand-in for Unity's link tag events (UnityEngine.UIElements.Experimental, UIElementsModule): pointer
// events on a <link> tag inside a text element, with the link's id and text.
namespace UnityEngine.UIElements.Experimental
{
    /// <summary>Pointer events on a &lt;link&gt; tag inside a text element.</summary>
    public abstract class PointerLinkTagEventBase<T> : PointerEventBase<T> where T : PointerLinkTagEventBase<T>, new()
    {
        public string linkID { get; set; }
        public string linkText { get; set; }
    }

    public sealed class PointerDownLinkTagEvent : PointerLinkTagEventBase<PointerDownLinkTagEvent> { }
    public sealed class PointerUpLinkTagEvent : PointerLinkTagEventBase<PointerUpLinkTagEvent> { }
    public sealed class PointerOverLinkTagEvent : PointerLinkTagEventBase<PointerOverLinkTagEvent> { }
    public sealed class PointerOutLinkTagEvent : PointerLinkTagEventBase<PointerOutLinkTagEvent> { }
    public sealed class PointerMoveLinkTagEvent : PointerLinkTagEventBase<PointerMoveLinkTagEvent> { }
}
