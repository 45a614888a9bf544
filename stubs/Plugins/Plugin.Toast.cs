// Stand-in for Plugin.Toast (the package is not served here): shows each toast by printing it, from any thread,
// without waiting for anything. Device side of the stand-in: CrossToastPopUp.DeviceToasts, every message shown, in
// order (the host or a test reads it).
using System;
using System.Collections.Concurrent;
using Plugin.Toast.Abstractions;

namespace Plugin.Toast.Abstractions
{
    public enum ToastLength
    {
        Short
    }

    public interface IToastPopUp
    {
        void ShowToastMessage(string message, ToastLength toastLength = ToastLength.Short);
    }
}

namespace Plugin.Toast
{
    public static class CrossToastPopUp
    {
        public static readonly ConcurrentQueue<string> DeviceToasts = new ConcurrentQueue<string>();

        public static IToastPopUp Current { get; } = new ConsoleToast();

        class ConsoleToast : IToastPopUp
        {
            public void ShowToastMessage(string message, ToastLength toastLength = ToastLength.Short)
            {
                DeviceToasts.Enqueue(message);
                Console.WriteLine($"[toast] {message}");
            }
        }
    }
}
