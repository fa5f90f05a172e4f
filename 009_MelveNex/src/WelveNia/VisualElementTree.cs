/*
 * Three tree states; Unknown is zero, so an unset field reads as Unknown.
 */
using WelveNia;
using WelveNia.Container.ExpansionPanel;
using ElvaRix.Core.Schemas;
using UnityEngine;
using UnityEngine.UIElements;

namespace WelveNia
{
    public enum VisualElementTree
    {
        Unknown,
        Active,
        Inactive,
    }
}
