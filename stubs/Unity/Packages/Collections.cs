// Stand-in for Unity's Unity.Collections (com.unity.collections): NativeArray/NativeList over managed arrays (copies
// of the struct share one buffer, as native containers do), FixedString64Bytes, Allocator and the job attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Jobs;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T>, IEquatable<NativeArray<T>> where T : struct
    {
        private T[] m_Buffer;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            m_Buffer = new T[length];
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            m_Buffer = (T[])array.Clone();
        }

        public NativeArray(NativeArray<T> array, Allocator allocator)
        {
            m_Buffer = (T[])array.m_Buffer.Clone();
        }

        internal NativeArray(T[] shared, bool share) { m_Buffer = shared; }

        public T this[int index]
        {
            get => m_Buffer[index];
            set => m_Buffer[index] = value;
        }

        public int Length => m_Buffer?.Length ?? 0;
        public bool IsCreated => m_Buffer != null;

        /// <summary>
        /// Only clears this copy's reference, so other copies of the struct keep the buffer and
        /// stay usable; Unity frees the memory, which makes every copy invalid, and with safety
        /// checks later use throws.
        /// </summary>
        public void Dispose() { m_Buffer = null; }

        public JobHandle Dispose(JobHandle inputDeps)
        {
            m_Buffer = null;
            return inputDeps;
        }

        public T[] ToArray() => (T[])m_Buffer.Clone();
        /// <summary>
        /// Copies this array's length from the source without checking that the lengths match;
        /// Unity throws when they differ, while here a longer source is silently cut short.
        /// </summary>
        public void CopyFrom(T[] array) => Array.Copy(array, m_Buffer, m_Buffer.Length);
        public void CopyFrom(NativeArray<T> array) => Array.Copy(array.m_Buffer, m_Buffer, m_Buffer.Length);
        public void CopyTo(T[] array) => Array.Copy(m_Buffer, array, m_Buffer.Length);
        public void CopyTo(NativeArray<T> array) => Array.Copy(m_Buffer, array.m_Buffer, m_Buffer.Length);

        /// <summary>
        /// Copies the range into a new buffer, so writes to the sub-array never reach this array;
        /// Unity's sub-array is a view sharing the same memory.
        /// </summary>
        public NativeArray<T> GetSubArray(int start, int length)
        {
            var sub = new T[length];
            Array.Copy(m_Buffer, start, sub, 0, length);
            return new NativeArray<T>(sub, true);
        }

        public static void Copy(NativeArray<T> src, NativeArray<T> dst) => Array.Copy(src.m_Buffer, dst.m_Buffer, src.Length);
        public static void Copy(T[] src, NativeArray<T> dst) => Array.Copy(src, dst.m_Buffer, src.Length);
        public static void Copy(NativeArray<T> src, T[] dst) => Array.Copy(src.m_Buffer, dst, src.Length);

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)(m_Buffer ?? Array.Empty<T>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public bool Equals(NativeArray<T> other) => ReferenceEquals(m_Buffer, other.m_Buffer);
        public override bool Equals(object obj) => obj is NativeArray<T> other && Equals(other);
        public override int GetHashCode() => m_Buffer?.GetHashCode() ?? 0;
    }

    public struct NativeList<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private List<T> m_List;

        public NativeList(Allocator allocator) : this(1, allocator) { }

        public NativeList(int initialCapacity, Allocator allocator) { m_List = new List<T>(initialCapacity); }

        public T this[int index]
        {
            get => m_List[index];
            set => m_List[index] = value;
        }

        public int Length
        {
            get => m_List.Count;
            set => Resize(value, NativeArrayOptions.ClearMemory);
        }

        public int Capacity { get => m_List.Capacity; set => m_List.Capacity = value; }
        public bool IsCreated => m_List != null;
        public bool IsEmpty => m_List.Count == 0;

        public void Add(T value) => m_List.Add(value);
        /// <summary>
        /// Grows the list past its capacity; with safety checks Unity throws when the capacity is
        /// full.
        /// </summary>
        public void AddNoResize(T value) => m_List.Add(value);
        public void AddRange(NativeArray<T> array) => m_List.AddRange(array);
        public void Clear() => m_List.Clear();
        public void RemoveAt(int index) => m_List.RemoveAt(index);

        public void RemoveAtSwapBack(int index)
        {
            m_List[index] = m_List[m_List.Count - 1];
            m_List.RemoveAt(m_List.Count - 1);
        }

        public void Resize(int length, NativeArrayOptions options)
        {
            if (length < m_List.Count) m_List.RemoveRange(length, m_List.Count - length);
            while (m_List.Count < length) m_List.Add(default);
        }

        public void ResizeUninitialized(int length) => Resize(length, NativeArrayOptions.UninitializedMemory);

        /// <summary>
        /// Returns a copy, so later writes to the list or the array are not seen by the other;
        /// Unity's AsArray aliases the list's memory.
        /// </summary>
        public NativeArray<T> AsArray() => new NativeArray<T>(m_List.ToArray(), Allocator.None);
        public T[] ToArray() => m_List.ToArray();
        public NativeArray<T> ToArray(Allocator allocator) => new NativeArray<T>(m_List.ToArray(), allocator);
        public void Dispose() { m_List = null; }

        public JobHandle Dispose(JobHandle inputDeps)
        {
            m_List = null;
            return inputDeps;
        }

        public IEnumerator<T> GetEnumerator() => (m_List ?? new List<T>()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Text of at most 61 UTF-8 bytes, compared by value.</summary>
    public struct FixedString64Bytes : IEquatable<FixedString64Bytes>, IComparable<FixedString64Bytes>
    {
        public const int UTF8MaxLengthInBytes = 61;
        private string m_Value;

        public FixedString64Bytes(string source)
        {
            if (source != null && System.Text.Encoding.UTF8.GetByteCount(source) > UTF8MaxLengthInBytes)
                throw new ArgumentException($"Value {source} is too long for FixedString64Bytes");
            m_Value = source ?? string.Empty;
        }

        public string Value => m_Value ?? string.Empty;
        public int Length => System.Text.Encoding.UTF8.GetByteCount(Value);
        public bool IsEmpty => Value.Length == 0;
        public int Capacity => UTF8MaxLengthInBytes;

        public static implicit operator FixedString64Bytes(string b) => new FixedString64Bytes(b);
        public static bool operator ==(FixedString64Bytes a, FixedString64Bytes b) => a.Value == b.Value;
        public static bool operator !=(FixedString64Bytes a, FixedString64Bytes b) => a.Value != b.Value;
        public bool Equals(FixedString64Bytes other) => Value == other.Value;
        public override bool Equals(object obj) => obj is FixedString64Bytes other && Equals(other) || obj is string s && s == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(FixedString64Bytes other) => string.CompareOrdinal(Value, other.Value);
        public override string ToString() => Value;
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class WriteOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DeallocateOnJobCompletionAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableParallelForRestrictionAttribute : Attribute { }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableUnsafePtrRestrictionAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableContainerSafetyRestrictionAttribute : Attribute { }
}
