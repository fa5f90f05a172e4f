using Plugins.elleLin.API;
using HighlightPlus;
using Unity.Netcode;
using UnityEngine;
using MelveNex.Modules.Multiplayer.LobbyFunctions;

namespace MelveNex.Modules.Multiplayer
{
    /// <summary>
    /// Sets the color of the avatar's highlighter. On the owner side gets the lobby assigned color and sends it to the server
    /// </summary>
    internal class AvatarHighlightColor : NetworkBehaviour
    {
        /// <summary>
        /// Starts as clear so an avatar that has not yet received its lobby colour shows no tint;
        /// only the server may write it, so owners go through SetColorServerRpc.
        /// </summary>
        private readonly NetworkVariable<Color> _avatarColor = new NetworkVariable<Color>(Color.clear,
                                                                    NetworkVariableReadPermission.Everyone,
                                                                    NetworkVariableWritePermission.Server);

        private GameObject _child;
        public override void OnNetworkSpawn()
        {
            // Subscribe for changes on color
            _avatarColor.OnValueChanged += TrySetColorOnHiglighter;
            _avatarColor.OnValueChanged += TrySetColorOnHoverLight;
            _avatarColor.OnValueChanged += TrySetColorOnLineRenderer;

            if (IsOwner)
            {
                // The owner reads its own lobby slot colour and asks the server to store it; the
                // change then reaches every client through OnValueChanged.
                SetColorServerRpc(LobbyManagerComponent.GetColorFromLobby());
            }

            // Set color in case we have a value when spawning the object
            TrySetColorOnHiglighter(_avatarColor.Value, _avatarColor.Value);
            TrySetColorOnHoverLight(_avatarColor.Value, _avatarColor.Value);
            TrySetColorOnLineRenderer(_avatarColor.Value, _avatarColor.Value);
        }

        public override void OnNetworkDespawn()
        {
            // Unsubscribe the same three handlers added at spawn so a despawned object no longer
            // reacts to colour changes.
            _avatarColor.OnValueChanged -= TrySetColorOnHiglighter;
            _avatarColor.OnValueChanged -= TrySetColorOnHoverLight;
            _avatarColor.OnValueChanged -= TrySetColorOnLineRenderer;
            base.OnNetworkDespawn();
        }

        /// <summary>
        /// Default ServerRpc settings only accept calls from the owner of this object, so a client
        /// cannot recolour another participant's avatar.
        /// </summary>
        [ServerRpc]
        private void SetColorServerRpc(Color color)
        {
            _avatarColor.Value = color;
        }

        private void TrySetColorOnHiglighter(Color oldColor, Color color)
        {
            HighlightEffect highlighter = gameObject.GetComponent<HighlightEffect>();

            // No highlighter on this object
            if (highlighter is null) return;

            highlighter.outlineColor = color;
            // The new outline colour only shows after the material properties are pushed and the
            // effect is refreshed.
            highlighter.UpdateMaterialProperties();
            highlighter.Refresh();
        }
        private void TrySetColorOnHoverLight(Color oldColor, Color color)
        {
            MultiplayerComponents.TrySetColorOnHoverLight(oldColor, color, this.gameObject);
        }

        private void TrySetColorOnLineRenderer(Color oldColor, Color color)
        {
            LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
            if (lineRenderer is null) return;

            // Create a new Gradient
            lineRenderer.colorGradient = new Gradient
            {
                // Same color along the line, from transparent at the start to partly opaque at the end
                colorKeys = new GradientColorKey[] {
                    new GradientColorKey(color, 0.0f),
                    new GradientColorKey(color, 1.0f)
                },
                alphaKeys = new GradientAlphaKey[]
                {
                    new GradientAlphaKey(0f, 0.0f),
                    new GradientAlphaKey(0.6f, 1f)
                }
            };
        }
    }
}
