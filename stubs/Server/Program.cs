// Stand-in for the installer app's back end; see BackEnd.cs. Start: dotnet run --project stubs/Server -- --port 5080
namespace Stubs.Server
{
    public static class Program
    {
        public static void Main(string[] args) => BackEnd.Build(args).Run();
    }
}
