using MelveNex.API.App.Routines;
using MelveNex.Core.Data;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.Controls
{
    /// <summary>
    /// Job 26 (move, rotate or scale content): the quick bar's gizmo panel opened and its tool buttons clicked by name,
    /// typed at the running program (the inspector's gizmo panel lies over the quick bar's).
    /// </summary>
    public class GizmoButtonsJobTests
    {
        [Fact]
        public void TheGizmoButtonsChangeTheTransformGizmo()
        {
            SignInAlice();
            Lines("click open-gizmo-handlers-button-qb", "frames 3", "click move-gizmo-button");
            Until(() => TransformGizmoAPI.ActiveTransformGizmoType == TransformGizmoType.Move, "the move gizmo");
            Lines("click scale-gizmo-button");
            Until(() => TransformGizmoAPI.ActiveTransformGizmoType == TransformGizmoType.Scale, "the scale gizmo");
        }
    }
}
