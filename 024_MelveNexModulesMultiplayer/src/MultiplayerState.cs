#if MULTIPLAYER_ENABLED
using MelveNex.Core;
using MelveNex.Core.Data;
using UnityEngine;
using MelveNexContent = MelveNex.Core.Data.MelveNexContent;
using Unity.Netcode;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;

namespace MelveNex.Modules.Multiplayer
{
    internal static class MultiplayerState
    {
        internal static bool AutomaticCollabEnabled;
        internal static float LastServerAllocationTime;

        public static string CollabLabelText
        {
            get
            {
                if (SessionManager.ConnectionStatus == MultiplayerConnectionStatus.Connected)
                {
                    if (NetworkManager.Singleton.IsHost)
                    {
                        return "Hosting a P2P Live Session";
                    }
                    if (int.Parse(ConnectedLobby.Data["Rank"].Value) < int.MaxValue)
                    {
                        return "Connected to a P2P Session";
                    }
                    return "Connected to a Dedicated Server";
                }

                if (SessionManager.ConnectionStatus == MultiplayerConnectionStatus.Connecting)
                {
                    return "Connecting...";
                }

                if (SessionManager.ConnectionStatus == MultiplayerConnectionStatus.Disconnecting)
                {
                    return "Disconnecting...";
                }

                if (SessionManager.ConnectionStatus == MultiplayerConnectionStatus.Disconnected)
                {
                    return "Not Connected";
                }
                return "State Undefined";
            }
        }

        internal static async void SwitchAutomaticCollaboration(bool value)
        {
            AutomaticCollabEnabled = value;
            if (value)
            {
                await SessionManager.StartAutomaticCollaboration();
            }
            else
            {
                SessionManager.CancelAutomaticCollaboration();
            }
        }

        public static MelveNexContent.MelveNexSpace ConnectedSpace { get; set; }
        public static MelveNexContent.MelveNexSpace AutoCollabSpace { get; set; }

        public static Transform ConnectedSpaceTransform => ConnectedSpace.Transform;

        internal static string LocalAuthId => SessionManager.LocalAuthId;
        internal static Lobby ConnectedLobby => SessionManager.CurrentLobby;
    }
}
#endif
