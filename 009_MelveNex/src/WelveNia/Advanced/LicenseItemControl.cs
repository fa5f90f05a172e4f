/*
 * Renders one row of a license table: a right-aligned item label, then three fixed-width icon
 * columns showing whether the license adds the item, whether the role removes it and whether it is
 * applied. CreateHeaderRow builds the matching title row. The three current flag sets come from
 * static reader delegates injected once for all rows. A bound row polls them on a repeating
 * schedule and shows or hides each icon. Every constructed row is recorded in a shared static
 * list, and the list's size at construction time decides the row's alternating background.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Advanced
{
    public class LicenseItemControl : WelveNixVisualElement
    {
        private Label _itemLabel;
        private VisualElement _licenseStatus;
        private VisualElement _licenseStatusIcon1;

        /// <summary>
        /// Rounds 32f up, giving 32 pixels for both the width and height of each status icon.
        /// </summary>
        public static int AddsOrRemovesIconSize => Mathf.CeilToInt(32f);
        public const int RowHeight = 40;
        public const int ColumnWidth = 100;
        public override VisualElement contentContainer
        {
            get;
        }

        /// <summary>
        /// Every instance is appended in its constructor; the count this reaches decides the stripe
        /// colour in ConstructControl.
        /// </summary>
        private static readonly List<LicenseItemControl> AllInstances = new();
        private VisualElement _roleStatusIcon1;
        private VisualElement _appliedIcon;

        public const int ScheduleFrequency = 1000;

        private static readonly StyleColor ClearColor = new StyleColor(Color.clear);
        private static readonly StyleColor TranslucentColor = new StyleColor(new Color(0,0,0, 0.5f));

        /// <summary>
        /// Registers the row before building it, so ConstructControl sees a count that already
        /// includes this row. The result goes into hierarchy directly because Add goes through
        /// contentContainer, which this class overrides.
        /// </summary>
        public LicenseItemControl()
        {
            AllInstances.Add(this);
            var topLevelElement = ConstructControl();
            this.hierarchy.Add(topLevelElement);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the label and icons exist before BindToData
        /// writes to them.
        /// </summary>
        public LicenseItemControl(WelveNixMods itemToBind):this()
        {
            BindToData(itemToBind);
        }

        private static Func<WelveNixMods> _getLicenseMods;
        private static Func<WelveNixMods> _getRoleMods;
        private static Func<WelveNixMods> _getAppliedMods;

        /// <summary>
        /// Shared by all rows. It must be called before any bound row's first scheduled check,
        /// since UpdateChecks invokes all three delegates directly.
        /// </summary>
        public static void InjectLicenseReadersForBinding(Func<WelveNixMods> getLicenseMods, Func<WelveNixMods> getRoleMods, Func<WelveNixMods> getAppliedMods)
        {
            _getLicenseMods = getLicenseMods;
            _getRoleMods = getRoleMods;
            _getAppliedMods = getAppliedMods;
        }
        
        /// <summary>
        /// Sets the label text once, then repeats UpdateChecks every ScheduleFrequency milliseconds
        /// (once per second), so icon changes can lag the data by up to that interval.
        /// </summary>
        private void BindToData(WelveNixMods itemToBind)
        {
            _itemLabel.text = itemToBind.ToLicenseItemString();

            schedule
                .Execute(() => UpdateChecks(itemToBind))
                .Every(ScheduleFrequency);
        }
        
        /// <summary>
        /// Reads the three current flag sets and shows each icon only when its set has the bound
        /// item's flag. Using Hidden instead of a display change keeps each column's space, so
        /// columns stay aligned across rows.
        /// </summary>
        private void UpdateChecks(WelveNixMods itemToBind)
        {
            _licenseStatusIcon1.style.visibility = _getLicenseMods().HasFlag(itemToBind)
                ? Visibility.Visible
                : Visibility.Hidden;
            
            _roleStatusIcon1.style.visibility = _getRoleMods().HasFlag(itemToBind)
                ? Visibility.Visible
                : Visibility.Hidden;
            
            _appliedIcon.style.visibility = _getAppliedMods().HasFlag(itemToBind)
                ? Visibility.Visible
                : Visibility.Hidden;
        }

        private VisualElement ConstructControl()
        {
            var topLevelElement = new VisualElement()
            {
                style =
                {
                    flexGrow = 1,
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.Center,
                    alignItems = Align.Center,
                }
            };
            // Stripes rows by instance count: the first row ever built sees a count of 1 and gets
            // translucent black, the second sees 2 and stays clear, and so on. The count is
            // global, so stripes follow creation order, not position within any one table.
            topLevelElement.style.backgroundColor = AllInstances.Count % 2 == 0 ? ClearColor : TranslucentColor;
            topLevelElement.style.height = RowHeight;

            // Width ColumnWidth and right alignment match the first header label from
            // CreateHeaderRow.
            _itemLabel = new Label()
            {
                tabIndex = -1,
                text = "Item1",
                displayTooltipWhenElided = true,
                style =
                {
                    flexGrow = 0,
                    backgroundColor = ClearColor,
                    width = ColumnWidth,
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.Center,
                    unityTextAlign = TextAnchor.MiddleRight
                }
            };
            topLevelElement.Add(_itemLabel);

            _licenseStatus = new VisualElement()
            {
                style = 
                {
                    flexGrow = 0, 
                    backgroundColor = ClearColor,
                    width = ColumnWidth,
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.Center,
                }
            };
            // Each icon starts hidden until the first scheduled check decides its visibility.
            _licenseStatusIcon1 = new VisualElement()
            {
                style =
                {
                    width = AddsOrRemovesIconSize,
                    height = AddsOrRemovesIconSize,
                    backgroundImage = MelveNexLoader.Addressable<Texture2D>("icons-white/check.png"),
                    unityBackgroundImageTintColor = WelveNixColors.Green,
                    visibility = Visibility.Hidden
                }
            };
            _licenseStatus.Add(_licenseStatusIcon1);
            
            var roleStatus = new VisualElement()
            {
                style = 
                {
                    flexGrow = 0, 
                    backgroundColor = ClearColor,
                    width = ColumnWidth,
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.Center,
                }
            };
            _roleStatusIcon1 = new VisualElement()
            {
                style =
                {
                    width = AddsOrRemovesIconSize,
                    height = AddsOrRemovesIconSize,
                    backgroundImage = MelveNexLoader.Addressable<Texture2D>("icons-white/shield-off.png"),
                    unityBackgroundImageTintColor = WelveNixColors.Red,
                    visibility = Visibility.Hidden
                }
            };
            roleStatus.Add(_roleStatusIcon1);
            
            var appliedStatus = new VisualElement()
            {
                style = 
                {
                    flexGrow = 0, 
                    backgroundColor = ClearColor,
                    width = ColumnWidth,
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.Center,
                }
            };
            _appliedIcon = new VisualElement()
            {
                style =
                {
                    width = AddsOrRemovesIconSize,
                    height = AddsOrRemovesIconSize,
                    backgroundImage = MelveNexLoader.Addressable<Texture2D>("icons-white/check-circle.png"),
                    visibility = Visibility.Hidden
                }
            };
            appliedStatus.Add(_appliedIcon);

            // Column order here must match the header titles: adds, removes, applied.
            topLevelElement.Add(_licenseStatus);
            topLevelElement.Add(roleStatus);
            topLevelElement.Add(appliedStatus);
            
            return topLevelElement;
        }
        
        public static VisualElement CreateHeaderRow()
        {
            // Four titles for the four columns each row builds, in the same order.
            var labels = new[] { "License Item", "License Adds", "Role Removes", "Applied"};
            var topLevelElement = new VisualElement()
            {
                style =
                {
                    flexGrow = 1,
                    flexDirection = FlexDirection.Row,
                    justifyContent = Justify.Center,
                    alignItems = Align.Center,
                    height = RowHeight
                }
            };
            
            for (var i = 0; i < labels.Length; i++)
            {
                var label = new Label(labels[i])
                {
                    style =
                    {
                        flexGrow = 0,
                        width = ColumnWidth,
                        unityTextAlign = i == 0 ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter,
                    }
                };
                topLevelElement.Add(label);
            }
            return topLevelElement;
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<LicenseItemControl, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
