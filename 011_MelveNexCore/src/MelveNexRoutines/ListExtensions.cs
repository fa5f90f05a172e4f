using System.Collections.Generic;

namespace MelveNex.Core.MelveNexRoutines
{
    /// <summary>
    /// Edits of a list's last item, as a stroke being drawn needs them.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Removes the last item; an empty list stays empty.
        /// </summary>
        public static void RemoveLast<T>(this List<T> list)
        {
            if (list.Count > 0)
            {
                list.RemoveAt(list.Count - 1);
            }
        }

        /// <summary>
        /// Replaces the last item with the value; an empty list gets it as its only item.
        /// </summary>
        public static void ModifyLast<T>(this List<T> list, T value)
        {
            if (list.Count == 0)
            {
                list.Add(value);
                return;
            }
            list[list.Count - 1] = value;
        }
    }
}
