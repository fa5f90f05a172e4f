/*
 * Keeps four process-wide static lists, of annotations, annotation blocks, probes and probe
 * blocks, that any code can add to or clear.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.MelveNexContent.Blocks;

namespace MelveNex.AppState {
	public static class Queues {
		/// <summary>
		/// Readonly fixes only the list reference; the contents stay mutable, are shared by all
		/// callers, and have no locking.
		/// </summary>
		public static readonly List<MelveNexAnnotation> AnnotationsToUpdateUI = new List<MelveNexAnnotation>();
		public static readonly List<AnnotationBaseBlock> AnnotationsBlocksToUpdateInspector = new List<AnnotationBaseBlock>();
		public static readonly List<MelveNexProbe> ProbesToUpdateUI = new List<MelveNexProbe>();
		public static readonly List<ProbeBaseBlock> ProbesBlocksToUpdateInspector = new List<ProbeBaseBlock>();
	}
}
