// Stand-in for Kronnect's Highlight Plus (HighlightPlus.HighlightEffect, HighlightProfile,
// QualityLevel): the effect keeps its values, targets and highlighted state; nothing is drawn.
using UnityEngine;

namespace HighlightPlus
{
    public enum QualityLevel
    {
        Fastest,
        High,
        Highest,
        Medium
    }

    public class HighlightProfile : ScriptableObject
    {
        public Color outlineColor = Color.black;
        public QualityLevel outlineQuality = QualityLevel.High;
    }

    public class HighlightEffect : MonoBehaviour
    {
        public HighlightProfile profile;
        public bool highlighted;
        public Color outlineColor = Color.black;
        public QualityLevel outlineQuality = QualityLevel.High;

        public Transform target { get; private set; }
        public Renderer[] targetRenderers { get; private set; } = new Renderer[0];

        /// <summary>Times the material properties were pushed and the effect refreshed.</summary>
        public int MaterialUpdates { get; private set; }
        public int Refreshes { get; private set; }

        public void ProfileLoad(HighlightProfile fromProfile)
        {
            if (fromProfile == null)
                return;
            profile = fromProfile;
            outlineColor = fromProfile.outlineColor;
            outlineQuality = fromProfile.outlineQuality;
        }

        public void SetTarget(Transform newTarget)
        {
            target = newTarget;
            targetRenderers = newTarget != null ? newTarget.GetComponentsInChildren<Renderer>() : new Renderer[0];
        }

        public void SetTargets(Transform newTarget, Renderer[] renderers)
        {
            target = newTarget;
            targetRenderers = renderers ?? new Renderer[0];
        }

        /// <summary>
        /// This only counts the calls, and Refresh below does the same. In Highlight Plus, these
        /// methods rebuild the effect's materials from its current settings so that the change
        /// shows on screen.
        /// </summary>
        public void UpdateMaterialProperties()
        {
            MaterialUpdates++;
        }

        public void Refresh()
        {
            Refreshes++;
        }
    }
}
