/*
 * Builds the context dropdowns for annotation blocks: a more-options menu to delete or move a
 * block, and a list for choosing which attribute a sensor block senses. Both use a Dropdown whose
 * rows are created by MakeCustomItem and filled by SetCustomItem. SetCustomItem writes the text
 * for each path level and puts an icon only on leaf actions that carry CustomDropdownItemData.
 */
using MelveNex.API.Content.Allocation.Annotations;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.GUI.Dropdown;
using MelveNex.Core.Data.GUI.Dropdown.Samples;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.ExpansionPanel;
using Plugins.leDeepLinking.AppState;
using UnityEngine;
using UnityEngine.UIElements;
using MelveNex.Core.Helpers;

namespace MelveNex.UI.UIActions.Dynamic.Dropdowns
{
    public class BlocksDropdown
    {
        internal void SetUpAnnotationBlockDropdown(AnnotationBaseBlock block)
        {
            var btnMenu = new DropdownMenu();
            // On the OpenXr platform the dropdown is parented to the right XR panel; on every
            // other platform it is parented to the screen root.
            var dropdown = new Dropdown(AppConfig.Platform == Platform.OpenXr
                                            ? UIToolkitElements.XRPrimaryRightPanel
                                            : UIToolkitElements.Screen,
                                        MakeCustomItem, SetCustomItem);


            // Icons are loaded by address and wrapped as userData, so SetCustomItem can draw each
            // one beside its action.
            Texture2D trashIcon = MelveNexLoader.Addressable<Texture2D>("icons-white/trash-2.png");
            Texture2D arrowUpCircleIcon = MelveNexLoader.Addressable<Texture2D>("icons-white/arrow-up-circle.png");
            Texture2D arrowDownCircleIcon = MelveNexLoader.Addressable<Texture2D>("icons-white/arrow-down-circle.png");

            CustomDropdownItemData trashCIData = CustomDropdownItemData(trashIcon);
            CustomDropdownItemData arrowUpCircleCIData = CustomDropdownItemData(arrowUpCircleIcon);
            CustomDropdownItemData arrowDownCircleCIData = CustomDropdownItemData(arrowDownCircleIcon);

            // Each action captures this block, so the menu always acts on the block it was built
            // for.
            btnMenu.AppendAction("Delete", _ => { UIActionsAnnotationsProbes.RemoveBlock(block); }, 
                                 DropdownMenuAction.AlwaysEnabled, trashCIData);
            btnMenu.AppendAction("MoveUp", _ => { AnnotationsBlocksAPI.MoveBlockUp(block); }, 
                                 DropdownMenuAction.AlwaysEnabled, arrowUpCircleCIData);
            btnMenu.AppendAction("MoveDown", _ => { AnnotationsBlocksAPI.MoveBlockDown(block); }, 
                                 DropdownMenuAction.AlwaysEnabled, arrowDownCircleCIData);


            // The menu is built once and opens from the More options button in the block's
            // expansion panel header, placed at that button's world bounds.
            Button dropDownButton = block.VisualElement.Q<ExpansionPanelTop>().MoreOptionsButton.Button;
            dropDownButton.clicked += () => { dropdown.Open(btnMenu, dropDownButton.worldBound); };
        }

        internal static void SetUpAttributeSensingBlockDropdown(AnnotationSensorBlock block, Button openDropdownButton)
        {
            var btnMenu = new DropdownMenu();
            var dropdown = new Dropdown(UIToolkitElements.InspectorPanel, MakeCustomItem, SetCustomItem);

            // Adds one entry per item in AttributesList; each lambda captures its own loop
            // variable, so picking an entry sets SensingAttribute to that entry's text. These
            // actions carry no userData, so their rows show no icon.
            foreach (string attribute in block.AttributesList)
            {
                btnMenu.AppendAction(attribute, _ =>
                {
                    block.SensingAttribute = attribute;
                }, DropdownMenuAction.AlwaysEnabled);
            }

            openDropdownButton.clicked += () => { dropdown.Open(btnMenu, openDropdownButton.worldBound); };
        }

        private static CustomDropdownItemData CustomDropdownItemData(Texture2D iconTexture)
        {
            var data = new CustomDropdownItemData
                       {
                           icon = iconTexture
                       };
            return data;
        }

        private static VisualElement MakeCustomItem()
        {
            var custom = new VisualElement();

            // SetCustomItem queries the names "icon" and "text", so they must stay in sync.
            VisualElement icon   = new VisualElement().WithClass(Dropdown.itemIconClassname).WithName("icon");
            var           text   = new Label().WithClass(Dropdown.itemTextClassname).WithName("text");

            custom.Add(icon);
            custom.Add(text);

            return custom;
        }

        private static void SetCustomItem(VisualElement ve, DropdownMenuItem item, string[] path, int level)
        {
            // path holds the item's name split into menu levels, and level selects the segment for
            // this row; for the top-level "Delete" action, path is ["Delete"] and level is 0.
            ve.Q<Label>("text").text = path[level];
            
            // Only the last segment of a path is the action itself, so parent rows of submenus
            // never get an icon; with path ["Delete"] and level 0 the condition holds and the
            // trash icon is set.
            if((path.Length - 1 == level) && item is DropdownMenuAction dropdownItem && dropdownItem.userData is CustomDropdownItemData data)
            {
                ve.Q("icon").style.backgroundImage = data.icon;
            }
            else
            {
                ve.Q("icon").style.backgroundImage = StyleKeyword.Null; //hide the (visualy empty) element
            }
        }
    }
}
