// Stand-in for the host's API (the restaurant front program can't be had here): the types the plug-in names, with the members it calls.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable { }

    public interface IReceiptPrinter { }

    public interface ILog
    {
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void WarnFormat(string format, params object[] args);
        void Error(string message);
    }

    public interface IOperationService
    {
        IOrder GetOrderById(Guid orderId);
        IOrder TryGetOrderById(Guid orderId);
        void AddNotificationMessage(string message, string source);
        ICredentials GetCredentials();
        void ChangePaymentItemSum(decimal sum, decimal processedSum, decimal maxSum, IPaymentItem paymentItem, IOrder order, ICredentials credentials);
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor, bool canProcessPaymentsInBackground);
    }

    public interface IPaymentProcessor : IDisposable
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operations, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
    }

    /// <summary>What the host hands to its plug-ins; whoever plays the host sets it before creating one.</summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }

        /// <summary>
        /// Unlike the Resto.Front.Api host, which stops the plug-in when Shutdown is called, this
        /// stub only writes a warning through Log, so the plug-in object stays alive and can still
        /// be disposed.
        /// </summary>
        public static void Shutdown(string reason) => Log.Warn($"Plug-in shut down: {reason}");
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { }
    }
}

namespace Resto.Front.Api.Attributes.JetBrains
{
    public sealed class UsedImplicitlyAttribute : Attribute { }
}

namespace Resto.Front.Api.Exceptions
{
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message) { }
    }

    public class PaymentSystemRegistrationException : Exception
    {
        public PaymentSystemRegistrationException(string message) : base(message) { }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message) { }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials { }

    public interface IUser
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale { }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        IUser Waiter { get; }
        DateTime OpenTime { get; }
        decimal FullSum { get; }
        IReadOnlyList<IGuest> Guests { get; }
        IReadOnlyList<IOrderItem> Items { get; }
    }

    public interface IGuest { }

    public interface IOrderItem { }

    public interface IOrderProductItem : IOrderItem
    {
        IProduct Product { get; }
        decimal Amount { get; }
    }

    public interface IProduct
    {
        string Name { get; }
        IProductCategory Category { get; }
    }

    public interface IProductCategory
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentItem
    {
        decimal Sum { get; }
    }

    /// <summary>The data a payment keeps between its steps, held by the host as a string.</summary>
    public interface IPaymentDataContext
    {
        void SetRollbackData(string data);
        string GetRollbackData();
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class PaymentDataContextExtensions
    {
        public static void SetRollbackData<T>(this IPaymentDataContext context, T data) => context.SetRollbackData(JsonConvert.SerializeObject(data));

        public static T GetRollbackData<T>(this IPaymentDataContext context) => JsonConvert.DeserializeObject<T>(context.GetRollbackData());
    }
}

namespace Resto.Front.Api.Data.View
{
    public enum InputDialogTypes { Number }

    public interface IInputDialogResult { }

    public class NumberInputDialogResult : IInputDialogResult
    {
        public NumberInputDialogResult(long number) { Number = number; }

        public long Number { get; }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        IInputDialogResult ShowInputDialog(string title, InputDialogTypes type);
        bool ShowYesNoPopup(string title, string message);
    }
}
