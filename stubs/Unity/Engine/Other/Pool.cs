// Stand-in for Unity's UnityEngine.Pool (UnityEngine.CoreModule): simple object and collection pools.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> : IDisposable where T : class
    {
        private readonly Stack<T> m_Stack = new Stack<T>();
        private readonly Func<T> m_Create;
        private readonly Action<T> m_OnGet;
        private readonly Action<T> m_OnRelease;
        private readonly Action<T> m_OnDestroy;
        private readonly int m_MaxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            m_Create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            m_OnGet = actionOnGet;
            m_OnRelease = actionOnRelease;
            m_OnDestroy = actionOnDestroy;
            m_MaxSize = maxSize;
        }

        public int CountAll { get; private set; }
        public int CountInactive => m_Stack.Count;
        public int CountActive => CountAll - CountInactive;

        public T Get()
        {
            T item;
            if (m_Stack.Count == 0)
            {
                item = m_Create();
                CountAll++;
            }
            else
            {
                item = m_Stack.Pop();
            }
            m_OnGet?.Invoke(item);
            return item;
        }

        public PooledObject<T> Get(out T v) => new PooledObject<T>(v = Get(), this);

        /// <summary>
        /// collectionCheck is ignored, so releasing an item already in the pool pushes it a second
        /// time. Unity throws InvalidOperationException in that case when the check is on.
        /// </summary>
        public void Release(T element)
        {
            m_OnRelease?.Invoke(element);
            if (m_Stack.Count < m_MaxSize) m_Stack.Push(element);
            else { CountAll--; m_OnDestroy?.Invoke(element); }
        }

        public void Clear()
        {
            foreach (T item in m_Stack) m_OnDestroy?.Invoke(item);
            CountAll -= m_Stack.Count;
            m_Stack.Clear();
        }

        public void Dispose() => Clear();
    }

    public struct PooledObject<T> : IDisposable where T : class
    {
        private readonly T m_Value;
        private readonly ObjectPool<T> m_Pool;

        internal PooledObject(T value, ObjectPool<T> pool) { m_Value = value; m_Pool = pool; }

        public void Dispose() => m_Pool.Release(m_Value);
    }

    public static class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        private static readonly ObjectPool<TCollection> s_Pool = new ObjectPool<TCollection>(() => new TCollection(), null, c => c.Clear());

        public static TCollection Get() => s_Pool.Get();
        public static PooledObject<TCollection> Get(out TCollection value) => s_Pool.Get(out value);
        public static void Release(TCollection toRelease) => s_Pool.Release(toRelease);
    }

    public static class ListPool<T>
    {
        public static List<T> Get() => CollectionPool<List<T>, T>.Get();
        public static PooledObject<List<T>> Get(out List<T> value) => CollectionPool<List<T>, T>.Get(out value);
        public static void Release(List<T> toRelease) => CollectionPool<List<T>, T>.Release(toRelease);
    }

    public static class HashSetPool<T>
    {
        public static HashSet<T> Get() => CollectionPool<HashSet<T>, T>.Get();
        public static PooledObject<HashSet<T>> Get(out HashSet<T> value) => CollectionPool<HashSet<T>, T>.Get(out value);
        public static void Release(HashSet<T> toRelease) => CollectionPool<HashSet<T>, T>.Release(toRelease);
    }

    public static class DictionaryPool<TKey, TValue>
    {
        public static Dictionary<TKey, TValue> Get() => CollectionPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>>.Get();
        public static void Release(Dictionary<TKey, TValue> toRelease) => CollectionPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>>.Release(toRelease);
    }

    public static class GenericPool<T> where T : class, new()
    {
        private static readonly ObjectPool<T> s_Pool = new ObjectPool<T>(() => new T());
        public static T Get() => s_Pool.Get();
        public static PooledObject<T> Get(out T value) => s_Pool.Get(out value);
        public static void Release(T toRelease) => s_Pool.Release(toRelease);
    }
}
