/*
 * Stack and Fault are marker subclasses of StructuralGroup that only pass their geo model on to
 * the base constructor.
 */
using MelveNex.Core.Data.MelveNexContent.GeoModelling;

namespace MelveNex.Core.Data.GeoModeling
{
    public class Stack : StructuralGroup
    {
        public Stack(MelveNexGeoModel geoModel) : base(geoModel)
        {
        }
    }

    public class Fault : StructuralGroup
    {
        public Fault(MelveNexGeoModel geoModel) : base(geoModel)
        {
        }
    }
}
