/*
 * Wires the login panel. The login button runs an async credential read and login, and the offline
 * button enters offline mode. The extra controls open the web portal, or on iOS start an in-app
 * sign-up, or leave the panel as a guest viewer.
 */
using System;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.UI.UIActions;
using UnityEngine;
using UnityEngine.UIElements;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using static MelveNex.Core.PrimalRoutines.UIToolkitUtilities;

namespace MelveNex.UI.Callbacks.Screen.Static
{
	internal static class GUILogInCallbacks
	{
		/// <summary>
		/// Primary callback for login process
		/// </summary>
		public static void RegisterCallBackSendUserCredentials()
		{
			UIToolkitElements.LoginButtonTextButton.Button.clicked += Login;
			UIToolkitElements.OfflineStartButton.clicked += UIActionsInterface.EnterOfflineModeFromLoginPanel;
		}
		
		
		/// <summary>
		/// Registers all UI Buttons Callbacks from the login panel that do not relate to the call back login process.
		/// </summary>
		public static void RegisterCallbacksSignInExtraButtons()
		{
			UIToolkitElements.AccountButtonSignin.Button.clicked += () => { Application.OpenURL("https://portal.example"); };
			ConvertLabelToHyperLinkWithAction(UIToolkitElements.SignUpNowLabel,
				() =>
				{
					// iOS uses an in-app sign-up and login flow, and every other listed platform
					// opens the portal in a browser. A platform missing from this switch throws
					// when the label is clicked.
					switch (AppConfig.BuildPlatform)
					{
						case BuildPlatform.iOs:						
							UIActionsInterface.OpenIosSignUpSessionAndLogin();
							break;
						case BuildPlatform.Android:
						case BuildPlatform.Editor:
						case BuildPlatform.Html:
						case BuildPlatform.MacOs:
						case BuildPlatform.Windows:
							Application.OpenURL("https://portal.example"); 
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				});
			
			ConvertLabelToHyperLinkWithAction(UIToolkitElements.SignUpPanelContinueWithGuestViewerLabel,
				UIActionsLogin.LeaveLoginPanel);
		}

		/// <summary>
		/// Made async void so it fits the parameterless clicked event while still awaiting the
		/// credential read and login.
		/// </summary>
		private static async void Login()
		{
			await UIActionsInterface.ReadCredentialsAndLogin();
		}
	}
}
