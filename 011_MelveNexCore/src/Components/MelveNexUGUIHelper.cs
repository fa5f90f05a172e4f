/*
 * Keeps the shared UserPointingAtGUI.UGUI flag in step with the pointer entering and leaving this
 * UI object, and clears the flag after a 0.1 second delay when the object is disabled while the
 * flag is set.
 */
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MelveNex.Core.Components
{
    public class MelveNexUGUIHelper : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            UserPointingAtGUI.UGUI = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            UserPointingAtGUI.UGUI = false;
        }

        public void OnDisable()
        {
            if (UserPointingAtGUI.UGUI)
            {
                StaticCoroutineManager.DoActionAfterSeconds(() => { UserPointingAtGUI.UGUI = false; }, .1f);
            }
        }
    }
}
