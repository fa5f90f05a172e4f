/*
 * Collects the issues reported for the current space and mirrors them in the UI issues list and
 * issues button. Each Add rebuilds the list, raises the stored highest severity if needed, shows
 * the button and picks its icon and tint from that highest severity. The icon therefore shows the
 * worst issue so far, not the latest one. ClearIssues empties the list, resets the severity to
 * Info and hides the button.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalAppState;
using WelveNia;
using UnityEngine.UIElements;


namespace MelveNex.Core.GlobalAppState
{
  public static class SpaceIssues
  {
    public static readonly List<AppIssue> IssuesList = new();

    private static IssueSeverity _highestSeverity = IssueSeverity.Info;

    public static void Add(AppIssue issue)
    {
      IssuesList.Add(issue);

      UIToolkitElements.IssuesList.Rebuild();

      // Compares the enum values, so after a Critical issue a later Warning leaves the icon red.
      if (issue.Severity > _highestSeverity)
      {
        _highestSeverity = issue.Severity;
      }

      UIToolkitElements.IssuesButton.style.display = DisplayStyle.Flex;

      switch (_highestSeverity)
      {
        case IssueSeverity.Info:
          UIToolkitElements.IssuesButton.SetImage("icons-white/info.png");
          UIToolkitElements.IssuesButton.Icon.style.unityBackgroundImageTintColor = WelveNixColors.White;
          return;
        case IssueSeverity.Warning:
          UIToolkitElements.IssuesButton.SetImage("icons-white/alert-triangle.png");
          UIToolkitElements.IssuesButton.Icon.style.unityBackgroundImageTintColor = WelveNixColors.Yellow;
          return;
        case IssueSeverity.Critical:
          UIToolkitElements.IssuesButton.SetImage("icons-white/alert-circle.png");
          UIToolkitElements.IssuesButton.Icon.style.unityBackgroundImageTintColor = WelveNixColors.Red;
          return;
        default:
          // A severity other than the three handled throws after the issue has already been added
          // and the button shown.
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// The highest severity is reset here, so the next added issue shows its own icon.
    /// </summary>
    public static void ClearIssues()
    {
      IssuesList.Clear();
      _highestSeverity = IssueSeverity.Info;

      UIToolkitElements.IssuesButton.style.display = DisplayStyle.None;
    }
  }
}
