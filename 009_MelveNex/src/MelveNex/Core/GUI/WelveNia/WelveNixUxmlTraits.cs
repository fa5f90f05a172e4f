/*
 * Reads the welveNix-mod, control-hide-mode and transition start attributes from a UXML attribute
 * bag and writes them onto a WelveNixVisualElement. Subclasses call GrabWelveNixValuesFromUxml. It
 * first resolves the mod with GetMod and, only when that yields AlwaysOff, reads the same
 * attribute again with GetNegativeMod to find a mod written with a leading '!'.
 */
using System;
using MelveNex.Core.Data;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.GUI.WelveNia
{
    /// <summary>
    /// Reads the shared welveNix attributes from UXML into a WelveNixVisualElement.
    /// </summary>
    public class WelveNixUxmlTraits : VisualElement.UxmlTraits
    {
        private const string ModAttributeName = "welveNix-mod";

        private readonly UxmlEnumAttributeDescription<WelveNixMods> welveNixMod =
            new UxmlEnumAttributeDescription<WelveNixMods>
            {
                name = ModAttributeName,
                defaultValue = WelveNixMods.Undefined
            };

        private readonly UxmlEnumAttributeDescription<UIControlsHideType> controlHideMode =
            new UxmlEnumAttributeDescription<UIControlsHideType>
            {
                name = "control-hide-mode",
                defaultValue = UIControlsHideType.Hide
            };
        
        private readonly UxmlBoolAttributeDescription _toQuickBar = new()
        {
            name = "to-quick-bar",
            defaultValue = false
        };

        private readonly UxmlStringAttributeDescription _transitionStartsClosed = new()
        {
            name = "transition-element-starts-closed",
            defaultValue = ""
        };
        
        private readonly UxmlStringAttributeDescription _transitionStartsOpened = new()
        {
            name = "transition-element-starts-opened",
            defaultValue = ""
        };

        protected void GrabWelveNixValuesFromUxml(WelveNixVisualElement item, IUxmlAttributes bag,
            CreationContext cc)
        {
            item.WelveNixMods = GetMod(bag, cc);

            // With welveNix-mod="!X", where X is a member name, GetMod returns AlwaysOff,
            // GetNegativeMod parses X, and the element gets X with ApplyNegativeMod set. The
            // literal AlwaysOff stays AlwaysOff with the flag unset. An unparsable name is logged
            // once in each method and ends as AlwaysOff.
            if (item.WelveNixMods == WelveNixMods.AlwaysOff)
            {
                var negative = GetNegativeMod(bag, cc);
                if (negative != WelveNixMods.Undefined && negative != WelveNixMods.AlwaysOff)
                {
                    item.WelveNixMods = negative;
                    item.ApplyNegativeMod = true;
                }
            }

            item.ControlHideMode = controlHideMode.GetValueFromBag(bag, cc);
            var _ = _toQuickBar.GetValueFromBag(bag, cc);
            // Both transition strings default to empty when the attribute is absent.
            item._transitionElementStartsClosed = _transitionStartsClosed.GetValueFromBag(bag, cc);
            item._transitionElementStartsOpened = _transitionStartsOpened.GetValueFromBag(bag, cc);
        }

        private WelveNixMods GetMod(IUxmlAttributes bag, CreationContext cc)
        {
            // A missing attribute gives Undefined, which also skips the negative check in the
            // caller.
            if (!bag.TryGetAttributeValue(ModAttributeName, out var modName))
                return WelveNixMods.Undefined;

            if (modName.StartsWith("!"))
                return WelveNixMods.AlwaysOff;

            // This Enum.TryParse overload is case-sensitive and also accepts numeric strings.
            var found = Enum.TryParse(modName, out WelveNixMods result);
            if (!found)
                Debug.LogError($"Invalid welveNix-mod=\"{modName}\" encountered in UXML. Setting AlwaysOff.");
            return found ? result : WelveNixMods.AlwaysOff;
        }

        private WelveNixMods GetNegativeMod(IUxmlAttributes bag, CreationContext cc)
        {
            if (!bag.TryGetAttributeValue(ModAttributeName, out var modName))
                return WelveNixMods.Undefined;

            if (modName.Equals("AlwaysOff"))
                return WelveNixMods.AlwaysOff;

            if (!modName.StartsWith("!"))
            {
                Debug.LogError(
                    $"Invalid welveNix-mod=\"{modName}\" encountered in UXML when looking for negative mod. Setting AlwaysOff.");
                return WelveNixMods.AlwaysOff;
            }

            // The range drops only the leading '!' before parsing the rest as a member name.
            if (Enum.TryParse(modName[1..], out WelveNixMods result))
                return result;

            Debug.LogError(
                $"Invalid welveNix-mod=\"{modName}\" encountered in UXML when looking for negative mod. Setting AlwaysOff.");
            return WelveNixMods.AlwaysOff;
        }
    }
}
