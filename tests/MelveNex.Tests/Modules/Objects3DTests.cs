using MelveNex.Modules.Objects3D;
using Xunit;

namespace MelveNex.Tests.Modules
{
    /// <summary>
    /// Job E39: a new 3D object (025) joins the space's contents under the space's pivot.
    /// </summary>
    public class Objects3DTests
    {
        [Fact]
        public void ANewPageObjectJoinsTheSpaceUnderItsPivot()
        {
            var space = ModulesProgram.Space;

            var page = Objects3DInterface.NewGenericObject3D(space, "42");
            page.Name = "Page 42";

            Assert.Contains(page, space.Contents.Objects3D);
            Assert.Same(space.PivotTransform, page.GameObject.transform.parent);
        }
    }
}
