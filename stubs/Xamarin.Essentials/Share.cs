// Stand-in for Xamarin.Essentials' Share (the served package throws on every device API): hands each request to
// the phone's share sheet, which shows it (prints a line) and records it. Device side of the stand-in:
// DeviceRequests, every ShareTextRequest / ShareFileRequest made, in order (the host or a test reads it).
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Text { get; set; }

        public string Uri { get; set; }

        public string Title { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static readonly ConcurrentQueue<object> DeviceRequests = new ConcurrentQueue<object>();

        public static Task RequestAsync(ShareTextRequest request)
        {
            DeviceRequests.Enqueue(request);
            Console.WriteLine($"[share] text: {request.Title} {request.Text} {request.Uri}");
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            DeviceRequests.Enqueue(request);
            Console.WriteLine($"[share] file: {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }
}
