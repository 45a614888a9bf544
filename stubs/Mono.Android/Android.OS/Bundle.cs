// Stand-in for Mono.Android's Android.OS.Bundle (no Android here): an activity's saved state. The host stand-in
// starts the app fresh, so none is ever passed.
namespace Android.OS
{
    public class Bundle
    {
    }
}
