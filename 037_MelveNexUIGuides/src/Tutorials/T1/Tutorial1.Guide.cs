using System.Collections.Generic;
using MelveNex.Modules.Guides;

namespace MelveNex.UI.Guides.Tutorials.T1
{
    /// <summary>
    /// The second tutorial: the user creates a space, imports data into it and shares it. It works
    /// on the user's own new space, so no shared space is added to the list.
    /// </summary>
    public static class Tutorial1
    {
        public static readonly WelveNixGuide Guide;

        static Tutorial1()
        {
            Guide = new WelveNixGuide("Importing and Sharing Data",
                onBegin: TutorialsCommon.OnBegin,
                onEnd: TutorialsCommon.OnEnd);

            Guide.AddRange(new List<GuideSection>
            {
                Tutorial1Section0.Section,
                Tutorial1Section1.Section,
                Tutorial1Section2.Section,
                Tutorial1Section3.Section
            });
        }
    }
}
