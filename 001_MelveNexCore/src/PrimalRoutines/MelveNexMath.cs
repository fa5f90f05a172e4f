using JetBrains.Annotations;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
	public static class MelveNexMath
	{
		[Pure]
		public static bool IsEven(int integer)
		{
			// This also holds for negatives: -3 % 2 is -1, which is not 0, and -4 % 2 is 0.
			return integer % 2 == 0;
		}

		/// <summary>
		/// Determines whether a given value is between boundary value 0 and boundary value 1 (including equals).
		/// </summary>
		/// <param name="value">A floating-point number.</param>
		/// <param name="boundaryValue0">The first boundary value.</param>
		/// <param name="boundaryValue1">The second boundary value.</param>
		/// <returns>True when value lies between the two boundary values (inclusive), in either order.</returns>
		[Pure]
		public static bool IsBetween(float value, float boundaryValue0, float boundaryValue1)
		{
			// & binds tighter than |, so this reads as (b0 <= v and v <= b1) or (b1 <= v and v <=
			// b0). A NaN in any argument yields false.
			return boundaryValue0 <= value & value <= boundaryValue1 |
			       boundaryValue1 <= value & value <= boundaryValue0;
		}

		[Pure]
		public static Vector3 RoundedVector3(Vector3 modelScaleVector3, int decimals = 5)
		{
			// With decimals 2, 1.23456 becomes round(123.456) / 100 = 1.23. Mathf.Round sends .5
			// to the even number. Large decimals exceed float precision.
			return new Vector3(
				Mathf.Round(modelScaleVector3.x * Mathf.Pow(10, decimals)) / Mathf.Pow(10, decimals),
				Mathf.Round(modelScaleVector3.y * Mathf.Pow(10, decimals)) / Mathf.Pow(10, decimals),
				Mathf.Round(modelScaleVector3.z * Mathf.Pow(10, decimals)) / Mathf.Pow(10, decimals));
		}
	}
}
