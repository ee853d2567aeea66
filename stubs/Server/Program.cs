using System;

namespace Caltania.Stubs;

/// <summary>Runs the stand-in server until it is stopped (Ctrl+C): <c>dotnet run --project stubs/Server [port]</c>.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        using var server = StandInServer.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        Console.WriteLine("Caltania stand-in server on " + server.Address);
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }
}
