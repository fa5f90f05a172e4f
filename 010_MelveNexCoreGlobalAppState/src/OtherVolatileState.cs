using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using WelveNia;
using WelveNia.InputControls.TextFields;


namespace MelveNex.Core.GlobalAppState
{
  /// <summary>
  /// Volatile flags and views over state owned elsewhere; loading and focus values are read live
  /// from LoadingToken and TextFieldSingleLine.
  /// </summary>
  public static class OtherVolatileState
  {
    /// <summary> A space is currently in the process of loading. </summary>
    public static bool ASpaceIsLoading;
    public static bool AnyMixedRealityGUIPanelIsInOverlayMode;
    public static WelveNixInteractableMask RaycastMask;
    public static WelveNixInteractableMask InteractionMask;
    public static ExplorerTab SelectedExplorerTab = ExplorerTab.RecentWorlds;
    public static bool IsNetworkLogic = false;
    public static bool IamNotAlone = false;

    /// <summary>
    /// A lone "Checking for updates" token does not count as loading; any other single token, or
    /// two or more tokens, do.
    /// </summary>
    public static bool IsLoading
    {
      get
      {
        int loadingTokenCount = LoadingCount;
        switch (loadingTokenCount)
        {
          case 0:
            return false;
          case 1:
          {
            // The name comparison is exact and case sensitive, so a renamed token would make the
            // update check count as loading.
            bool loadingTokenIsCheckingForUpdates = CurrentLoadingTokens[0].name.Equals("Checking for updates");
            return !loadingTokenIsCheckingForUpdates;
          }
          default:
            return true;
        }
      }
    }

    public static bool AnyElementIsTransitioning => WelveNixVisualElement.AnyElementIsTransitioning;

    /// <summary> Tokens representing async processes that are currently running.</summary>
    public static int LoadingCount => CurrentLoadingTokens.Count;

    /// <summary> Tokens representing async processes that are currently running.</summary>
    public static List<LoadingToken> CurrentLoadingTokens => LoadingToken.CurrentLoadingTokens;

    /// <summary> A text field has keyboard focus or is currently present in a menu. </summary>
    public static bool IsTextFieldFocused => TextFieldSingleLine.IsTextFieldFocused;
  }
}
