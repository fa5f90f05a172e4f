/*
 * Extension helpers for UI Toolkit elements: switching display between Flex and None, and placing
 * a floating element beside a target. MoveNextTo tries a fixed set of candidate offsets around the
 * target and keeps those whose box fits inside the panel root. It picks the one whose center is
 * nearest the root's center and moves the element there by writing inline left and top styles.
 * Absolute positions are summed layout positions up the parent chain, with translate also added
 * for the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Modules.Guides
{
    public static class VisualElementHelpers
    {
        internal static bool IsDisplayed(this VisualElement element)
        {
            // Reads the inline style rather than the resolved one, so only a display set to Flex
            // through style counts as displayed.
            return element.style.display == DisplayStyle.Flex;
        }

        internal static void SetDisplayed(this VisualElement element, bool displayed)
        {
            element.style.display = displayed ? DisplayStyle.Flex: DisplayStyle.None;
        }

        /// <summary>
        /// Forces absolute positioning on the container, then measures its first child but writes
        /// the movement onto the container itself. Returns false when the container has no
        /// children.
        /// </summary>
        internal static bool MoveNextTo(this TemplateContainer container, VisualElement target, float spacing = 7)
        {
            if (container.style.position != Position.Absolute)
            {
                container.style.position = Position.Absolute;
            }
            return MoveNextTo(container.Children().FirstOrDefault(), target, container, spacing);
        }

        /// <summary>
        /// Returns true only when some candidate fits and differs from the current position;
        /// elementToModify receives the style change and defaults to element.
        /// </summary>
        private static bool MoveNextTo(VisualElement element, VisualElement target, VisualElement elementToModify = null, float spacing = 7)
        {
            if (element == null)
            {
                return false;
            }
            elementToModify ??= element;
            
            // Outer sizes are width or height plus margins and padding on both sides; they feed
            // both the candidate offsets and the bounds checks.
            var targetOuterWidth = OuterWidth(target);
            var targetOuterHeight = OuterHeight(target);
            
            var elementOuterWidth = OuterWidth(element);
            var elementOuterHeight = OuterHeight(element);
            
            // Container location is relative to target, such that container should be shifted by (x,y) to target
            var containerShiftFromTargetFuncs = new Dictionary<Alignment, Func<Vector2>>
            {
                // Center, expressed as shifting the container from the top left corner of the target to the
                // top left corner of the center
                {
                    Alignment.CenterIfTargetIsEmpty,
                    ()=> !(target.layout.width > 1) ? 
                        new Vector2(-elementOuterWidth / 2, -elementOuterHeight / 2)
                        : new Vector2(float.NegativeInfinity, float.NegativeInfinity)
                },
                { Alignment.TopLeft, ()=> new Vector2(0, -elementOuterHeight - spacing) },
                { Alignment.TopRight, () => new Vector2(targetOuterWidth - elementOuterWidth, -elementOuterHeight - spacing) },
                { Alignment.BottomLeft, () => new Vector2(0, targetOuterHeight + spacing) },
                { Alignment.BottomRight, () => new Vector2(targetOuterWidth - elementOuterWidth, targetOuterHeight + spacing) },
                { Alignment.LeftTop, () => new Vector2(-elementOuterWidth - spacing, 0) },
                { Alignment.LeftBottom, () => new Vector2(-elementOuterWidth - spacing, targetOuterHeight - elementOuterHeight) },
                { Alignment.RightTop, () => new Vector2(targetOuterWidth + spacing, 0) },
                { Alignment.RightBottom, () => new Vector2(targetOuterWidth + spacing, targetOuterHeight - elementOuterHeight) },
            };
            
            // Absolute top-left of the target: summed layout positions plus summed translates up
            // to the root.
            var targetPosition = TotalPosition(target) + TotalTranslate(target);
            // Every candidate is evaluated here. The center candidate yields negative infinity for
            // targets wider than 1, which fails the x >= 0 check and drops it.
            var validContainerShifts = containerShiftFromTargetFuncs.Values
                .Select(containerShiftFromTargetFunc => containerShiftFromTargetFunc.Invoke())
                .Where(potentialShift => PotentialPositionIsValid(element, targetPosition + potentialShift))
                .ToList();
            
            var root = target.panel.visualTree;
            // Example: root 1000x800, target at (100,100) sized 200x50, element 150x80, spacing 7.
            // RightTop places the element at (307,100) with center (382,140), about 285.5 from
            // (500,400). That beats BottomRight at (150,157), about 341.8 away, while LeftTop and
            // LeftBottom fall off-screen.
            var spaceCenter = new Vector2(root.resolvedStyle.width / 2, root.resolvedStyle.height / 2);

            Vector2? bestPositionShift = null;
            var closestDistanceFromCenter = float.MaxValue;
            foreach (var validShift in validContainerShifts)
            {
                var containerCenter = targetPosition + validShift + 
                                      new Vector2(elementOuterWidth / 2, elementOuterHeight / 2);
                var distanceFromMiddleOfScreen = Vector2.Distance(containerCenter, spaceCenter);
                // Requires a strict improvement, so on a tie the candidate enumerated first is
                // kept.
                if (distanceFromMiddleOfScreen >= closestDistanceFromCenter - float.Epsilon)
                {
                    continue;
                }
                closestDistanceFromCenter = distanceFromMiddleOfScreen;
                bestPositionShift = validShift;
            }

            if (!bestPositionShift.HasValue)
            {
                return false;
            }

            // Delta from elementToModify's summed layout position to the chosen spot;
            // elementToModify's own translate is not included.
            var movement = targetPosition + bestPositionShift.Value - TotalPosition(elementToModify);
            
            // Already in place: no style change, and false tells callers nothing moved.
            if (movement.magnitude < float.Epsilon)
            {
                return false;
            }

            // Adds the delta to the currently resolved offsets and writes them back as inline
            // styles.
            elementToModify.style.left = elementToModify.resolvedStyle.left + movement.x;
            elementToModify.style.top = elementToModify.resolvedStyle.top + movement.y;
            return true;
        }

        private static float OuterWidth(VisualElement element)
        {
            return element.resolvedStyle.width
                   + element.resolvedStyle.marginLeft
                   + element.resolvedStyle.marginRight
                   + element.resolvedStyle.paddingLeft
                   + element.resolvedStyle.paddingRight;
        }
        
        private static float OuterHeight(VisualElement element)
        {
            return element.resolvedStyle.height
                   + element.resolvedStyle.marginTop
                   + element.resolvedStyle.marginBottom
                   + element.resolvedStyle.paddingTop
                   + element.resolvedStyle.paddingBottom;
        }

        /// <summary>
        /// Adds each layout.position from the element up through every parent, giving a position in
        /// root coordinates.
        /// </summary>
        private static Vector2 TotalPosition(VisualElement element)
        {
            var totalPosition = Vector2.zero;
            while (element != null)
            {
                totalPosition += element.layout.position;
                element = element.parent;
            }
            return totalPosition;
        }

        /// <summary>
        /// Adds each ancestor's resolved translate, cast to Vector2 so any z component is dropped.
        /// </summary>
        private static Vector2 TotalTranslate(VisualElement element)
        {
            var totalTranslate = Vector2.zero;
            while (element != null)
            {
                totalTranslate += (Vector2)element.resolvedStyle.translate;
                element = element.parent;
            }
            return totalTranslate;
        }

        /// <summary>
        /// Valid only when the element's whole outer box lies within the root visual tree's
        /// resolved width and height.
        /// </summary>
        private static bool PotentialPositionIsValid(VisualElement element, Vector2 position)
        {
            var rootVisualTree = element.panel.visualTree;
            return position.x >= 0
                && position.x + OuterWidth(element) <= rootVisualTree.resolvedStyle.width
                && position.y >= 0
                && position.y + OuterHeight(element) <= rootVisualTree.resolvedStyle.height;
        }

        /// <summary>
        /// The first word is the side of the target and the second is the edge aligned with it,
        /// e.g. TopLeft sits above with left edges aligned and LeftTop sits left with top edges
        /// aligned.
        /// </summary>
        internal enum Alignment
        {
            CenterIfTargetIsEmpty,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight,
            LeftTop,
            LeftBottom,
            RightTop,
            RightBottom
        }
    }
}
