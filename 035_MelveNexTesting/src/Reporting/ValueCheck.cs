/*
 * Records one named check: actual value, expected value, and pass result.
 */
using System.Diagnostics.CodeAnalysis;

namespace MelveNex.Testing.Reporting
{
    internal class ValueCheck
    {
        public string Name;
        public string Value;
        public string ExpectedValue;
        public bool Passed;
    }
}
