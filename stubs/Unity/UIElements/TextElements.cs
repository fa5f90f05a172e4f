// Stand-in for Unity's UnityEngine.UIElements.BindableElement, TextElement, Label and Button
// (UIElementsModule): text is kept; a pointer pressed or released on a <link> tag of the text sends the link
// tag event; a Button's Clickable fires clicked.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UIElements.Experimental;

namespace UnityEngine.UIElements
{
    public class BindableElement : VisualElement
    {
        public string bindingPath { get; set; }
    }

    public class TextElement : BindableElement, INotifyValueChanged<string>
    {
        private string _text = string.Empty;

        public TextElement()
        {
            AddToClassList("unity-text-element");
            RegisterCallback<PointerDownEvent>(e => SendLinkEvent(PointerDownLinkTagEvent.GetPooled(e), e));
            RegisterCallback<PointerUpEvent>(e => SendLinkEvent(PointerUpLinkTagEvent.GetPooled(e), e));
        }

        /// <summary>Sends the link tag event when the pointer is on a link of this element's own text.</summary>
        private void SendLinkEvent<T>(PointerLinkTagEventBase<T> linkEvent, IPointerEvent pointer) where T : PointerLinkTagEventBase<T>, new()
        {
            using (linkEvent)
            {
                var link = enableRichText && ((EventBase)pointer).target == this ? LinkAt(WorldToLocal(pointer.position)) : null;
                if (link == null) return;
                (linkEvent.linkID, linkEvent.linkText) = link.Value;
                linkEvent.target = this;
                SendEvent(linkEvent);
            }
        }

        /// <summary>
        /// The id and shown text of the link at a point: with no glyph layout, the shown characters (the text
        /// without its tags) are spread over the element's width, one after another.
        /// </summary>
        private (string id, string text)? LinkAt(Vector2 local)
        {
            var links = new List<(string id, string text)>();
            var at = new List<int>();
            int current = -1;
            foreach (Match m in Regex.Matches(_text, "<link=\"?([^\">]*)\"?[^>]*>|</link>|<[^>]*>|[^<]+|<"))
            {
                if (m.Value.StartsWith("<link="))
                {
                    links.Add((m.Groups[1].Value, ""));
                    current = links.Count - 1;
                }
                else if (m.Value == "</link>") current = -1;
                else if (m.Value == "<" || !m.Value.StartsWith("<"))
                {
                    for (int i = 0; i < m.Length; i++) at.Add(current);
                    if (current >= 0) links[current] = (links[current].id, links[current].text + m.Value);
                }
            }
            int link = at.Count == 0 || layout.width <= 0 ? -1 : at[Math.Clamp((int)(local.x / layout.width * at.Count), 0, at.Count - 1)];
            return link < 0 ? ((string, string)?)null : links[link];
        }

        public virtual string text
        {
            get => _text;
            set => ((INotifyValueChanged<string>)this).value = value;
        }

        public bool enableRichText { get; set; } = true;
        public bool displayTooltipWhenElided { get; set; } = true;
        public bool parseEscapeSequences { get; set; }
        /// <summary>
        /// Always false in this stub, so displayTooltipWhenElided has no effect; Unity reports true
        /// while the shown text is cut short with an ellipsis.
        /// </summary>
        public bool isElided => false;

        string INotifyValueChanged<string>.value
        {
            get => _text;
            set
            {
                value ??= string.Empty;
                if (_text == value) return;
                if (panel != null)
                {
                    using (var e = ChangeEvent<string>.GetPooled(_text, value))
                    {
                        e.target = this;
                        _text = value;
                        SendEvent(e);
                    }
                }
                else
                {
                    _text = value;
                }
            }
        }

        public void SetValueWithoutNotify(string newValue) => _text = newValue ?? string.Empty;

        /// <summary>A rough text size: 8 px per character, one 20 px line per line of text.</summary>
        public Vector2 MeasureTextSize(string textToMeasure, float width, MeasureMode widthMode, float height, MeasureMode heightMode)
        {
            // The width, height and both measure modes are ignored here; Unity measures with the
            // element's font and honors them.
            var lines = (textToMeasure ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Math.Max(longest, l.Length);
            return new Vector2(longest * 8f, lines.Length * 20f);
        }

        public enum MeasureMode { Undefined, Exactly, AtMost }
    }

    public class Label : TextElement
    {
        public Label() : this(string.Empty) { }

        public Label(string text)
        {
            AddToClassList("unity-label");
            this.text = text;
        }
    }

    public class Button : TextElement
    {
        private Clickable _clickable;

        public Button() : this(null) { }

        public Button(Action clickEvent)
        {
            AddToClassList("unity-button");
            focusable = true;
            clickable = new Clickable(clickEvent);
        }

        public Clickable clickable
        {
            get => _clickable;
            set
            {
                if (_clickable != null && _clickable.target == this) this.RemoveManipulator(_clickable);
                _clickable = value;
                if (_clickable != null) this.AddManipulator(_clickable);
            }
        }

        public event Action clicked
        {
            add
            {
                if (_clickable == null) clickable = new Clickable(value); else _clickable.clicked += value;
            }
            remove
            {
                if (_clickable != null) _clickable.clicked -= value;
            }
        }

        public Texture2D iconImage { get; set; }
    }
}
