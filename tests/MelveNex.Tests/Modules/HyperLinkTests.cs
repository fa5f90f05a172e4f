using MelveNex.Core.Data;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.AutoUpdate;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.UIElements.Experimental;
using Xunit;

namespace MelveNex.Tests.Modules
{
    /// <summary>
    /// Links that open a web page: a hyperlink in a label's text (as Liquidpedia writes them), and
    /// the downloads page the auto-update opens when the server says the app is too old (019).
    /// </summary>
    public class HyperLinkTests
    {
        [Fact]
        public void PressingAndReleasingALinkOpensItsUrl()
        {
            _ = TestData.Folder;
            var label = new Label();
            var link = new HyperLink(label, "Docs", "https://documentation.example/links");
            label.text = "See " + link;
            string id = link.ToString().Substring("<link=".Length, 8);

            Send(label, PointerDownLinkTagEvent.GetPooled(), id);
            Send(label, PointerUpLinkTagEvent.GetPooled(), id);

            Assert.Equal("https://documentation.example/links", Application.LastOpenedURL);
        }

        [Fact]
        public void AnOutdatedAppOpensTheDownloadsPage()
        {
            // The message to the user goes to the started program's log.
            ModulesProgram.Frames(1);

            AutoUpdateInterface.UpdateApp("99.0");

            Assert.Equal(ExternalPublicLinks.Downloads, Application.LastOpenedURL);
        }

        private static void Send<T>(Label label, T evt, string linkId) where T : PointerLinkTagEventBase<T>, new()
        {
            evt.linkID = linkId;
            evt.target = label;
            label.SendEvent(evt);
        }
    }
}
