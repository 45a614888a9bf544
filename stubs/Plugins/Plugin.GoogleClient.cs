// Stand-in for Plugin.GoogleClient (the package is not served here): Google sign-in on the phone. Device side of
// the stand-in: CrossGoogleClient.DeviceUser, the Google account the user picks, which the host or a test sets; by
// default it is null and every sign-in is cancelled, so nobody is authenticated.
using System.Threading.Tasks;
using Plugin.GoogleClient.Shared;

namespace Plugin.GoogleClient.Shared
{
    public class GoogleUser
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }
    }

    public class GoogleResponse<T>
    {
        public GoogleResponse(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }

    public interface IGoogleClientManager
    {
        bool IsLoggedIn { get; }

        Task<GoogleResponse<GoogleUser>> LoginAsync();

        void Logout();
    }
}

namespace Plugin.GoogleClient
{
    public class GoogleClientBaseException : System.Exception
    {
        public GoogleClientBaseException(string message) : base(message)
        {
        }
    }

    public static class CrossGoogleClient
    {
        public static volatile GoogleUser DeviceUser;

        public static IGoogleClientManager Current { get; } = new GoogleClientManager();

        class GoogleClientManager : IGoogleClientManager
        {
            public bool IsLoggedIn { get; private set; }

            public Task<GoogleResponse<GoogleUser>> LoginAsync()
            {
                var user = DeviceUser;
                if (user == null)
                    throw new GoogleClientBaseException("Google sign-in was cancelled.");
                IsLoggedIn = true;
                return Task.FromResult(new GoogleResponse<GoogleUser>(user));
            }

            public void Logout()
            {
                IsLoggedIn = false;
            }
        }
    }
}
