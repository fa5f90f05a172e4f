/*
 * Serializable holder for one material field, editable in Unity's inspector.
 */
using System;
using UnityEngine;

namespace MelveNex.UI.MixedReality.Panel
{
    [Serializable]
    public class MixedRealityGUIPanelTemplates
    {
        public Material commonGUIMaterialTemplate;
    }
}
