#if MULTIPLAYER_ENABLED
using Unity.Netcode;
using UnityEngine;

namespace MelveNex.Modules.Multiplayer
{
    public class LeftControllerNetCodeHack : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            Debug.Log("I am just here to make sure NetCode gives my parent a unique ID.");
        }
    }
}
#endif
