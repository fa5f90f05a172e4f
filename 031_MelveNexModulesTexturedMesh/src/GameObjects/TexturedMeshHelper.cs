/*
 * A Unity component that keeps references to a mesh's data, its filter, renderer and collider
 * components, and two MRTK themes, and switches which theme the GameObject's Interactable shows.
 * Awake caches the Interactable from the same GameObject. The MeshInteractionVisualTheme setter
 * then writes a theme into that Interactable, so it must only be set after Awake has run.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using System;

namespace MelveNex.Modules.TexturedMesh.GameObjects
{
    public enum MeshInteractionVisualTheme
    {
        Undefined = 0,
        None = 1,
        MeshWithoutTexture = 2,
        MeshWithTexture = 3,
    }
    public class TexturedMeshHelper : MonoBehaviour
    {
        public MelveNexStaticMeshData MelveNexMesh;

        //for setting components programatically added
        public MeshFilter meshFilter;
        public MeshRenderer meshRenderer;
        public MeshCollider meshCollider;
        public MeshRenderer boundsMeshRenderer;

        public Theme meshWithoutTextureTheme;
        public Theme meshWithTextureTheme;

        private Interactable _mrtkInteractable;

        /// <summary>
        /// Reads and writes the first theme of the first profile, so the Interactable must have at
        /// least one profile holding at least one theme.
        /// </summary>
        private Theme ActiveTheme
        {
            get
            {
                return _mrtkInteractable.Profiles[0].Themes[0];

            }
            set
            {
                _mrtkInteractable.Profiles[0].Themes[0] = value;
            }
        }

        private MeshInteractionVisualTheme _meshInteractionVisualTheme;
        public MeshInteractionVisualTheme MeshInteractionVisualTheme
        {
            get => _meshInteractionVisualTheme;
            set
            {
                // Re-assigning the current value returns early without refreshing. Undefined (0)
                // is the field's starting value, so setting it first is a no-op, but setting it
                // later falls to the default case and throws.
                if (value == this._meshInteractionVisualTheme)
                    return;

                switch (value)
                {
                    case MeshInteractionVisualTheme.MeshWithoutTexture:
                        ActiveTheme = meshWithoutTextureTheme;
                        _mrtkInteractable.RefreshSetup();
                        break;
                    case MeshInteractionVisualTheme.MeshWithTexture:
                        ActiveTheme = meshWithTextureTheme;
                        _mrtkInteractable.RefreshSetup();
                        break;
                    // None installs the textured theme but skips RefreshSetup, unlike the two mesh
                    // cases.
                    case MeshInteractionVisualTheme.None:
                        ActiveTheme = meshWithTextureTheme;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }

                this._meshInteractionVisualTheme = value;
            }
        }

        private void Awake()
        {
            _mrtkInteractable = GetComponent<Interactable>();
        }
    }
}
