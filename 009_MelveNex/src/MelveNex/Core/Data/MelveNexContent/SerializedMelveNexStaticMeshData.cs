/*
 * Plain struct bundling the pieces of stored static mesh data: a body stream, a texture stream,
 * the header as a JSON string, an IsMaster flag and a resource id. As a struct it is copied on
 * assignment, but copies still share the same MemoryStream objects. Reading, seeking or disposing
 * a stream through one copy therefore affects every copy.
 */
using System;
using System.IO;
using MelveNex.Core.Data.MelveNexContent.Bricks;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.MelveNexContent.Stratigraphy;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.Data.Selections;
using MelveNex.Core.General.Bricks.GemPr;
using MelveNex.Core.General.Probes;
using MelveNex.Core.General.Stratifraphies;
using MelveNex.Core.IO.Spec;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.PrimalRoutines.Listing;
using MelveNex.Core.PrimalRoutines.Loading;
using MelveNex.Core.Scene.Containers;
using MelveNex.Core.Scene.VisualContent;
using MelveNex.Core.Scene.VisualContent.Probes;
using Microsoft.MixedReality.Toolkit.Utilities;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using Utilities;
using Utilities.DataTypes;
using BoundingBox = Utilities.DataTypes.BoundingBox;
using Object = UnityEngine.Object;

namespace MelveNex.Core.Data.MelveNexContent
{
    public struct SerializedMelveNexStaticMeshData
    {
        public MemoryStream WelveNixBody;
        public MemoryStream WelveNixTexture;
        public string WelveNixHeaderJson;
        public bool IsMaster;
        public string ResourceId;
    }
}
