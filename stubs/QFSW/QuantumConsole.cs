// Stand-in for QFSW's Quantum Console (QFSW.QC.QuantumConsole): the in-game console component the
// developer tools hold; it keeps the lines logged to it and whether it is shown.
using System.Collections.Generic;
using UnityEngine;

namespace QFSW.QC
{
    public class QuantumConsole : MonoBehaviour
    {
        readonly List<string> _log = new List<string>();

        public bool IsActive { get; private set; }
        public IReadOnlyList<string> Log => _log;

        public void Activate() => IsActive = true;
        public void Deactivate() => IsActive = false;
        public void LogToConsole(string line) => _log.Add(line);
        public void ClearConsole() => _log.Clear();
    }
}

namespace QFSW.QC.Actions
{
    /// <summary>Holds the namespace the program names in a using; none of its types are called.</summary>
    internal static class ActionsNamespace
    {
    }
}
