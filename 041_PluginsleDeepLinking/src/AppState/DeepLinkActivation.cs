using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using ActionArguments = MelveNex.Core.GlobalAppState.DeepLinkActivation;

namespace Plugins.leDeepLinking.AppState
{
    /// <summary>
    /// The deep link being carried out. A new instance is made for each processed link and cleared
    /// at logout. The space and view it names are the arguments the action runner stores in the
    /// global DeepLinkActivation just before each action runs; the space its actions load is kept
    /// there too.
    /// </summary>
    public class DeepLinkActivation
    {
        public static DeepLinkActivation Instance;

        public string SpaceId => ActionArguments.ProjectUri;
        public string AnnotationId => ActionArguments.AnnotationId;
        public string ViewBlockId => ActionArguments.ViewBlockId;

        /// <summary>
        /// The named space's metadata, once an action has read it.
        /// </summary>
        public SpaceMetaData SpaceMeta;

        public MelveNexSpace Space
        {
            get => ActionArguments.MelveNexSpace;
            set => ActionArguments.MelveNexSpace = value;
        }

        /// <summary>
        /// Starts a new link: the arguments and the space of the previous link are dropped.
        /// </summary>
        public DeepLinkActivation()
        {
            ActionArguments.ProjectUri = null;
            ActionArguments.AnnotationId = null;
            ActionArguments.ViewBlockId = null;
            ActionArguments.MelveNexSpace = null;
        }
    }
}
