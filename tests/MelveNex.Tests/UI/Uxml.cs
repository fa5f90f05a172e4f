using System;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Tests.UI
{
    /// <summary>
    /// Builds controls as the program does: from a UXML file, loaded with VisualTreeAsset.FromFile and cloned
    /// into a UIDocument's root, so they sit in a panel (fields send ChangeEvents only there). The document has
    /// its own PanelSettings, apart from the started program's.
    /// </summary>
    internal static class Uxml
    {
        private static UIDocument s_Document;

        public static TemplateContainer Clone(string elements)
        {
            Directory.CreateDirectory(TestData.Folder);
            var path = Path.Combine(TestData.Folder, "ui-" + Guid.NewGuid().ToString("N") + ".uxml");
            File.WriteAllText(path, "<ui:UXML xmlns:ui=\"UnityEngine.UIElements\">" + elements + "</ui:UXML>");
            var tree = VisualTreeAsset.FromFile(path).Instantiate();
            Document.rootVisualElement.Add(tree);
            return tree;
        }

        public static T Build<T>(string element) where T : VisualElement => Clone(element).Q<T>();

        private static UIDocument Document
        {
            get
            {
                if (s_Document == null)
                {
                    var panelSettings = ScriptableObject.CreateInstance<PanelSettings>();
                    panelSettings.name = "UI tests";
                    s_Document = new GameObject("UI tests").AddComponent<UIDocument>();
                    s_Document.panelSettings = panelSettings;
                }

                return s_Document;
            }
        }
    }
}
