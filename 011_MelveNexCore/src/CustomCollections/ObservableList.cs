using System;
using System.Collections.Generic;

namespace MelveNex.Core.CustomCollections
{
    /// <summary>
    /// A list that calls OnValuesChanged after each change made through its own members. The
    /// callback can also be called by hand, e.g. once a listener is ready for values added earlier.
    /// </summary>
    public class ObservableList<T> : List<T>
    {
        public Action OnValuesChanged;

        public new void Add(T item)
        {
            base.Add(item);
            OnValuesChanged?.Invoke();
        }

        public new void AddRange(IEnumerable<T> items)
        {
            base.AddRange(items);
            OnValuesChanged?.Invoke();
        }

        public new void Clear()
        {
            base.Clear();
            OnValuesChanged?.Invoke();
        }

        /// <summary>
        /// Removes the last item; an empty list stays empty.
        /// </summary>
        public void RemoveLast()
        {
            if (Count == 0)
                return;
            RemoveAt(Count - 1);
            OnValuesChanged?.Invoke();
        }

        /// <summary>
        /// Replaces the last item with the value; an empty list gets it as its only item.
        /// </summary>
        public void ModifyLast(T value)
        {
            if (Count == 0)
                base.Add(value);
            else
                this[Count - 1] = value;
            OnValuesChanged?.Invoke();
        }
    }
}
