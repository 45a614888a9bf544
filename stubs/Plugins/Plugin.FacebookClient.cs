// Stand-in for Plugin.FacebookClient (the package is not served here): Facebook sign-in on the phone. Device side
// of the stand-in: CrossFacebookClient.DeviceUser, the signed-in user's profile fields ("id", "email", "first_name",
// "last_name", ...), which the host or a test sets; by default it is null and every login is cancelled, so nobody
// is authenticated.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Plugin.FacebookClient
{
    public enum FacebookPermissionType
    {
        Read
    }

    public class FacebookResponse<T>
    {
        public FacebookResponse(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }

    public interface IFacebookClient
    {
        bool IsLoggedIn { get; }

        Task<FacebookResponse<bool>> LoginAsync(string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read);

        Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read);

        void Logout();
    }

    public static class CrossFacebookClient
    {
        public static volatile Dictionary<string, string> DeviceUser;

        public static IFacebookClient Current { get; } = new FacebookClientManager();

        class FacebookClientManager : IFacebookClient
        {
            public bool IsLoggedIn { get; private set; }

            public Task<FacebookResponse<bool>> LoginAsync(string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read)
            {
                if (DeviceUser == null)
                    throw new OperationCanceledException("Facebook login was cancelled.");
                IsLoggedIn = true;
                return Task.FromResult(new FacebookResponse<bool>(true));
            }

            public Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read)
            {
                var user = DeviceUser;
                if (!IsLoggedIn || user == null)
                    throw new InvalidOperationException("Not logged in to Facebook.");
                return Task.FromResult(new FacebookResponse<string>(JsonConvert.SerializeObject(user)));
            }

            public void Logout()
            {
                IsLoggedIn = false;
            }
        }
    }
}
