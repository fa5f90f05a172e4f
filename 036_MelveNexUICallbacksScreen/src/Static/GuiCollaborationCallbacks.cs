/*
 * Connects the collaboration menu's buttons, session list and status label to MultiplayerAPI.
 * RegisterCallbacksCollabMenu sets up both lists and subscribes each handler once. It also starts
 * a poll on the menu button's scheduler every 500 ms. The start, stop, add-session and
 * spawn-server handlers call UpdateConnectionStateGui right away, so the GUI does not wait for the
 * next tick. That method refreshes the label, the selected lobby and both lists on every call. It
 * restyles the buttons, lights and panels only when the status differs from the one kept in
 * PreviousConnectionStatus.
 */
using System;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Settings;
using MelveNex.Core;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.UIToolkitMelveNex;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UIElements;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using static MelveNex.Modules.UIToolkitMelveNex.UIToolkitInterface;

namespace MelveNex.UI.Callbacks.Screen.Static
{
	public static class GuiCollaborationCallbacks
	{
		#region Register

		private static readonly StyleColor defaultGreen = new StyleColor(new Color(0.36f, 0.776f, 0.043f));
		private static readonly StyleColor defaultRed = new StyleColor(new Color(0.458f, 0.078f, 0.023f));
		private static readonly StyleColor defaultYellow = new StyleColor(new Color(0.779f, 0.705f, 0.047f));
		
		/// <summary>
		/// Last status the styling switch ran for. It starts at the enum's default value, so if the
		/// first status seen equals that default, the switch is skipped until the status changes.
		/// </summary>
		private static MultiplayerConnectionStatus PreviousConnectionStatus;

		/// <summary>
		/// Registers the callbacks related to the display of active user sessions and host actions
		/// </summary>
		public static void RegisterCallbacksCollabMenu()
		{
			// Both lists are set up from the API collections before any handler is attached,
			// because the handlers only call Rebuild or RefreshItems on them.
			AddUserListToCollabMenu(MultiplayerAPI.PlayersInSelectedLobby,UIToolkitElements.ConnectedUsersList);
			AddSessionsListToCollabMenu(MultiplayerAPI.AvailableSessions, UIToolkitElements.AvailableSessionsList);
			
						
			CallbackRefreshSessionListOnPanelOpen();
			CallbackStartCollab();
			CallbackStopCollab();

			CallbackUpdateConnectionStatusGui();
			CallbackRefreshSessionsList();
			CallbackAddSession();
			CallbackUpdateConnectedUserList();
			CallbackSpawnServer();
		}

		private static void CallbackUpdateConnectedUserList()
		{
			// Picking a session makes it the SelectedLobby and reloads its players, so the user
			// list previews that lobby. The next UpdateConnectionStateGui call resets
			// SelectedLobby to ConnectedLobby.
			UIToolkitElements.AvailableSessionsList.onSelectionChange += OnClick;
				void OnClick(System.Collections.Generic.IEnumerable<object> e)
					{
						MultiplayerAPI.SelectedLobby = (Lobby)UIToolkitElements.AvailableSessionsList.selectedItem;
						MultiplayerAPI.UpdatePlayersInSelectedLobby();
						UIToolkitElements.ConnectedUsersList.Rebuild();
					}
		}

		private static void CallbackUpdateConnectionStatusGui()
		{
			// Polls through the button's scheduler so status changes that happen without a click
			// still reach the GUI. This includes a connection that finishes connecting or drops.
			UIToolkitElements.CollabMenuButton.schedule.Execute( UpdateConnectionStateGui).Every(500);
		}

		private static void CallbackRefreshSessionsList()
		{
			UIToolkitElements.RefreshSessionsList.clicked += OnClick;
			void OnClick() 
			{ 
				MultiplayerAPI.RefreshSessions();
				UIToolkitElements.AvailableSessionsList.Rebuild();
			}
		}

		private static void CallbackRefreshSessionListOnPanelOpen()
		{
			UIToolkitElements.CollabMenuButton.Button.clicked += OnClick;
			
			// The handler is async void so it can await the settings save before reading
			// AutoCollab. With AutoCollab on, the manual refresh and rebuild are skipped.
			static async void OnClick()
			{
			await SettingsAPI.SaveAppliedSettings();
			if (GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value)
				return;
			
			MultiplayerAPI.RefreshSessions();
			UIToolkitElements.AvailableSessionsList.Rebuild();
			}
		}
		
