// Stand-in for Mono.Android's Android.Content.Intent (no Android here): a request to another app; it holds its
// action and MIME type.
namespace Android.Content
{
    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public string Type { get; private set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }
    }
}
