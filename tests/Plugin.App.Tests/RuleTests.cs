/*
 * Checks single plugin services one at a time: product lookup, phone and card validation, the
 * attributes sent with a purchase, tag calls against the SailPlay server, discount logging, order
 * number format, and config file fallback. Some tests resolve services from a running PluginRun.
 * Others build them directly over a bare Host on the temp folder or on a fresh folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FrontHost;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.App.Services.SailPlay;
using Plugin.Enums;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Plugin.App.Tests
{
    /// <summary>
    /// Правила, на которых стоят задачи плагина
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ProductService_FindsByIdAndNumber_LeavesOutSharedNumbers()
        {
            using var run = new PluginRun();
            // Assert.Same below compares references, so the service must hand back the Host's own
            // product object.
            var coffee = (Product)run.Host.GetAllProducts().First(product => product.Number == "101");
            // Two products share number 300, which makes that number ambiguous.
            run.Host.AddProduct("300", "Чай", 100);
            run.Host.AddProduct("300", "Чай с молоком", 120);
            var service = run.Resolve<IProductService>();

            // A Guid string finds the product by Id, and a plain string finds it by Number.
            Assert.Same(coffee, service.GetProductByIdentifier(coffee.Id.ToString()));
            Assert.Same(coffee, service.GetProductByIdentifier("101"));
            // The shared number 300 gives null instead of either product, and so does a Guid that
            // matches no product.
            Assert.Null(service.GetProductByIdentifier("300"));
            Assert.Null(service.GetProductByIdentifier(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void ValidateService_PhoneCardAndCardRange()
        {
            var service = new ValidateService();

            // Eleven digits pass as a phone with or without a leading plus. Ten digits do not.
            Assert.True(service.Phone("79001234567"));
            Assert.True(service.Phone("+79001234567"));
            Assert.False(service.Phone("1234567890"));
            // Without a range, 13 digits pass as a card and letters fail.
            Assert.True(service.Card("1234567890123"));
            Assert.False(service.Card("12AB"));
            // With range "5-8", 6 digits pass while 4 and 9 fail. A single number such as "10"
            // allows exactly 10 digits, so 11 fail.
            Assert.True(service.Card("123456", "5-8"));
            Assert.False(service.Card("1234", "5-8"));
            Assert.False(service.Card("123456789", "5-8"));
            Assert.True(service.Card("1234567890", "10"));
            Assert.False(service.Card("12345678901", "10"));
        }

        [Fact]
        public void Attributes_PaymentMethodFlagsAndExternalDiscount()
        {
            using var run = new PluginRun();
            var service = run.Resolve<ISailPlayAttributesService>();
            // Cash plus a SailPlayPoints payment, left open.
            var cash = run.Host.OpenOrder();
            run.Host.Pay(cash.Number, "Наличные", 100);
            run.Host.Pay(cash.Number, "SailPlayPoints", 30);
            // Cash, card, SailPlayDiscount 40 and SailPlayPoints 10, then closed.
            var combined = run.Host.OpenOrder();
            run.Host.Pay(combined.Number, "Наличные", 100);
            run.Host.Pay(combined.Number, "Карта", 100);
            run.Host.Pay(combined.Number, "SailPlayDiscount", 40);
            run.Host.Pay(combined.Number, "SailPlayPoints", 10);
            run.Host.Close(combined.Number);
            // An order with no payments.
            var none = run.Host.OpenOrder();

            var cashAttributes = service.GetOrderAttributes(cash);
            Assert.Equal("cash", cashAttributes.PaymentMethod);
            Assert.True(cashAttributes.WriteOff);
            Assert.True(cashAttributes.NotDiscount);
            // With no SailPlayDiscount payment, ExternalDiscount stays null.
            Assert.Null(cashAttributes.ExternalDiscount);

            var combinedAttributes = service.GetOrderAttributes(combined);
            // Two kinds of money payment turn the method into "combined".
            Assert.Equal("combined", combinedAttributes.PaymentMethod);
            Assert.False(combinedAttributes.NotDiscount);
            // 50 is the 40 of SailPlayDiscount plus the 10 of SailPlayPoints.
            Assert.Equal(50m, combinedAttributes.ExternalDiscount);

            var noneAttributes = service.GetOrderAttributes(none);
            Assert.Equal("none", noneAttributes.PaymentMethod);
            Assert.False(noneAttributes.WriteOff);
        }

        [Fact]
        public void UserTags_CategoryAndUserTags_AddAndRemoveReachServer()
        {
            using var run = new PluginRun();
            var service = run.Resolve<ISailPlayUserService>();
            var manual = service.GetCategoryTags(TagCategoryName.Manual).ToList();

            // Manual tags come from the seed's tag_categories, which the server returns for the
            // requested category, in seed order.
            Assert.Equal(new[] { "VIP", "Кофеман", "Веган" }, manual.Select(tag => tag.TagValue));
            // Assert.Same shows the phone lookup returns the very tag objects from the list it was
            // given. This user holds only VIP.
            Assert.Same(manual[0], service.GetTagsByPhone("79001234567", manual).Single());
            Assert.Empty(service.GetTags("5555000011", manual));

            // Phone and card are both passed. The server matches by card whenever a card is
            // present, so Веган goes to the 5555000011 user and not to the phone user.
            service.AddTagsToUser(new List<string> { "Веган" }, "79001234567", "5555000011");
            // With no card, the server matches by phone, and VIP is removed from the phone user,
            // leaving no tags.
            service.RemoveTagsFromUser(new List<string> { "VIP" }, "79001234567", null);

            Assert.Equal(new[] { "Веган" }, run.SailPlay.Users.Single(user => user.Card == "5555000011").Tags);
            Assert.Empty(run.SailPlay.Users.Single(user => user.Phone == "79001234567").Tags);

            // An unknown phone makes the server answer "user not found", which surfaces as
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => service.AddTagsToUser(new List<string> { "VIP" }, "79990000000", null));
        }

        [Fact]
        public void LogHelper_WarnsWhenAppliedSumDiffersOrPaymentIsMissing()
        {
            // A bare Host with no plugin loaded. The first order it opens is number 1, which
            // appears in the expected warning text.
            var host = new Host(Path.GetTempPath());
            var order = host.OpenOrder();
            host.Pay(order.Number, "SailPlayDiscount", 40);
            var sink = new Sink();
            var logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();

            // 40 requested matches the 40 paid, and no points are requested, so no warning.
            LogHelper.LogAppliedDiscounts(logger, host, new OrderPaymentService(host), order, 40, 0);
            Assert.DoesNotContain(sink.Events, item => item.Level == LogEventLevel.Warning);

            // 50 requested against 40 paid gives the first warning. 30 points requested with no
            // points payment on the order gives the second.
            LogHelper.LogAppliedDiscounts(logger, host, new OrderPaymentService(host), order, 50, 30);
            var warnings = sink.Events.Where(item => item.Level == LogEventLevel.Warning).Select(item => item.RenderMessage()).ToList();
            Assert.Equal(new[]
            {
                "The actual amount of \"discount\" [40] differs from the requested [50]",
                $"\"points\" payment type was not actually added to the order 1:{order.Id}"
            }, warnings);
        }

        [Fact]
        public void OrderNum_IsBuiltFromNumberAndId_AndPrettified()
        {
            // The first order of a new Host has number 1.
            var order = new Host(Path.GetTempPath()).OpenOrder();
            var orderNum = OrderNumSailPlayHelper.GetOrderNum(order);

            // Format is "<number> / <order id>". Prettify keeps only the number after "№".
            Assert.Equal($"1 / {order.Id}", orderNum);
            Assert.Equal("№1", OrderNumSailPlayHelper.PrettifyOrderNum(orderNum, Logger.None));
            Assert.Throws<ArgumentNullException>(() => OrderNumSailPlayHelper.GetOrderNum(null));
        }

        [Fact]
        public void ConfigService_TakesLocalThenBaseThenDefault()
        {
            var folder = Path.Combine(Path.GetTempPath(), "sailplay-tests", Guid.NewGuid().ToString("N"));
            var local = Path.Combine(folder, "sailplay_plugin_config.xml");

            // An empty folder yields the default server address, and the default is also written
            // to the local file.
            Assert.Equal("https://sailplay.ru", NewConfigService(folder).Get().FirstSailPlayAccount.Server);
            Assert.Contains("https://sailplay.ru", File.ReadAllText(local));

            File.Delete(local);
            // With the local file gone, a base file containing range 6-8 is copied into the new
            // local file.
            File.WriteAllText(Path.Combine(folder, "base.sailplay_plugin_config.xml"),
                "<SailPlayPluginConfig><FirstSailPlayAccount><Server>http://127.0.0.1:1</Server></FirstSailPlayAccount><RangeCountCharCardNumber>6-8</RangeCountCharCardNumber></SailPlayPluginConfig>");
            Assert.Equal("6-8", NewConfigService(folder).Get().RangeCountCharCardNumber);
            Assert.Contains("6-8", File.ReadAllText(local));

            // Once the local file exists it takes precedence: editing it to 12 changes the result
            // even though the base still says 6-8.
            File.WriteAllText(local, File.ReadAllText(local).Replace("6-8", "12"));
            Assert.Equal("12", NewConfigService(folder).Get().RangeCountCharCardNumber);
        }

        /// <summary>
        /// Each call builds a new service with its own empty memory cache, so no earlier Get result
        /// is reused and every assert reads the files afresh.
        /// </summary>
        private static SailPlayPluginConfigurationService NewConfigService(string folder)
        {
            var cache = new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));
            return new SailPlayPluginConfigurationService(new Host(folder), cache, Logger.None);
        }

        /// <summary>
        /// Collects log events in memory so the test can check their level and rendered text.
        /// </summary>
        private sealed class Sink : ILogEventSink
        {
            public List<LogEvent> Events { get; } = new();

            public void Emit(LogEvent logEvent) => Events.Add(logEvent);
        }
    }
}
