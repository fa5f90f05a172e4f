/*
 * Two-option enum: FirstAncestorContent, value 0 and so the default, or None.
 */
using Newtonsoft.Json;
using UnityEngine;
// ReSharper disable All

namespace MelveNex.Core.Data
{
    public enum DefaultContentSelection
    {
        FirstAncestorContent,
        None
    }
}
