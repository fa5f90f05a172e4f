using System.Linq;

namespace MelveNex.Modules.TexturedMesh.ObjToMelveNex
{
    static partial class ObjToMelveNex
    {
        /// <summary>
        /// True when the text after the last dot is all digits, as in the numbered names
        /// "Rock.001" that exporters give repeated objects; "rock.obj" and "rock" give false.
        /// </summary>
        private static bool HasNumericExtension(string dataName)
        {
            if (string.IsNullOrEmpty(dataName)) return false;

            int lastDotIndex = dataName.LastIndexOf('.');
            if (lastDotIndex < 0 || lastDotIndex == dataName.Length - 1) return false;

            return dataName.Substring(lastDotIndex + 1).All(char.IsDigit);
        }
    }
}
