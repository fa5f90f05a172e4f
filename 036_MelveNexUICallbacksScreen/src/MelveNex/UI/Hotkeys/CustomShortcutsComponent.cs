/*
 * Each frame, an Escape key press calls UIActionsSelection.SelectUp; no other key is handled.
 */
using MelveNex.UI.UIActions;
using UnityEngine;

namespace MelveNex.UI.Hotkeys
{
    public class CustomShortcutsComponent : MonoBehaviour
    {
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                UIActionsSelection.SelectUp();
        }
    }
}
