/*
 * Holds no state; only a public parameterless constructor is defined.
 */
namespace Plugins.ElvaRix.Core.GemPyData
{
    public class InterpolationOptions
    {
        public InterpolationOptions()
        {
            
        }
    }
}
