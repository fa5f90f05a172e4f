/*
 * Holds the controller kind that TrackingAPI reports, with None for none.
 */
namespace Plugins.elleLin.Core
{
    public static class Tracking
    {
        public enum ControllerType { MotionController, Hand, None };
    }
}
