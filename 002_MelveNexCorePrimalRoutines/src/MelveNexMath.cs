/*
 * Small pure numeric helpers: a parity test, an inclusive range test that takes its bounds in
 * either order, and per-component rounding of a Vector3 to a given number of decimals.
 */
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
   public static class MelveNexMath
   {
      [JetBrains.Annotations.Pure]
      public static bool IsEven(int integer)
      {
         // The C# remainder keeps the dividend's sign, so -3 % 2 is -1 and odd negatives still
         // return false.
         return integer % 2 == 0;
      }

      [JetBrains.Annotations.Pure]
      public static bool IsBetween(float value, float boundaryValue0, float boundaryValue1) {
         // Inclusive at both ends; IsBetween(5, 10, 0) is true because the second clause handles
         // reversed bounds.
         return boundaryValue0 <= value && value <= boundaryValue1 || boundaryValue1 <= value && value <= boundaryValue0;
      }

      [JetBrains.Annotations.Pure]
      public static Vector3 RoundedVector3(this Vector3 modelScaleVector3, int decimals = 5)
      {
         // Scales by 10^decimals, rounds to an integer and scales back: 1.234567 with 5 decimals
         // becomes 123456.7, then 123457, then about 1.23457 within float precision.
         return new Vector3(
            Mathf.Round(modelScaleVector3.x * Mathf.Pow(10, decimals)) / Mathf.Pow(10, decimals),
            Mathf.Round(modelScaleVector3.y * Mathf.Pow(10, decimals)) / Mathf.Pow(10, decimals),
            Mathf.Round(modelScaleVector3.z * Mathf.Pow(10, decimals)) / Mathf.Pow(10, decimals));
      }
   }
}
