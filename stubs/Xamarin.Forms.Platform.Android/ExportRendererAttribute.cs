// Stand-in for Xamarin.Forms.Platform.Android's ExportRendererAttribute (Xamarin.Forms for Android is not served):
// names the renderer that the platform creates for an element type; Forms.Init registers every one it finds.
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
