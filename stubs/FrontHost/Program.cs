// Заменитель программы iiko Front (не воссоздаётся): консоль, которая загружает плагин и выполняет команды из файла номенклатуры и со стандартного ввода.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Resto.Front.Api;

namespace FrontHost;

static class Program
{
    static int Main(string[] args)
    {
        Console.OutputEncoding = Console.InputEncoding = new UTF8Encoding(false);
        if (args.Length is < 2 or > 3) { Console.WriteLine("usage: FrontHost.exe <plugin.dll> <configsDirectory> [nomenclature file]"); return 2; }
        var host = new Host(args[1]);
        IFrontPlugin plugin;
        try
        {
            // Номенклатура есть в iiko Front до загрузки плагинов.
            if (args.Length == 3) using (var file = File.OpenText(args[2])) RunAll(host, file);
            plugin = host.LoadPlugin(args[0]);
        }
        catch (Exception e) { Console.WriteLine("error: " + e.Message); return 1; }
        Console.WriteLine("plugin loaded: " + plugin.GetType().FullName);
        RunAll(host, Console.In);
        plugin.Dispose();
        return 0;
    }

    static void RunAll(Host host, TextReader reader)
    {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            var t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (t.Length == 0 || t[0].StartsWith("#")) continue;
            if (t[0] == "quit") break;
            try { Run(host, t); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }

    static void Run(Host h, string[] t)
    {
        int N() => int.Parse(t[1], CultureInfo.InvariantCulture);
        decimal D(int i) => decimal.Parse(t[i], NumberStyles.Number, CultureInfo.InvariantCulture);
        string O(int i) => t.Length > i ? t[i] : null;
        switch (t[0])
        {
            case "group": h.AddGroup(t[1], t[2], O(3)); break;
            case "product": h.AddProduct(t[1], t[2], D(3), O(4)); break;
            case "order": var o = h.OpenOrder(); Console.WriteLine($"order {o.Number} {o.Id}"); break;
            case "item": h.AddItem(N(), t[2], t.Length > 3 ? D(3) : 1); break;
            case "scan": Console.WriteLine("scan taken: " + h.ScanBarcode(N(), t[2])); break;
            case "checkin": h.SetCheckin(N(), t[2]); break;
            case "client": h.AddClient(N(), t[2], t[3], t[4]); break;
            case "pay": h.Pay(N(), t[2], D(3)); break;
            case "close": h.Close(N()); break;
            case "storno": h.Storno(N()); break;
            case "show": Console.WriteLine(h.ShowOrder(N())); break;
            case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(t[1], CultureInfo.InvariantCulture))); break;
            default: throw new InvalidOperationException("unknown command: " + t[0]);
        }
    }
}
