// Stand-in for Xamarin.Essentials' Email (the served package throws on every device API): hands each message to
// the phone's mail composer, which shows it (prints a line) and records it. Device side of the stand-in:
// DeviceComposed, every EmailMessage composed, in order (the host or a test reads it).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static readonly ConcurrentQueue<EmailMessage> DeviceComposed = new ConcurrentQueue<EmailMessage>();

        public static Task ComposeAsync(EmailMessage message)
        {
            DeviceComposed.Enqueue(message);
            Console.WriteLine($"[email] to: {string.Join(", ", message.To)}");
            return Task.CompletedTask;
        }
    }
}
