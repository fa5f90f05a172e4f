namespace MelveNex.Modules.Multiplayer.LobbyFunctions
{
    /// <summary>
    /// Keys of the lobby and player data entries; each entry is stored under the value's name
    /// (ToString), e.g. "Rank" or "PlayerColor".
    /// </summary>
    public enum LobbyAttrKey
    {
        MelveNexSpaceID,
        MelveNexLobbyName,
        Rank,
        PlayerName,
        PlayerDeviceType,
        PlayerColor,
        PlayerIndexCummulative
    }
}
