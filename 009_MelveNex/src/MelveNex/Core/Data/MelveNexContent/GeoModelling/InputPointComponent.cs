/*
 * Holds three public GameObject references for other code to read and has no logic of its own.
 */
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.GeoModelling
{
    public class InputPointComponent : MonoBehaviour
    {

        public GameObject _gemPyLocalCoorsGO;
        public GameObject TargetGameObject;
        

        public GameObject _UndistoratedTargetGameObject;
    }
}
