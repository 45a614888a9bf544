// Stand-in for Plugin.Fingerprint (the package is not served here): the phone's fingerprint sensor. Every task it
// returns is already completed (a caller blocks on .Result on the UI thread). Device side of the stand-in:
// CrossFingerprint.DeviceSensorAvailable and CrossFingerprint.DeviceFingerMatches, which the host or a test sets;
// by default there is no sensor and nobody is authenticated.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string reason)
        {
        }

        public AuthenticationRequestConfiguration(string title, string reason)
        {
        }

        public string FallbackTitle { get; set; }

        public string CancelTitle { get; set; }

        public bool UseDialog { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static volatile bool DeviceSensorAvailable;

        public static volatile bool DeviceFingerMatches;

        public static IFingerprint Current { get; } = new Sensor();

        class Sensor : IFingerprint
        {
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(DeviceSensorAvailable);

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
            {
                return Task.FromResult(new FingerprintAuthenticationResult { Authenticated = DeviceSensorAvailable && DeviceFingerMatches });
            }
        }
    }
}
