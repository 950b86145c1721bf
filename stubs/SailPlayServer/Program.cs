// Замена сервера SailPlay для локальных запусков и тестов: SailPlayServer.exe <port> <seed.json>.
using System;
using System.Threading;

namespace SailPlayServer;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out var port))
        {
            Console.Error.WriteLine("usage: SailPlayServer.exe <port> <seed.json>");
            return 2;
        }
        using var server = new Server(port, args[1]);
        server.Start();
        Console.WriteLine($"SailPlay replacement listening on http://127.0.0.1:{port}/");
        var line = Console.ReadLine();
        if (line == null) Thread.Sleep(Timeout.Infinite);
        while (line != null && line.Trim() != "quit") line = Console.ReadLine();
        return 0;
    }
}
