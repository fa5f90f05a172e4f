// Stand-in for Unity Gaming Services Core and Authentication (Unity.Services.Core.UnityServices,
// Unity.Services.Authentication.AuthenticationService): no servers. Initialising only marks the
// services ready; anonymous sign-in gives this process a fresh player id that it keeps.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initializing,
        Initialized
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; } = ServicesInitializationState.Uninitialized;

        public static Task InitializeAsync()
        {
            // Goes straight to Initialized and finishes at once with no work done, whereas in
            // Unity Gaming Services the call is asynchronous and State reads Initializing while it
            // runs.
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }

    public class RequestFailedException : Exception
    {
        public int ErrorCode { get; }

        public RequestFailedException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationException : Unity.Services.Core.RequestFailedException
    {
        public AuthenticationException(int errorCode, string message) : base(errorCode, message)
        {
        }
    }

    public interface IAuthenticationService
    {
        bool IsSignedIn { get; }
        string PlayerId { get; }
        Task SignInAnonymouslyAsync();
        void SignOut();
    }

    public class AuthenticationService : IAuthenticationService
    {
        public static IAuthenticationService Instance { get; } = new AuthenticationService();

        public bool IsSignedIn { get; private set; }
        public string PlayerId { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            if (Unity.Services.Core.UnityServices.State != Unity.Services.Core.ServicesInitializationState.Initialized)
                throw new AuthenticationException(0, "Unity Services are not initialized.");
            if (PlayerId == null)
                PlayerId = Guid.NewGuid().ToString("N");
            IsSignedIn = true;
            return Task.CompletedTask;
        }

        public void SignOut()
        {
            IsSignedIn = false;
        }
    }
}
