/*
 * Exposes the structural frame of the last selected geo model. With nothing selected, each read
 * builds a new frame around a freshly created default-named geo model.
 */
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.GlobalAppState;

namespace MelveNex.AppState
{
    public static class AppStateGeoModel
    {
        public static StructuralFrame SelectedStructuralFeatures =>
            GlobalSelector.LastSelectedGeoModel != null ? GlobalSelector.LastSelectedGeoModel.StructuralFrame : new StructuralFrame(new MelveNexGeoModel("Default GeoModel"));
    }
}
