// Stand-in for the host's side (the restaurant front program can't be had here): orders, payments, dialogs and log in memory and on the console.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public class User : IUser, ICredentials
    {
        public string Name { get; set; }
    }

    public class Guest : IGuest { }

    public class ProductCategory : IProductCategory
    {
        public string Name { get; set; }
    }

    public class Product : IProduct
    {
        public string Name { get; set; }
        public IProductCategory Category { get; set; }
    }

    public class OrderProductItem : IOrderProductItem
    {
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
    }

    public class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();
        public IUser Waiter { get; set; }
        public DateTime OpenTime { get; set; } = DateTime.Now;
        public IReadOnlyList<IGuest> Guests { get; set; }
        public IReadOnlyList<IOrderItem> Items { get; set; }
        public decimal FullSum => Items.OfType<OrderProductItem>().Sum(item => item.Price * item.Amount);
    }

    public class PaymentItem : IPaymentItem
    {
        public decimal Sum { get; set; }
    }

    public class PaymentDataContext : IPaymentDataContext
    {
        private string data;

        public void SetRollbackData(string data) => this.data = data;

        public string GetRollbackData() => data;
    }

    public class OperationService : IOperationService
    {
        private readonly Dictionary<Guid, Order> orders = new Dictionary<Guid, Order>();

        public void AddOrder(Order order) => orders.Add(order.Id, order);

        public IOrder GetOrderById(Guid orderId) => TryGetOrderById(orderId) ?? throw new KeyNotFoundException($"No order {orderId}");

        public IOrder TryGetOrderById(Guid orderId) => orders.TryGetValue(orderId, out var order) ? order : null;

        public void AddNotificationMessage(string message, string source) => Console.WriteLine($"[{source}] {message}");

        /// <summary>The cashier logged in at this terminal, the only user this stand-in knows.</summary>
        public User CurrentUser { get; set; }

        public ICredentials GetCredentials() => CurrentUser;

        public void ChangePaymentItemSum(decimal sum, decimal processedSum, decimal maxSum, IPaymentItem paymentItem, IOrder order, ICredentials credentials)
        {
            if (credentials == null || credentials != CurrentUser)
                throw new UnauthorizedAccessException("Only the logged-in cashier may change a payment's sum");
            ((PaymentItem)paymentItem).Sum = sum;
        }

        /// <summary>
        /// The real host registers the processor and returns a handle that unregisters it when
        /// disposed. This stub always throws LicenseRestrictionException instead, so no processor
        /// is ever registered.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool canProcessPaymentsInBackground)
            => throw new LicenseRestrictionException($"Payment system '{paymentProcessor.PaymentSystemKey}' is not licensed: this stand-in host has no licence to give.");
    }

    /// <summary>Dialogs on the console: an empty or non-numeric number is a cancelled dialog.</summary>
    public class ConsoleViewManager : IViewManager
    {
        public IInputDialogResult ShowInputDialog(string title, InputDialogTypes type)
        {
            Console.Write(title + ": ");
            return long.TryParse(Console.ReadLine(), out var number) ? new NumberInputDialogResult(number) : null;
        }

        public bool ShowYesNoPopup(string title, string message)
        {
            Console.Write($"{title}. {message} (y/n): ");
            var answer = Console.ReadLine()?.Trim().ToLowerInvariant();
            return answer == "y" || answer == "yes" || answer == "д" || answer == "да";
        }
    }

    public class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void InfoFormat(string format, params object[] args) => Info(string.Format(format, args));
        public void Warn(string message) => Console.WriteLine("WARN  " + message);
        public void WarnFormat(string format, params object[] args) => Warn(string.Format(format, args));
        public void Error(string message) => Console.WriteLine("ERROR " + message);
    }
}
