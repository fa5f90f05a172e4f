/*
 * Attaches a GemPy data point to a scene GameObject.
 */
using UnityEngine;

namespace MelveNex.Core.Data.GemPy.Components
{
    public class ModelInputData : MonoBehaviour
    {
        public GemPyDataPoint GemPyDataPoint;
    }
}
