// Does iikoFront's part: loads the plug-in into the in-memory iikoFront and lets a person raise what the terminal raises.
// Arguments: the Braleria Kitchen server's address and a menu file (lines "category;product").
using System;
using System.IO;
using System.Linq;
using Clients.EvoKitchen.Models;
using LazyCache;
using Plugin;
using Plugin.App.Services.Configs;
using Resto.Front.Api;

public static class Program
{
    private const string Help = "Commands: open, close, order <product> [<product>...], config, quit";
    /// <summary>
    /// The same id is the in-memory front's terminal group and, as a string, the Token saved below.
    /// </summary>
    private static readonly Guid TerminalsGroupId = new Guid("3f2504e0-4f89-41d3-9a0c-0305e82c3301");

    public static void Main(string[] args)
    {
        // Configuration files go to a fixed folder under the system temp path, so they are reused
        // between runs.
        var configs = Path.Combine(Path.GetTempPath(), "braleria-kitchen-example");
        var front = new InMemoryFront(TerminalsGroupId, configs) { IsAdministrator = true };
        // Each menu line is split on ';' and kept only if it has exactly two parts. For example,
        // "Drinks; Tea" adds product "Tea" in category "Drinks", while "a;b;c" or an empty line is
        // skipped.
        foreach (var entry in File.ReadAllLines(args[1]).Select(l => l.Split(';')).Where(p => p.Length == 2))
            front.AddProduct(entry[0].Trim(), entry[1].Trim());
        // The configuration is saved before EntryPoint is constructed below, with the server taken
        // from the first argument.
        new EvoKitchenConfigurationService(front, new CachingService(), Serilog.Core.Logger.None)
            .Save(new EvoKitchenConfig { Server = args[0], Token = TerminalsGroupId.ToString() });
        Console.WriteLine($"Terminal group {TerminalsGroupId}, server {args[0]}, configs in {configs}");

        var plugin = new EntryPoint();
        Console.WriteLine(Help);
        string line;
        // The loop stops at end of input (ReadLine returns null) or at a line that trims to
        // "quit".
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Empty entries are dropped, so "order  Tea" gives ["order","Tea"]. An empty line
            // gives no words, FirstOrDefault returns null, and the help text is printed.
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words.FirstOrDefault())
                {
                    case "open":
                        front.OpenCafeSession();
                        break;
                    case "close":
                        front.CloseCafeSession();
                        break;
                    // "order" with no product names falls through to default and prints the help.
                    case "order" when words.Length > 1:
                        var order = front.AddOrder(words.Skip(1).ToArray());
                        Console.WriteLine($"Order {order.Number} opened, revision {order.Revision}");
                        break;
                    case "config":
                        front.PressButton("Конфигурация Braleria Kitchen");
                        break;
                    default:
                        Console.WriteLine(Help);
                        break;
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.Collections.Generic.KeyNotFoundException)
            {
                // Only these two exception types are reported so the loop can go on; any other
                // exception leaves Main.
                Console.WriteLine($"Not done: {ex.Message}");
            }
        }

        plugin.Dispose();
    }
}
