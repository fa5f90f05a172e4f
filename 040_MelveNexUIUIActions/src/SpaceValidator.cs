using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.MelveNexContent;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.UI.UIActions
{
    /// <summary>
    /// Checks a space after it has loaded and reports what did not come in as issues.
    /// </summary>
    internal static class SpaceValidator
    {
        internal static void ValidateSpace(MelveNexSpace space)
        {
            foreach (MelveNexContentBase content in space.Contents.Dictionary.Values)
            {
                if (content.GameObject == null)
                {
                    GlobalAppState.SpaceIssues.Add(new AppIssue($"{content.Name} in space {space.Name} could not be shown.", IssueSeverity.Warning));
                }
            }
        }
    }
}
