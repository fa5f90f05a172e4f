/*
 * Holds the running guide's shared state: the active step, which also decides whether a guide is
 * active, and flags for beginning, ending and restarting.
 */
using System.Linq;
using System.Threading;
using MelveNex.Core.Data.GUI;

namespace MelveNex.Modules.Guides
{
    internal static class GuideState
    {
        internal static bool IsActive => ActiveStep != null;
        internal static bool Beginning;
        internal static bool Ending;
        internal static bool Restarting;

        /// <summary>
        /// Both lookups read ActiveStep, so they need an active step; each yields null at the last
        /// step of its section or the last section.
        /// </summary>
        internal static GuideStep NextStep =>
            ActiveStep != ActiveStep.Section.Steps.Last()
                ? ActiveStep.Section.Steps.ToArray()[ActiveStep.Index + 1]
                : null;

        internal static GuideSection NextSection =>
            ActiveStep.Section != ActiveStep.Section.Guide.Sections.Last()
                ? ActiveStep.Section.Guide.Sections.ToArray()[ActiveStep.Section.Index + 1]
                : null;

        internal static GuideStep ActiveStep;

        internal static CancellationTokenSource DoneCancelTokenSource;
    }
}
