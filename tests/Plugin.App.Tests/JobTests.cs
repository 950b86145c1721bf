/*
 * Runs the plugin end to end. Each test builds a PluginRun, acts on orders through its Host, then
 * checks what reached the in-memory SailPlay server (purchases, products, categories) or what the
 * plugin wrote back: order external data, Host errors and log files. Results that appear on other
 * threads are polled with PluginRun.WaitFor. SendOrdersWorker is driven by calling Elapsed
 * directly. The expected names, cards and phones come from seed.json users and from the products
 * PluginRun registers before the plugin loads.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Plugin.App.Helpers;
using Plugin.App.Services.SailPlay;
using Plugin.App.Workers;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.App.Tests
{
    /// <summary>
    /// Задачи плагина, запущенного заменителем iiko Front
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Phone of a seed.json user. The checkin test's expected comment shows this user as Иван
        /// Петров with 150 points.
        /// </summary>
        private const string Phone = "79001234567";

        [Fact]
        public void Start_CreatesConfigFromBase_AndSendsNomenclature()
        {
            using var run = new PluginRun(start: false);
            run.SailPlay.Products["200"] = new JObject { ["name"] = "Старое имя", ["sku"] = "200" };

            run.Start();

            // PluginRun wrote only base.sailplay_plugin_config.xml. Finding local-key in
            // sailplay_plugin_config.xml shows the local config was built from the base one.
            var config = File.ReadAllText(Path.Combine(run.Folder, "sailplay_plugin_config.xml"));
            Assert.Contains("<StoreDepartmentKey>local-key</StoreDepartmentKey>", config);
            // Polls for up to 15 seconds until product 200 carries its Host name and the Article
            // product has arrived.
            PluginRun.WaitFor(() => (string)run.SailPlay.Products["200"]["name"] == "Хлеб" && run.SailPlay.Products.ContainsKey(PluginRun.Article));
            // Group 1 on the Host becomes category sku 1, and coffee 101, registered under group
            // 1, must point at it through category_sku.
            Assert.Equal("Напитки", (string)run.SailPlay.Categories["1"]["name"]);
            Assert.Equal("1", (string)run.SailPlay.Products["101"]["category_sku"]);
        }

        [Fact]
        public void BarcodeScan_AttachesUserByPhoneOrCard_AndRejectsOtherValues()
        {
            using var run = new PluginRun();
            var byPhone = run.Host.OpenOrder();
            var byCard = run.Host.OpenOrder();
            var rejected = run.Host.OpenOrder();

            // The phone is a seed user's phone, so the scan is taken.
            Assert.True(run.Host.ScanBarcode(byPhone.Number, Phone));
            // 5555000011 is a seed user's card, and the check further down expects that user's
            // phone, 79007654321, to be stored on the order.
            Assert.True(run.Host.ScanBarcode(byCard.Number, "5555000011"));
            // Neither phone nor card in form, so the scan is refused with a format error.
            Assert.False(run.Host.ScanBarcode(rejected.Number, "card-abc"));
            Assert.Equal("Значение 'card-abc' не было определено как телефон или карта.", run.Host.Errors.Last());
            // Valid phone form but no seed user, so the server answers "user not found" and the
            // plugin reports that it could not get the guest.
            Assert.False(run.Host.ScanBarcode(rejected.Number, "79990000000"));
            Assert.Equal("Неудалось получить информацию о госте.", run.Host.Errors.Last());

            Assert.Equal(Phone, run.External(byPhone, OrderUserService.UserPhoneKey));
            Assert.Equal("79007654321", run.External(byCard, OrderUserService.UserPhoneKey));
            // Both refused scans leave nothing stored on the third order.
            Assert.Null(run.External(rejected, OrderUserService.UserPhoneKey));
        }

        [Fact]
        public void ClosedOrder_IsSentOnceWithCartAndAttributes_OpenOrderIsNot()
        {
            using var run = new PluginRun();
            // This order gets item 200 but is never closed, so the single purchase asserted below
            // must come from the closed order alone.
            var open = run.Host.OpenOrder();
            run.Host.AddItem(open.Number, "200");
            var order = CloseOrderWithUser(run);
            var worker = run.Resolve<SendOrdersWorker>();

            worker.Elapsed();

            var purchase = run.SailPlay.Purchases.Values.Single();
            Assert.Equal(OrderNumSailPlayHelper.GetOrderNum(order), (string)purchase["order_num"]);
            Assert.Equal(Phone, (string)purchase["user_phone"]);
            // Cart line for sku 101 carries quantity 2, as added by CloseOrderWithUser.
            Assert.Contains(purchase["cart"].Values(), position => (string)position["sku"] == "101" && (decimal)position["quantity"] == 2);
            Assert.Equal("cash", (string)purchase["attributes"]["payment_method"]);
            // The order is marked as sent through its external data.
            Assert.Equal(bool.TrueString, run.External(order, "CheckSended"));

            // Purchases is emptied before the second run. Nothing is sent again, so what stops a
            // repeat is the order's sent mark, not the server's state.
            run.SailPlay.Purchases.Clear();
            worker.Elapsed();
            Assert.Empty(run.SailPlay.Purchases);
        }

        [Fact]
        public void StornedOrder_PurchaseIsDeleted()
        {
            using var run = new PluginRun();
            var order = CloseOrderWithUser(run);
            run.Resolve<SendOrdersWorker>().Elapsed();
            Assert.Single(run.SailPlay.Purchases);

            // Storno makes the plugin call purchases/delete, which removes the entry keyed by
            // order_num.
            run.Host.Storno(order.Number);

            // Checked without WaitFor, so the deletion must be done by the time Storno returns.
            Assert.Empty(run.SailPlay.Purchases);
        }

        [Fact]
        public void Checkin_AttachesUser_ThenAddsCommentedProductOnce()
        {
            using var run = new PluginRun();
            var order = run.Host.OpenOrder();

            // 1234567890 is not a valid phone (see ValidateService_PhoneCardAndCardRange), yet it
            // must resolve to the seed user with Phone.
            run.Host.SetCheckin(order.Number, "1234567890");

            // The checkin key is cleared from the order once the plugin has handled it.
            PluginRun.WaitFor(() => run.External(order, FrontHost.Host.CheckinKey) == null);
            Assert.Equal(Phone, run.External(order, OrderUserService.UserPhoneKey));
            PluginRun.WaitFor(() => order.Items.Any());
            // Extra time after the first item appears, so that Single below would catch a second
            // addition.
            Thread.Sleep(3500);
            var item = (IOrderProductItem)order.Items.Single();
            Assert.Equal(PluginRun.Article, item.Product.Number);
            // The comment is built from the seed user's name, phone and points.
            Assert.Equal("Гость: Иван Петров, телефон: 79001234567, баллы: 150", item.Comment);
        }

        [Fact]
        public void OrderChange_IsLoggedWithGuestAndPayments()
        {
            using var run = new PluginRun();
            var order = run.Host.OpenOrder();
            // Argument order is name, phone, card, as the expected log line shows.
            run.Host.AddClient(order.Number, "Иван", Phone, "1234567890");

            run.Host.Pay(order.Number, "Наличные", 100);

            var log = Path.Combine(run.Folder, "logs");
            // The double space after "Payments:" is part of the expected log text.
            PluginRun.WaitFor(() => ReadLogs(log).Contains("Guest: Иван 79001234567 1234567890, Payments:  Name: Наличные, Sum: 100, Status: Processed"));
        }

        /// <summary>
        /// Orders 2 × 150 of coffee 101, attaches the seed user by scan, pays 300 in cash and
        /// closes, giving an order the send worker will pick up.
        /// </summary>
        private static IOrder CloseOrderWithUser(PluginRun run)
        {
            var order = run.Host.OpenOrder();
            run.Host.AddItem(order.Number, "101", 2);
            Assert.True(run.Host.ScanBarcode(order.Number, Phone));
            run.Host.Pay(order.Number, "Наличные", 300);
            run.Host.Close(order.Number);
            return order;
        }

        /// <summary>
        /// Log files may still be held open by the logger, so each is opened with
        /// FileShare.ReadWrite. All files in the folder are joined into one string.
        /// </summary>
        private static string ReadLogs(string folder)
        {
            return string.Concat(Directory.GetFiles(folder).Select(file =>
            {
                using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using var reader = new StreamReader(stream, Encoding.UTF8);
                return reader.ReadToEnd();
            }));
        }
    }
}
