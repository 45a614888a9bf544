// Stand-in for Xamarin.Essentials' Clipboard (the served package throws on every device API): the phone's
// clipboard. Device side of the stand-in: DeviceText, the clipboard's text (the host or a test reads or sets it).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        public static volatile string DeviceText;

        public static bool HasText => !string.IsNullOrEmpty(DeviceText);

        public static Task SetTextAsync(string text)
        {
            DeviceText = text;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(DeviceText);
    }
}
