/*
 * Each physics step, lowers the scene grid to sit just below the lowest point of any project under
 * the user's space.
 */
using UnityEngine;
using System.Linq;
using MelveNex.AppState;
using MelveNex.Modules.SpacesHelper;
using RLD;

namespace MelveNex.API.Components
{
    
    
    public class UpdateFloorLocation :MonoBehaviour
    {
        private void FixedUpdate()
        {
            // Prepend(0) makes an empty space list give 0 instead of throwing, and keeps the
            // result at or below 0; lowest points 2 and -3 give -3, so the grid goes to -3.1.
            var lowerpoint = MelveNexHierarchy.UserSpace.DownTreeSpaces
                .Select((SpacesHelperInterface.GetValueLowerPointOfProject))
                .Prepend(0)
                .Min();
            
            MonoSingleton<RTSceneGrid>.Get.YOffset =lowerpoint  -0.1f;
        }
    }
    
}
