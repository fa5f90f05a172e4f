using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelveNex.Testing.Helpers;
using Newtonsoft.Json;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace MelveNex.Testing.Reporting
{
    /// <summary>
    /// A markdown report of one test: sections, text and checks in the order inserted. Screenshot
    /// checks compare the perceptual hash of the screen with the accepted hash of the same name
    /// that ImageHasherUpdater keeps in the test's data folder; a screenshot without an accepted
    /// hash fails. The report and its screenshots are written under the persistent data folder.
    /// </summary>
    public class TestReport
    {
        /// <summary>
        /// Least perceptual-hash similarity, in percent, for a screenshot to match its accepted
        /// one.
        /// </summary>
        private const float AcceptedImageSimilarity = 95f;

        private const string ImageCheckPrefix = "ImageCheck-";
        private const string ValueCheckPrefix = "ValueCheck-";

        private readonly StringBuilder _text = new StringBuilder();
        private readonly List<ValueCheck> _checks = new List<ValueCheck>();
        private Dictionary<string, string> _accepted = new Dictionary<string, string>();
        private string _testName = "TestReport";

        private string LocalReportDirectory =>
            Path.Combine(Application.persistentDataPath, "TestReports", _testName);

        public string LocalReportFilePath => Path.Combine(LocalReportDirectory, _testName + ".md");

        /// <summary>
        /// Names the report after the test and reads the test's accepted results (image hashes and
        /// values by check name) from InputDataPath/testName/TestImageHashes-testName.json.
        /// </summary>
        public void LoadAccepted(string testName)
        {
            _testName = testName;
            _accepted = new Dictionary<string, string>();

            string acceptedHashesFile = Path.Combine(WelveNixTestConfig.Instance.InputDataPath, testName,
                "TestImageHashes-" + testName + ".json");
            if (!File.Exists(acceptedHashesFile))
            {
                Debug.LogWarning($"No accepted image hashes found at {acceptedHashesFile}.");
                return;
            }

            _accepted = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(acceptedHashesFile))
                        ?? new Dictionary<string, string>();
        }

        public void InsertSection(string title)
        {
            _text.AppendLine("# " + title).AppendLine();
        }

        public void InsertSubsection(string title)
        {
            _text.AppendLine("## " + title).AppendLine();
        }

        public void InsertSubsubsection(string title)
        {
            _text.AppendLine("### " + title).AppendLine();
        }

        public void InsertText(string text)
        {
            _text.AppendLine(text).AppendLine();
        }

        /// <summary>
        /// Passes when the value equals the expected one; unnamed checks are numbered.
        /// </summary>
        public void InsertValueCheck<T>(T value, T expected, string name = null)
        {
            AddCheck(new ValueCheck
            {
                Name = name ?? ValueCheckPrefix + _checks.Count,
                Value = value?.ToString(),
                ExpectedValue = expected?.ToString(),
                Passed = EqualityComparer<T>.Default.Equals(value, expected)
            });
        }

        /// <summary>
        /// Passes when the value's text equals the accepted value "ValueCheck-name"; a value
        /// without an accepted one fails.
        /// </summary>
        public void InsertAcceptedValueCheck<T>(T value, string name)
        {
            var check = new ValueCheck
            {
                Name = ValueCheckPrefix + name,
                Value = value?.ToString()
            };
            if (_accepted.TryGetValue(check.Name, out string accepted))
            {
                check.ExpectedValue = accepted;
                check.Passed = check.Value == accepted;
            }

            AddCheck(check);
        }

        /// <summary>
        /// Captures the screen, saves it next to the report as name.png and compares its hash with
        /// the accepted hash "ImageCheck-name".
        /// </summary>
        public async Task InsertScreenshotCheck(string name)
        {
            Image<Rgba32> image = await Screenshots.CaptureScreenshotAsImage();

            Directory.CreateDirectory(LocalReportDirectory);
            string fileName = name + ".png";
            await Screenshots.Save(Path.Combine(LocalReportDirectory, fileName), image);

            ImageHash hash = Screenshots.Hash(image);
            var check = new ValueCheck
            {
                Name = ImageCheckPrefix + name,
                Value = hash.pHash.ToString()
            };
            if (_accepted.TryGetValue(check.Name, out string accepted) && ulong.TryParse(accepted, out ulong acceptedPHash))
            {
                check.ExpectedValue = accepted;
                ImageHashSimilarity similarity = Screenshots.Compare(hash, new ImageHash { pHash = acceptedPHash });
                check.Passed = similarity.pHashSimilarity >= AcceptedImageSimilarity;
            }

            _text.AppendLine($"![{name}](<{fileName}>)").AppendLine();
            AddCheck(check);
        }

        public bool AllChecksPassed()
        {
            return _checks.All(check => check.Passed);
        }

        /// <summary>
        /// Writes the report with a summary of passed checks at the top.
        /// </summary>
        public async Task Write()
        {
            Directory.CreateDirectory(LocalReportDirectory);

            int passed = _checks.Count(check => check.Passed);
            string summary = $"**{passed} of {_checks.Count} checks passed.**";
            string content = (AllChecksPassed() ? Markdown.GreenText(summary) : Markdown.RedText(summary))
                             + "\n\n" + _text;

            await File.WriteAllTextAsync(LocalReportFilePath, content);
        }

        private void AddCheck(ValueCheck check)
        {
            _checks.Add(check);

            string expected = check.ExpectedValue ?? "no accepted value";
            string line = $"{check.Name}: {check.Value} (expected {expected})";
            _text.AppendLine(check.Passed ? Markdown.GreenText("PASSED " + line) : Markdown.RedText("FAILED " + line))
                .AppendLine();
        }
    }
}
