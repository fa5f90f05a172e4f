/*
 * Drives the pen marker shown while a sketch block is selected. Each frame, Update reads the last
 * selected sketch block. If that block is no longer selected, the pen hides its own GameObject.
 * Otherwise the active pen mode sets the pen's scale and the marker's visibility, size and colour.
 */
using System;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Modules.Annotations.Sketching.GameObjects
{
    public class SketchPenHelper : MonoBehaviour
    {
        public static SketchPenHelper Instance
        {
            get
            {
                // Found once through SingletonComponents and cached in the static field.
                if (_instance == null) _instance = SingletonComponents.FindInstance<SketchPenHelper>();
                return _instance;
            }
        }

        public MeshRenderer markerRenderer;
        
        private static SketchPenHelper _instance;
        private AnnotationSketchBlock _sketch;

        private void Update()
        {
            _sketch = GlobalSelector.LastSelectedSketchBlock;
            if (!GlobalSelector.IsSelected(_sketch))
            {
                // An inactive GameObject gets no Update calls, so once hidden the pen stays hidden
                // until something else reactivates it.
                if (gameObject.activeSelf) gameObject.SetActive(false);
                return;
            }
            
            switch (_sketch.ActivePenMode)
            {
                case PenMode.Sketch:
                case PenMode.PointWise:
                case PenMode.StraightLine:
                case PenMode.Erase:
                case PenMode.Move:
                    // The pen stretches on Y with the space's vertical exaggeration: an
                    // exaggeration of 2 gives a scale of (1, 2, 1), and a pen size of 0.05 gives a
                    // marker of 0.05 on every axis.
                    gameObject.transform.localScale = new Vector3(1, _sketch.Space.SpaceState.VerticalExaggeration, 1);
                    markerRenderer.gameObject.SetActive(true);
                    markerRenderer.transform.localScale = _sketch.PenSize * Vector3.one;
                    markerRenderer.material.color = _sketch.PenColor;
                    break;
                case PenMode.View:
                    gameObject.transform.localScale = Vector3.one;
                    markerRenderer.gameObject.SetActive(false);
                    break;
                case PenMode.None:
                    break;
                case PenMode.Undefined:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
