// Stand-in of the third-party sites, the payment gateway and the SMS gateway (not those services), run from the command line.
namespace Galrerix.Stubs;

/// <summary>
/// dotnet run --project stubs/Galrerix.Stubs [url], by default on http://127.0.0.1:5100.
/// </summary>
public static class Program
{
    public static void Main(string[] args) =>
        StubServer.Start(args.FirstOrDefault() ?? "http://127.0.0.1:5100").WaitForShutdown();
}
