// Stand-in for the restaurant front program (the host), which can't be had here: starts the plug-in and runs one coupon payment on the console.
using System;
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.GetTablePlugin;
using Resto.Front.Api.Host;

namespace FrontHost
{
    public static class Program
    {
        // FrontHost.exe WAITER GUESTS CATEGORY/PRODUCT/PRICE/AMOUNT...
        public static void Main(string[] args)
        {
            var operations = new OperationService { CurrentUser = new User { Name = args[0] } };
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = operations;

            var order = new Order
            {
                Waiter = operations.CurrentUser,
                Guests = Enumerable.Range(0, int.Parse(args[1])).Select(i => (IGuest)new Guest()).ToList(),
                Items = args.Skip(2).Select(item => item.Split('/')).Select(part => (IOrderItem)new OrderProductItem
                {
                    Product = new Product { Name = part[1], Category = new ProductCategory { Name = part[0] } },
                    Price = decimal.Parse(part[2]),
                    Amount = decimal.Parse(part[3]),
                }).ToList(),
            };
            operations.AddOrder(order);
            Console.WriteLine($"Order of {order.Items.Count} items, full sum {order.FullSum}");

            var plugin = new GetTablePlugin();

            IPaymentProcessor processor = new GetTablePaymentProcessorDeposit();
            var view = new ConsoleViewManager();
            var context = new PaymentDataContext();
            var payment = new PaymentItem();
            try
            {
                processor.CollectData(order.Id, Guid.NewGuid(), null, null, view, context);
                processor.OnPaymentAdded(order, payment, null, operations, null, view, context);
                Console.WriteLine($"Payment sum: {payment.Sum}");
                processor.Pay(payment.Sum, order, payment, Guid.NewGuid(), null, null, operations, null, view, context);
                Console.WriteLine("Coupon served.");
                if (view.ShowYesNoPopup("Return", "Return the payment?"))
                {
                    processor.ReturnPayment(payment.Sum, order.Id, Guid.NewGuid(), Guid.NewGuid(), null, null, null, view, context);
                    Console.WriteLine("Coupon refunded.");
                }
            }
            catch (PaymentActionFailedException ex)
            {
                Console.WriteLine("Payment failed: " + ex.Message);
            }
            plugin.Dispose();
        }
    }
}
