// Replacement servers' start (the outside services are not reachable here): dotnet run --project stubs/Servers --
// --urls http://127.0.0.1:5080
namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerHost.Create(args).Run();
        }
    }
}
