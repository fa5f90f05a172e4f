using System.Threading.Tasks;
using UnityEngine;

namespace MelveNex.Testing.Reporting
{
    /// <summary>
    /// One run of a named test: its checks go into a report named after the test and compared with
    /// that test's accepted results; Finalize writes the report.
    /// </summary>
    public class WelveNixTest
    {
        private readonly TestReport _report = new TestReport();

        public WelveNixTest(string name)
        {
            _report.LoadAccepted(name);
            _report.InsertSection(name);
        }

        public Task InsertScreenshotCheck(string name)
        {
            return _report.InsertScreenshotCheck(name);
        }

        /// <summary>
        /// Passes when the condition is true.
        /// </summary>
        public Task InsertValueCheck(bool condition, string name)
        {
            _report.InsertValueCheck(condition, true, name);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Passes when the value matches the test's accepted value of that name.
        /// </summary>
        public Task InsertValueCheck<T>(T value, string name)
        {
            _report.InsertAcceptedValueCheck(value, name);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes the report; with logFailures a failed check is logged as an error naming the
        /// report file.
        /// </summary>
        public async Task Finalize(bool logFailures)
        {
            await _report.Write();

            if (logFailures && !_report.AllChecksPassed())
            {
                Debug.LogError("At least one check failed. See " + _report.LocalReportFilePath);
            }
        }
    }
}
