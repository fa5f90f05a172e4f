/*
 * Holds one shared public constant, 10, for control binding updates.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace WelveNia
{
    public static class BindingHelpers
    {
        public const int ControlBindingUpdateFrequency = 10;
    }
}