		private static void CallbackStartCollab()
		{
			UIToolkitElements.StartCollab.Button.clicked += OnClick;

			void OnClick()
			{
				// selectedItem is null when no session is picked, so a null lobby is passed. An
				// empty or null name field becomes "No Name", while "Team A" is passed as is.
				MultiplayerAPI.ConnectToSelectedOrHostNew((Lobby)UIToolkitElements.AvailableSessionsList.selectedItem,
					string.IsNullOrEmpty(UIToolkitElements.SessionNamingField.value) ? "No Name" : UIToolkitElements.SessionNamingField.value);
				UpdateConnectionStateGui();
			}
		}
		
		private static void CallbackStopCollab()
		{
			UIToolkitElements.StopCollab.Button.clicked += OnClick;
			void OnClick()
			{
				MultiplayerAPI.Disconnect();
				UpdateConnectionStateGui();
			}
		}

		private static void CallbackAddSession()
		{
			UIToolkitElements.AddSessionButton.Button.clicked += OnClick;

			void OnClick()
			{
				// The field value goes through unchanged here, with no "No Name" fallback as in
				// the start handler.
				MultiplayerAPI.CreateNewSession(UIToolkitElements.SessionNamingField.value);
				UpdateConnectionStateGui();
			}
		}

		private static void CallbackSpawnServer()
		{
			UIToolkitElements.SpawnServerButton.clicked += OnClick;
 
			void OnClick()
			{
				MultiplayerAPI.AllocateServer();
				UpdateConnectionStateGui();
			}	
		}
		#endregion
		
		private static void UpdateConnectionStateGui()
		{
			UIToolkitElements.CollabStatusText.text = MultiplayerAPI.CollabLabelText;

			if (UIToolkitElements.CollabDropdownPanel.style.display == DisplayStyle.Flex &&
			    GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value == false)
			{
				//this only happens when the panel is opened
				MultiplayerAPI.RefreshSessions();
			}
			// This replaces any lobby picked in the sessions list with the connected one, so the
			// user list shows the current session's players.
			MultiplayerAPI.SelectedLobby = MultiplayerAPI.ConnectedLobby;
			MultiplayerAPI.UpdatePlayersInSelectedLobby();

			UIToolkitElements.ConnectedUsersList.RefreshItems();
			UIToolkitElements.AvailableSessionsList.RefreshItems();

			// Everything above runs on every call, including each 500 ms tick. The styling below
			// runs once per status change, for example once when Connecting turns into
			// MultiplayerConnected.
			if (PreviousConnectionStatus == MultiplayerAPI.ConnectionStatus)
				return;
			
			PreviousConnectionStatus = MultiplayerAPI.ConnectionStatus;
			
			switch (MultiplayerAPI.ConnectionStatus)
			{
				case MultiplayerConnectionStatus.MultiplayerConnected: //Green, disconnect, text
					UIToolkitElements.StartCollab.style.display = DisplayStyle.None;
					UIToolkitElements.StopCollab.style.display = DisplayStyle.Flex;
					UIToolkitElements.SessionLights.ForEach(element => element.style.backgroundColor = defaultGreen);
					UIToolkitElements.CollabProjectText.text = MultiplayerAPI.ConnectedSpace.Name;
					UIToolkitElements.ConnectedUsersPanel.style.display = DisplayStyle.Flex;
					UIToolkitElements.CollabStatusText.style.color = defaultGreen;
					break;
				case MultiplayerConnectionStatus.Disconnecting: //Yellow, disconnect, text
					UIToolkitElements.SessionLights.ForEach(element => element.style.backgroundColor = defaultYellow);
					UIToolkitElements.CollabStatusText.style.color = defaultYellow;
					break;
				case MultiplayerConnectionStatus.Connecting: // Yellow, connect, text
					UIToolkitElements.SessionLights.ForEach(element => element.style.backgroundColor = defaultYellow);
					UIToolkitElements.CollabStatusText.style.color = defaultYellow;
					break;
				// On disconnect, the session list is refreshed so the user can join again. The
				// project label falls back to the last selected space, or to "No project selected"
				// when there is none.
				case MultiplayerConnectionStatus.MultiplayerDisconnected:
					MultiplayerAPI.RefreshSessions();
			
					UIToolkitElements.StartCollab.style.display = DisplayStyle.Flex;
					UIToolkitElements.StopCollab.style.display = DisplayStyle.None;
					UIToolkitElements.SessionLights.ForEach(element => element.style.backgroundColor = defaultRed);
					var lastSelectedSpace = GlobalSelector.LastSelectedSpace;
					UIToolkitElements.CollabProjectText.text = lastSelectedSpace?.Name ?? "No project selected";
					UIToolkitElements.ConnectedUsersList.Rebuild();
					UIToolkitElements.ConnectedUsersPanel.style.display = DisplayStyle.None;
					UIToolkitElements.CollabStatusText.style.color = defaultRed;
					break;
				default:
					// A status value not listed above throws. This also stops
					// PreviousConnectionStatus from being relied on for that value.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
