/*
 * Wraps text in a rich-text link tag with a random 8-character alphanumeric id and ties that id to
 * an action: either a callback or opening a URL. Constructors taking a Label register with
 * UIToolkitUtilities at once, which also styles the label's current text. The others wait for
 * LateRegisterToLabel. ToString() must end up in the label's text for the id to receive link
 * events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Random = MelveNex.Core.PrimalRoutines.Random;

namespace MelveNex.Core.PrimalRoutines
{
    public class HyperLink
    {
        private const int IdSize = 8;

        private Label Label { get; set; }
        private string Id { get; }
        private string Text { get; }
        private Action Action { get; }

        public override string ToString()
        {
            return $"<link={Id}>{Text}</link>";
        }

        public HyperLink(Label label, string text, Action action)
        {
            Label = label;
            Id = Random.RandomAlphanumericString(IdSize);
            Text = text;
            Action = action;
            UIToolkitUtilities.RegisterHyperlinks(Label, new Dictionary<string, Action> { { Id, action } });
        }

        public HyperLink(Label label, string text, string url)
        {
            Label = label;
            Id = Random.RandomAlphanumericString(IdSize);
            Text = text;
            Action = () => Application.OpenURL(url);
            UIToolkitUtilities.RegisterHyperlinks(Label, new Dictionary<string, Action> { { Id, Action } });
        }

        public HyperLink(string text, Action action)
        {
            Id = Random.RandomAlphanumericString(IdSize);
            Text = text;
            Action = action;
        }

        public HyperLink(string text, string url)
        {
            Id = Random.RandomAlphanumericString(IdSize);
            Text = text;
            Action = () => Application.OpenURL(url);
        }

        /// <summary>
        /// Registers only this link's id; each call attaches another full set of callbacks to the
        /// label.
        /// </summary>
        public void LateRegisterToLabel(Label label)
        {
            Label = label;
            UIToolkitUtilities.RegisterHyperlinks(Label, new Dictionary<string, Action> { { Id, Action } });
        }

        /// <summary>
        /// Bolds and colors every link tag in the label's text, not only this one; Label must have
        /// been set first.
        /// </summary>
        public void LateApplyInitialStyle()
        {
            UIToolkitUtilities.ApplyInitialLinkStyle(Label);
        }
    }
}
