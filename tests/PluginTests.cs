/*
 * Drives the GetTable payment processor against a CouponService on a free loopback port, with the
 * Host classes playing the front program. xUnit creates a new PluginTests for every test and
 * disposes it afterwards, so each test gets its own server with coupons freshly loaded from
 * coupons.json, its own order and an empty payment context. Dialog answers are fed in through
 * Console input, and log text is read back from Console output.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CouponServer;
using GetTable;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.GetTablePlugin.Tests
{
    // Each test plays the host: PluginContext set, the plug-in started (its licence refused),
    // then the payment processor run against a CouponServer on a free loopback port.
    public class PluginTests : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly OperationService operations = new OperationService { CurrentUser = new User { Name = "Anna" } };
        private readonly ConsoleViewManager view = new ConsoleViewManager();
        private readonly PaymentDataContext context = new PaymentDataContext();
        private readonly PaymentItem payment = new PaymentItem();
        private readonly GetTablePlugin plugin;
        private readonly GetTablePaymentProcessorDeposit processor;
        private readonly CouponService server;
        private readonly Order order;

        public PluginTests()
        {
            // This must come before the plug-in is constructed, because the first test reads that
            // construction's log lines back from output.
            Console.SetOut(output);
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = operations;
            plugin = new GetTablePlugin();
            processor = new GetTablePaymentProcessorDeposit();

            var url = $"http://127.0.0.1:{FreePort()}/";
            server = new CouponService(url, "test-key", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "coupons.json"));
            GetTableMethods.Init("test-key", "desk-1", url, CouponService.PathVerify, CouponService.PathServe, CouponService.PathRefund);

            // FullSum is 350 × 2 + 120 × 1 = 820, and the second item has no Category.
            order = new Order
            {
                Waiter = operations.CurrentUser,
                Guests = new IGuest[] { new Guest(), new Guest() },
                Items = new IOrderItem[]
                {
                    new OrderProductItem { Product = new Product { Name = "Борщ", Category = new ProductCategory { Name = "Супы" } }, Price = 350, Amount = 2 },
                    new OrderProductItem { Product = new Product { Name = "Морс" }, Price = 120, Amount = 1 },
                },
            };
            operations.AddOrder(order);
        }

        public void Dispose() => server.Stop();

        private static int FreePort()
        {
            // Port 0 lets the OS choose an unused port, and the probe is stopped to free that
            // number for HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void CollectData(string input)
        {
            Console.SetIn(new StringReader(input));
            processor.CollectData(order.Id, Guid.NewGuid(), null, null, view, context);
        }

        /// <summary>
        /// payment.Sum is still 0 here, since no test that pays also calls OnPaymentAdded.
        /// </summary>
        private void Pay() => processor.Pay(payment.Sum, order, payment, Guid.NewGuid(), null, null, operations, null, view, context);

        [Fact]
        public void Start_LogsRefusedLicenceAndShutsDown_ThenDisposes()
        {
            // Both lines were written during construction. The first is the refused
            // RegisterPaymentSystem's text behind ConsoleLog's WARN prefix, and the second is
            // PluginContext.Shutdown's message.
            Assert.Contains("WARN  Payment system 'GetTable' is not licensed", output.ToString());
            Assert.Contains("Plug-in shut down: Not inited", output.ToString());
            plugin.Dispose();
        }

        [Fact]
        public void CollectData_KeepsCouponAndDiscount()
        {
            // The server grants the lesser of coupon 1001's sum and the posted sum, which the test
            // expects to be 500.
            CollectData("1001\n");

            var data = context.GetRollbackData<GetTableContextData>();
            Assert.Equal("1001", data.coupon);
            Assert.Equal(500m, data.discount);
            Assert.Contains("[GetTable] Купон 1001 найден. Сумма скидки: 500", output.ToString());
        }

        [Fact]
        public void OnPaymentAdded_SetsPaymentSumToDiscount()
        {
            CollectData("1003\n");
            processor.OnPaymentAdded(order, payment, null, operations, null, view, context);

            Assert.Equal(250m, payment.Sum);
        }

        [Fact]
        public void Pay_ServesCoupon_SoItCannotBeVerifiedAgain()
        {
            CollectData("1001\n");
            Pay();

            // The raw rollback string is expected to be the bare coupon code. The server now marks
            // 1001 as served, so verifying it again gets 422.
            Assert.Equal("1001", context.GetRollbackData());
            var error = Assert.Throws<PaymentActionFailedException>(() => CollectData("1001\n"));
            Assert.Contains("Error code: 422", error.Message);
        }

        [Fact]
        public void ReturnPayment_RefundsCoupon_SoItCanBeServedAgain()
        {
            CollectData("1001\n");
            Pay();
            // Refunding clears the served flag on this test's server, so the same coupon verifies
            // and serves again.
            processor.ReturnPayment(500, order.Id, Guid.NewGuid(), Guid.NewGuid(), null, null, null, view, context);

            CollectData("1001\n");
            Pay();
            Assert.Equal("1001", context.GetRollbackData());
        }

        [Theory]
        [InlineData("y", true)]
        [InlineData("n", false)]
        public void CollectData_ExpiredCoupon_IsUsedOnlyWhenCashierAgrees(string answer, bool used)
        {
            // Record.Exception lets both answers reach the prompt check. On "n", the server's 422
            // for an expired coupon without force is expected to surface.
            var collect = Record.Exception(() => CollectData("1004\n" + answer + "\n"));

            Assert.Contains("Купон просрочен: срок действия истёк 30.11.2020. Использовать его? (y/n)", output.ToString());
            if (used)
                Assert.Equal(300m, context.GetRollbackData<GetTableContextData>().discount);
            else
                Assert.Contains("Error code: 422", Assert.IsType<PaymentActionFailedException>(collect).Message);
        }

        /// <summary>
        /// An empty line does not parse as a number, so ConsoleViewManager returns null, which
        /// counts as a cancelled dialog. Either failure must leave the rollback data unset.
        /// </summary>
        [Theory]
        [InlineData("9999\n", "Error code: 404. Description: Купон не найден")]
        [InlineData("\n", "Ошибка при проверке купона.\r\n")]
        public void CollectData_UnknownCouponOrCancelledDialog_Fails(string input, string message)
        {
            var error = Assert.Throws<PaymentActionFailedException>(() => CollectData(input));

            Assert.Contains(message, error.Message);
            Assert.Null(context.GetRollbackData());
        }

        [Fact]
        public void Pay_WithoutServer_SaysNoConnection()
        {
            CollectData("1001\n");
            // Closing the listener makes the next POST fail to connect. Post throws that failure
            // to the processor, which the test expects to report as a
            // PaymentActionFailedException.
            server.Stop();

            var error = Assert.Throws<PaymentActionFailedException>(Pay);
            Assert.StartsWith("Нет связи с сервером", error.Message);
        }
    }
}
