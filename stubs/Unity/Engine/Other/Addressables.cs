// Stand-in for Unity's Addressables (com.unity.addressables: UnityEngine.AddressableAssets and
// UnityEngine.ResourceManagement[.AsyncOperations/.Exceptions]): assets looked up by key through hooks the Player
// sets; an unknown key fails with InvalidKeyException, reported through ResourceManager.ExceptionHandler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.Exceptions;

namespace UnityEngine.ResourceManagement.Exceptions
{
    public class OperationException : Exception
    {
        public OperationException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None = 0, Succeeded = 1, Failed = 2 }

    public struct AsyncOperationHandle
    {
        internal object Result;
        internal AsyncOperationStatus StatusValue;
        internal Exception Error;

        public bool IsDone => true;
        public bool IsValid() => true;
        public AsyncOperationStatus Status => StatusValue;
        public Exception OperationException => Error;
        public float PercentComplete => 1f;
        public object WaitForCompletion() => Result;
    }

    /// <summary>A finished load (the stand-in loads synchronously).</summary>
    public struct AsyncOperationHandle<TObject>
    {
        private readonly TObject m_Result;
        private readonly AsyncOperationStatus m_Status;
        private readonly Exception m_Error;

        internal AsyncOperationHandle(TObject result, AsyncOperationStatus status, Exception error)
        {
            m_Result = result;
            m_Status = status;
            m_Error = error;
        }

        public TObject Result => m_Result;
        public bool IsDone => true;
        /// <summary>
        /// Always true here, even for a default or released handle; in Unity, IsValid gives false
        /// for those.
        /// </summary>
        public bool IsValid() => true;
        public AsyncOperationStatus Status => m_Status;
        public Exception OperationException => m_Error;
        public float PercentComplete => 1f;
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(m_Result);
        public TObject WaitForCompletion() => m_Result;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value(this);
            remove { }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) =>
            new AsyncOperationHandle { Result = h.m_Result, StatusValue = h.m_Status, Error = h.m_Error };
    }
}

namespace UnityEngine.ResourceManagement
{
    public class ResourceManager
    {
        /// <summary>Called for every failed operation; by default the exception is logged.</summary>
        public static Action<AsyncOperationHandle, Exception> ExceptionHandler { get; set; } = (handle, exception) => Debug.LogException(exception);
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : OperationException
    {
        public InvalidKeyException(object key) : this(key, typeof(object)) { }

        /// <summary>existingType: the type of the asset the key does name, when it names one of another type.</summary>
        public InvalidKeyException(object key, Type type, Type existingType = null)
            : base($"Exception of type 'UnityEngine.AddressableAssets.InvalidKeyException' was thrown. No Asset found for Key={key}, Type={type}" +
                   (existingType == null ? "" : $". Key exists as Type={existingType}, which is not assignable from the requested Type={type}"))
        {
            Key = key;
            Type = type;
        }

        public object Key { get; }
        public Type Type { get; }
    }

    public static class Addressables
    {
        /// <summary>Stand-in only: (address, type) to asset, or null when the key is unknown.</summary>
        public static Func<string, Type, object> Loader { get; set; }

        /// <summary>Stand-in only: (label, type) to the assets carrying that label, or null when none.</summary>
        public static Func<string, Type, IEnumerable<object>> LabelLoader { get; set; }

        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        private static AsyncOperationHandle<T> Fail<T>(object key, object found = null)
        {
            var error = new InvalidKeyException(key, typeof(T), found?.GetType());
            var handle = new AsyncOperationHandle<T>(default, AsyncOperationStatus.Failed, error);
            ResourceManager.ExceptionHandler?.Invoke(handle, error);
            return handle;
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            object asset = Loader?.Invoke(key?.ToString(), typeof(TObject));
            if (asset is TObject t) return new AsyncOperationHandle<TObject>(t, AsyncOperationStatus.Succeeded, null);
            return Fail<TObject>(key, asset);
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            IEnumerable<object> found = LabelLoader?.Invoke(key?.ToString(), typeof(TObject));
            if (found == null) return Fail<IList<TObject>>(key);
            IList<TObject> list = found.OfType<TObject>().ToList();
            foreach (TObject item in list) callback?.Invoke(item);
            return new AsyncOperationHandle<IList<TObject>>(list, AsyncOperationStatus.Succeeded, null);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            AsyncOperationHandle<GameObject> prefab = LoadAssetAsync<GameObject>(key);
            if (prefab.Status != AsyncOperationStatus.Succeeded) return prefab;
            GameObject go = Object.Instantiate(prefab.Result, parent, instantiateInWorldSpace);
            return new AsyncOperationHandle<GameObject>(go, AsyncOperationStatus.Succeeded, null);
        }

        /// <summary>
        /// Releasing does nothing in this stub, for any overload. Unity decrements the handle's
        /// reference count and unloads the asset once it reaches zero.
        /// </summary>
        public static void Release<TObject>(TObject obj) { }
        public static void Release(AsyncOperationHandle handle) { }
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { }

        /// <summary>
        /// This stub always destroys the object and returns true. Unity returns false and leaves
        /// the object alone when it was not created by Addressables.InstantiateAsync.
        /// </summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            Object.Destroy(instance);
            return true;
        }
    }
}
