/*
 * Connects each user panel button to a UIActionsInterface flow. The login and switch-user buttons
 * share one handler that opens the login panel. The web portal button opens the portal URL.
 */
using MelveNex.UI.UIActions;
using UnityEngine;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using static MelveNex.UI.UIActions.UIActionsInterface;

namespace MelveNex.UI.Callbacks.Screen.Static
{
	internal static class GUIUserAndNetworkPanelCallbacks
	{
		#region Callbacks

		internal static void RegisterCallbacks()
        {
	        UIToolkitElements.UserPanelDeleteAccountButton.Button.clicked += ShowAccountDeletionFlow;
	        UIToolkitElements.UserPanelAccountEditButton.Button.clicked += ShowChangeUserDataFlow;
	        UIToolkitElements.UserPanelLogoutButton.Button.clicked += LogOutVoid;
	        UIToolkitElements.UserPanelOpenWebPortalButton.Button.clicked +=
		        () => { Application.OpenURL("https://portal.example"); };
	        UIToolkitElements.UserPanelLoginButton.Button.clicked += OpenLoginPanel;
	        UIToolkitElements.UserPanelSwitchUserButton.Button.clicked += OpenLoginPanel;
	        UIToolkitElements.UserPanelGoOfflineButton.Button.clicked += GoOfflineFromAnywhere;
		}

		/// <summary>
		/// Both the login and switch-user buttons subscribe to this method, and it forwards to
		/// UIActionsInterface.OpenLoginPanel.
		/// </summary>
		private static void OpenLoginPanel()
		{
			UIActionsInterface.OpenLoginPanel();
		}
		#endregion
	}
}
