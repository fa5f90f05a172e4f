/*
 * Enum of callout shapes; Arrow is an alias sharing Pyramid's value 2.
 */
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;
// ReSharper disable All

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    public enum AnnotationsCalloutGeometry
    {
        Sphere,
        Cube,
        Pyramid,
        Arrow = Pyramid
    }
}
