/*
 * Sets up the top bar. The selection history buttons start disabled and are wired to
 * UIActionsSelection. The log and issues lists are bound to static collections with
 * ListElementUserLog rows. The Unity panel event handlers and raycasters under the main camera can
 * be turned off. PaintUserLogItem fills a row's text at once and loads the sender's image
 * afterwards.
 */
using System;
using MelveNex.API.Content.Server.ImagesManager;
using MelveNex.Core;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.UI.UIActions;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.UI.Callbacks.Screen.Static
{
	internal static class TopBarCallbacks
	{
		/// <summary>
		/// Register buttons callbacks of the command bar, and starting GUI settings
		/// </summary>
		internal static void Setup()
		{
			// These buttons start disabled, and nothing in this class enables them again.
			UIToolkitElements.DeselectAllButton.SetEnabledAndChildren(false);
			UIToolkitElements.BackwardButton.SetEnabledAndChildren(false);
			UIToolkitElements.ForwardButton.SetEnabledAndChildren(false);

			UIToolkitElements.DeselectAllButton.Button.clicked += UIActionsSelection.DeselectAll;
			UIToolkitElements.BackwardButton.Button.clicked += UIActionsSelection.MoveBack;
			UIToolkitElements.ForwardButton.Button.clicked += UIActionsSelection.MoveForward;
		}
		
		internal static void RegisterUserLogMessagesList()
		{
			var logList = UIToolkitElements.LogList;
			
			Func<VisualElement> makeItem = () =>
			{
				var userNotification = new ListElementUserLog();
				return userNotification;
			};

			// Index i is read from UserLog.InterfaceLogMessages, the same collection assigned to
			// itemsSource, so the two must stay in step.
			void BindLogList(VisualElement e, int i)
			{
				ListElementUserLog item = e as ListElementUserLog;
				var interfaceLogMessage = UserLog.InterfaceLogMessages[i];
				PaintUserLogItem(item, interfaceLogMessage);
			}

			logList.bindItem = BindLogList;
			logList.itemsSource = UserLog.InterfaceLogMessages;
			logList.makeItem = makeItem;
		}
		

		internal static void DeactivateUnityPanelEventHandlers()
		{
			// The null-forgiving access means that a scene without a main camera fails here.
			var mainCamera = (Camera.main as Component);
			
			// GetComponentsInChildren also searches the camera's own GameObject and, by default,
			// skips inactive children.
			var eventHandlers = mainCamera!.gameObject.GetComponentsInChildren<PanelEventHandler>();
			
			var raycasters = mainCamera.gameObject.GetComponentsInChildren<PanelRaycaster>();

			foreach (var eventHandler in eventHandlers)
			{
				eventHandler.enabled = false;
			}

			foreach (var raycaster in raycasters)
			{
				raycaster.enabled = false;
			}
		}

		/// <summary>
		/// async void: a reused row can finish loading after it has been rebound; the image is
		/// only applied if the row still shows the same entry.
		/// </summary>
		internal static async void PaintUserLogItem(ListElementUserLog listElementUserLog, MelveNex.Core.Data.Updates.Update interfaceLogMessage)
		{
			// The row is tagged with its message before any await, so the later check can tell
			// whether it was rebound. For example, a row bound to message A starts loading and is
			// then reused for B. When A's image arrives, userData is B, so A's image is dropped.
			listElementUserLog.userData = interfaceLogMessage;
			listElementUserLog.labelMessage.text = interfaceLogMessage.UserMessage;
			
			listElementUserLog.labelDate.text = interfaceLogMessage.HumanizeTimeStamp();

			// Signed-out users get text only, and no image is requested.
			if (!SignedUserData.LoggedIn)
				return;

			var tex = await ImagesManager.GetUserImageFromId(interfaceLogMessage.UserId);

			if (!Equals(listElementUserLog.userData, interfaceLogMessage))
				return;

			listElementUserLog.image.style.backgroundImage = tex;
		}
		
		
		internal static void RegisterIssuesList()
		{
			var eventList = UIToolkitElements.IssuesList;

			Func<VisualElement> makeItem = () => new ListElementUserLog();

			void BindNotificationList(VisualElement e, int i)
			{
				ListElementUserLog item = e as ListElementUserLog;
				var appIssue = SpaceIssues.IssuesList[i];
				item!.labelMessage.text =appIssue.Message;
				// The date label is blanked because issue rows show only a message and an icon.
				item.labelDate.text = "";

				item.image.style.backgroundImage = appIssue.Icon;

				// The icon is tinted by severity. An unlisted severity throws while the row is
				// being bound.
				item.image.style.unityBackgroundImageTintColor = appIssue.Severity switch
				{
					IssueSeverity.Info => WelveNixColors.White,
					IssueSeverity.Warning => WelveNixColors.Yellow,
					IssueSeverity.Critical => WelveNixColors.Red,
					_ => throw new ArgumentOutOfRangeException(),
				};
			}

			eventList.bindItem = BindNotificationList;
			eventList.itemsSource = SpaceIssues.IssuesList;
			eventList.makeItem = makeItem;
		}
	}
}
