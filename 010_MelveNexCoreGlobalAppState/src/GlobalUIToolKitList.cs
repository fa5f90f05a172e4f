/*
 * Holds shared list instances that back UI lists: available data strings, users with space
 * permissions, subspaces, per-content annotations, probes and modifiers, per-project clipping
 * primitives and structural elements. The fields cannot be reassigned, so callers fill and clear
 * the same lists in place.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.RemoteContent;

namespace MelveNex.Core.GlobalAppState
{
    public static class GlobalUIToolKitList
    {
        public static readonly List<string> AvailableDataList = new();
        public static readonly List<SpacePermissionsClass> UsersWithAccessList = new();
        public static readonly List<AvailableProjectItem> SubspacesList = new();
        public static readonly List<MelveNexAnnotation> AnnotationsPerContentList = new();
        public static readonly List<MelveNexProbe> ProbesPerContentList = new();
        public static readonly List<MelveNexClippingPrimitive> ClippingPrimitivesPerProject = new();
        public static readonly List<ModifierBase> ModifiersPerContent = new();
        public static readonly List<StructuralElement> StructuralElementsList = new();
    }
}
