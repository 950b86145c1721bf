/*
 * Builds one isolated environment per test. A SailPlayServer listens on a free loopback port. A
 * fresh temp folder holds a base config that points the plugin at that server. A Host is loaded
 * with one group and three products, and that order matters because Start loads the plugin
 * afterwards. Resolve reaches plugin services through the static PluginContext.Container, not
 * through this instance, and the assembly attribute above makes tests run one at a time. Dispose
 * stops the plugin and the server but leaves the folder on disk.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Autofac;
using FrontHost;
using Plugin.App;
using Plugin.Sdk.Wpf;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.App.Tests
{
    /// <summary>
    /// Запуск плагина в заменителе iiko Front против заменителя SailPlay на 127.0.0.1
    /// </summary>
    public sealed class PluginRun : IDisposable
    {
        /// <summary>
        /// Number of the "Гость SailPlay" product. The nomenclature test expects it on the server,
        /// and the checkin test expects it to be the item added to the order.
        /// </summary>
        public const string Article = "13579024680135790123";

        public PluginRun(bool start = true)
        {
            // Binding to port 0 lets the OS pick a free loopback port. The listener is stopped at
            // once so SailPlayServer can bind that same port over HTTP.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // seed.json is opened by relative path, so it must sit in the current directory when
            // tests run.
            SailPlay = new SailPlayServer.Server(port, "seed.json");
            SailPlay.Start();

            Directory.CreateDirectory(Folder);
            // Only the base file is written. Tests expect the plugin to derive
            // sailplay_plugin_config.xml from it, with Server set to this run's port and
            // credentials 1001, local-key and 1234.
            File.WriteAllText(Path.Combine(Folder, "base.sailplay_plugin_config.xml"),
                $"<SailPlayPluginConfig><FirstSailPlayAccount><Server>http://127.0.0.1:{port}</Server><PinCode>1234</PinCode>" +
                "<StoreDepartmentId>1001</StoreDepartmentId><StoreDepartmentKey>local-key</StoreDepartmentKey></FirstSailPlayAccount></SailPlayPluginConfig>");
            Host = new Host(Folder);
            Host.AddGroup("1", "Напитки");
            Host.AddProduct("101", "Кофе", 150, "1");
            Host.AddProduct("200", "Хлеб", 50);
            Host.AddProduct(Article, "Гость SailPlay", 0);
            // With start: false a test can prepare server state before calling Start itself.
            if (start)
                Start();
        }

        /// <summary>
        /// A new Guid per instance, so runs never share a config or log folder.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "sailplay-tests", Guid.NewGuid().ToString("N"));
        public SailPlayServer.Server SailPlay { get; }
        public Host Host { get; }
        public IFrontPlugin Plugin { get; private set; }

        /// <summary>
        /// Loads the plugin from the file path of the assembly that holds SailPlayPlugin.
        /// </summary>
        public void Start() => Plugin = Host.LoadPlugin(typeof(SailPlayPlugin).Assembly.Location);

        public T Resolve<T>() => PluginContext.Container.Resolve<T>();

        public string External(IOrder order, string key) => Host.TryGetOrderExternalDataByKey(order, key);

        /// <summary>
        /// Polls every 100 ms until the condition holds or the time is up, which is about 150 tries
        /// at the default 15 seconds. Exceptions while polling are ignored. After the time runs out
        /// the condition is tested once more outside the try, so a timeout fails the test through
        /// the assert, or through the exception that condition now throws.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds = 15)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
            {
                try
                {
                    if (condition())
                        return;
                }
                catch (Exception)
                {
                    // состояние меняется в другом потоке: пробуем ещё раз
                }
            }

            Assert.True(condition());
        }

        public void Dispose()
        {
            // Plugin is null when Start was never called. The plugin is disposed before the server
            // it talks to.
            Plugin?.Dispose();
            SailPlay.Dispose();
        }
    }
}
