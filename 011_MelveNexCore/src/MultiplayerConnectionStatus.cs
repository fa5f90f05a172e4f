/*
 * Multiplayer connection states, each with a readable Description; the later names are aliases
 * that share the values of Connected or NotConnected.
 */
using System.ComponentModel;

namespace MelveNex.Core
{
    public enum MultiplayerConnectionStatus
    {
        [Description("not connected")]
        NotConnected,
        [Description("starting Live session")]
        Connecting,
        [Description("this should be a custom connection string")]
        Connected,
        [Description("stopping Live session...")]
        Disconnecting,
        ConnectedToServer = Connected,
        MultiplayerConnected = Connected,
        Active = Connected,
        Disconnected = NotConnected,
        MultiplayerDisconnected = NotConnected,
    }
}
