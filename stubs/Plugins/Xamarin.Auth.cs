// Stand-in for Xamarin.Auth (the package is not served here): the code only declares a field and a property of type
// Account and never assigns them.
namespace Xamarin.Auth
{
    public class Account
    {
    }
}
