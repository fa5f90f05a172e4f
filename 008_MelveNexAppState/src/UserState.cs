/*
 * Decides whether a space belongs to the signed-in user by comparing the current owner email on
 * its project item with the signed user's email. It also reports whether the multiplayer session
 * status is Connected. A null project item yields a null owner, which matches only when the signed
 * email is also null.
 */
using MelveNex.Core;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.Multiplayer;
using System;

namespace MelveNex.AppState
{
    public static class UserState
    {
        [Obsolete]
        public static bool SelectedSpaceMetaIsOwnedByUser => AvailableProjectItemIsOwnedByUser(GlobalSelector.SelectedSpaceMeta?.AvailableProjectItem);

        public static bool AvailableProjectItemIsOwnedByUser(AvailableProjectItem availableProjectsItem)
        {
            return availableProjectsItem?.CurrentOwnerEmail == SignedUserData.Email;
        }

        public static bool SpaceIsOwnedByUser(SpaceMetaData spaceMeta)
        {
            return AvailableProjectItemIsOwnedByUser(spaceMeta.AvailableProjectItem);
        }

        public static bool UserInCollaborativeSession => SessionManager.ConnectionStatus == MultiplayerConnectionStatus.Connected;
    }
}
