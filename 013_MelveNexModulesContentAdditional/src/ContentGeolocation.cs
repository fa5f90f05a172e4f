/*
 * Static helpers that attach modifiers to content metadata, remove them while refreshing the
 * shared modifier list the UI shows, and place a space's container according to a pivot modifier.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.GlobalAppState;
using JetBrains.Annotations;
using UnityEngine;
using static BrainFailProductions.PivotModderRuntime.PivotModderRuntime;
namespace MelveNex.Modules.ContentAdditionalData
{
    public static class ContentGeolocation
    {
        public static void AddModifierToContent(ModifierBase modifier, [CanBeNull] MelveNexContentBase content = null)
        {
            // When no content is passed, the modifier goes to whatever content GlobalSelector
            // currently holds as selected.
            if (content == null)
            {
                content = GlobalSelector.SelectedContent;
            }
          
            content.ContentMeta.AddModifier(modifier );
        }
        
        
        public static void RemoveModifer(ModifierBase modifier, ContentMeta contentMeta)
        {
            contentMeta.RemoveModifier(modifier);
           
            // Clearing first keeps the shared list from accumulating duplicates; it is refilled
            // with data modifiers followed by game-object modifiers.
            GlobalUIToolKitList.ModifiersPerContent.Clear();
            GlobalUIToolKitList.ModifiersPerContent.AddRange(contentMeta.DataModifiers);
            GlobalUIToolKitList.ModifiersPerContent.AddRange(contentMeta.GameObjectsModifiers);
            // The list view is rebuilt only after the shared list has been refilled.
            MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements.ModifiersList.Rebuild();
        }
        
      
        public static void ApplyPivotModifierToSpace(MelveNexSpace space,ModifierPivot pivotModifier)
        {
            // Negating the position offsets the contents: a pivot at (1, 0, 2) puts the container
            // at (-1, 0, -2).
            space.ContainerTransform.localPosition = -pivotModifier.Position;
        }
        
        public static void ApplyCurrentTransformToPivotTransform(MelveNexSpace space)
        {
            var position = space.Box.transform.position;
            // The pivot object is moved to the box's world position before the modifier is created
            // and registered.
            MovePivot(space.PivotGameObject,position);
            var modifierPivot = new ModifierPivot(space.Transform, "Pivot");
            AddModifierToContent(modifierPivot, space);
            space.ContentMeta.PivotModifier = modifierPivot;
        }
    }
}
