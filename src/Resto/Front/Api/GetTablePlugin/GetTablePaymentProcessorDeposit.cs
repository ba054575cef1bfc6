/*
 * Coupon payments run as a chain of host callbacks. CollectData asks the cashier for a coupon
 * number and sends it to GetTableMethods.VerifyCoupon, together with the waiter, open time, sum,
 * guest count and product lines of the order. On success it stores the coupon and discount in the
 * payment context as GetTableContextData. OnPaymentAdded and Pay read that object, so CollectData
 * has to run before them. OnPaymentAdded sets the payment item sum to the discount. Pay serves the
 * coupon and then replaces the stored data with the bare coupon string, which ReturnPayment and
 * EmergencyCancelPayment pass to RefundCoupon. The silent variants are declined or throw
 * NotSupportedException, and most failures reach the host as PaymentActionFailedException.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using GetTable;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.Data.Orders;

namespace Resto.Front.Api.GetTablePlugin
{
    public sealed class GetTablePaymentProcessorDeposit : MarshalByRefObject, IPaymentProcessor
    {
        /// <summary>
        /// Returning null gives this remoted object an unlimited lifetime lease, so the proxy held
        /// across the remoting boundary does not expire while the payment system stays registered.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Accepts every preliminary edit without looking at the order or the payment item.
        /// </summary>
        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            return true;
        }

        public string PaymentSystemKey => paymentSystemKey;

        public string PaymentSystemName => paymentSystemName;

        /// <summary>
        /// The name also serves as the source label of every notification message that CollectData
        /// posts.
        /// </summary>
        const string paymentSystemKey = "GetTable";
        const string paymentSystemName = "GetTable";

        /// <summary>
        /// Declines silent payment for every sum and order, and the silent entry points below throw
        /// NotSupportedException.
        /// </summary>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            return false;
        }

        public void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            throw new NotSupportedException();
        }

        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            throw new NotSupportedException();
        }

        public void ReturnPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            throw new NotSupportedException();
        }

        public void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Verifies the coupon before the payment is added. It returns normally only after a
        /// successful verification has stored GetTableContextData, and every other outcome throws
        /// PaymentActionFailedException.
        /// </summary>
        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                var order = PluginContext.Operations.GetOrderById(orderId);

                // If the dialog yields another result type or null, the cast or the Number access
                // throws, and the general catch below turns that into
                // PaymentActionFailedException.
                var dialog = (NumberInputDialogResult)viewManager.ShowInputDialog("Введите номер купона", InputDialogTypes.Number);

                var coupon = dialog.Number.ToString();

                // An order without a waiter sends an empty string instead of null.
                var waiterName = order.Waiter?.Name;
                if(waiterName == null) waiterName = "";
                var openTime = order.OpenTime;
                var fullSum = order.FullSum;
                var guestCount = order.Guests.Count;
                // Holds one line per product item. Items that are not IOrderProductItem are
                // skipped, a missing product or category gives empty strings, and the amount goes
                // into total, so two portions of a dish become total 2.
                List<GetTableCheck> checksArray = new List<GetTableCheck>();
                Response response;
                
                foreach (var item in order.Items.OfType<IOrderProductItem>())
                {
                    var category = item.Product == null ? "" : item.Product.Category == null ? "" : item.Product.Category.Name;
                    var productName = item.Product == null ? "" : item.Product.Name;
                    checksArray.Add(new GetTableCheck { category = category, name = productName, total = item.Amount });
                }

                PluginContext.Log.InfoFormat("Coupon: {0}. Waiter:{1}. OpenTime:{2}. Sum: {3}. Guests: {4}", coupon, waiterName, openTime, fullSum, guestCount);
                
                // The last argument false asks for an ordinary, non-forced verification. The
                // forced retry further down repeats the same call with true.
                response = GetTableMethods.VerifyCoupon(coupon, waiterName, DateTime.Now, openTime, guestCount, fullSum, checksArray.ToArray(), false);

                // A missing response is treated like a failure and ends at the final throw, unless
                // it is caught earlier.
                if (response != null && response.Success)
                {
                    PluginContext.Log.InfoFormat("Success. Discount is {0}", response.data.attributes.discount_sum);
                    PluginContext.Operations.AddNotificationMessage(string.Format("Купон {2} найден. Сумма скидки: {0}. Описание: {1}", response.data.attributes.discount_sum, response.data.attributes.description, coupon), paymentSystemName);
                    // This rollback data is what OnPaymentAdded and Pay read back. Without it,
                    // both of those methods lack the coupon and the discount.
                    context.SetRollbackData(new GetTableContextData { coupon = coupon, discount = response.data.attributes.discount_sum });
                    return;
                }

                // Only the first error is examined and reported, even when the service returns
                // several.
                if(response != null && response.errors != null && response.errors.Count() > 0)
                {
                    var error = response.errors[0];
                    PluginContext.Log.InfoFormat("Error:{0}, Error info:{1}, Can be forced:{2}", error.status, error.title, error.can_be_forced);
                    // A retry happens only when the error allows forcing and the cashier confirms.
                    // Declining falls through to the error notification and throw below.
                    if (error.can_be_forced && viewManager.ShowYesNoPopup($"Купон просрочен: {error.title}", "Использовать его?"))
                    {
                        response = GetTableMethods.VerifyCoupon(coupon, waiterName, DateTime.Now, openTime, guestCount, fullSum, checksArray.ToArray(), true);
                        if (response != null && response.Success)
                        {
                            PluginContext.Log.InfoFormat("Success. Discount is {0}", response.data.attributes.discount_sum);
                            PluginContext.Operations.AddNotificationMessage(string.Format("Купон {2} найден. Сумма скидки: {0}. Описание: {1}", response.data.attributes.discount_sum, response.data.attributes.description, coupon), paymentSystemName);
                            context.SetRollbackData(new GetTableContextData { coupon = coupon, discount = response.data.attributes.discount_sum });
                            return;
                        }
                        else
                        {
                            // A failed forced retry throws without posting a notification message.
                            throw new PaymentActionFailedException($"Force верификация не успешна");
                        }
                    }

                    PluginContext.Operations.AddNotificationMessage(string.Format("Ошибка при проверке купона. Error code: {0}. Description: {1}", response.errors[0].status, response.errors[0].title), paymentSystemName);
                    throw new PaymentActionFailedException(string.Format("Ошибка при проверке купона. Error code: {0}. Description: {1}", response.errors[0].status, response.errors[0].title));
                }

                // Reached when the response is null, or when it is neither successful nor carries
                // errors.
                throw new PaymentActionFailedException("Ошибка при проверке купона");
            }
            catch(PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log, while the cashier sees only its message
                // inside the wrapping exception.
                PluginContext.Log.Info(ex.ToString());
                throw new PaymentActionFailedException($"Ошибка при проверке купона.\r\n{ex.Message}");
            }
            finally
            {
                // Runs on every path, including the successful returns.
                PluginContext.Log.Info("Finally for Collectdata");
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operations, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                PluginContext.Log.Info("OnPaymentAdded");

                // Expects the GetTableContextData stored by a successful CollectData.
                var contextData = context.GetRollbackData<GetTableContextData>();
                PluginContext.Log.InfoFormat("Coupon:{0}, Discount:{1}", contextData.coupon, contextData.discount);

                // The discount is passed for all three amount arguments, so a discount of 300
                // makes each of them 300.
                operations.ChangePaymentItemSum(contextData.discount, contextData.discount, contextData.discount, paymentItem, order, operations.GetCredentials());
            }
            catch (Exception ex)
            {
                PluginContext.Log.Info(ex.ToString());
                // Unlike CollectData and Pay, this method rethrows the original exception
                // unwrapped after logging it.
                throw;
            }
        }

        /// <summary>
        /// Deleting a payment makes no call to the coupon service.
        /// </summary>
        public void OnPaymentDeleting(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
        }

        private static IOrder GetOrderSafe(Guid? orderId)
        {
            return orderId.HasValue ? PluginContext.Operations.TryGetOrderById(orderId.Value) : null;
        }

        /// <summary>
        /// Marks the coupon as served. On success the context keeps only the coupon string for a
        /// later refund.
        /// </summary>
        public void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                PluginContext.Log.Info("Pay");
                var context_data = context.GetRollbackData<GetTableContextData>();

                var coupon = context_data.coupon;
                
                Response response;

                PluginContext.Log.InfoFormat("Coupon:{0}", coupon);

                // The same current time is sent for both time arguments, and each DateTime.Now is
                // read separately.
                response = GetTableMethods.ServeCoupon(coupon, DateTime.Now, DateTime.Now);

                if (response != null && response.Success)
                {
                    PluginContext.Log.Info("Success");
                    // From here the context holds the plain coupon string, and ReturnPayment hands
                    // this value to RefundCoupon.
                    context.SetRollbackData(coupon);
                    return;
                }

                if (response != null && response.errors != null && response.errors.Count() > 0)
                {
                    throw new PaymentActionFailedException(string.Format("Ошибка при оплате купоном. Error code: {0}. Description: {1}", response.errors[0].status, response.errors[0].title));
                }

                throw new PaymentActionFailedException($"Ошибка при оплате купоном");
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any non-payment exception is logged as an error and reported to the cashier as a
                // lost connection to the server.
                PluginContext.Log.Error(ex.Message);
                throw new PaymentActionFailedException($"Нет связи с сервером.\r\n{ex.Message}");
            }
        }

        /// <summary>
        /// Emergency cancellation is handled exactly like a normal return, through a refund of the
        /// stored coupon.
        /// </summary>
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            ReturnPayment(sum, orderId, paymentTypeId, transactionId, pointOfSale, cashier, printer, viewManager, context);
        }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                // Hands over the untyped rollback data, that is, whatever was last stored with
                // SetRollbackData.
                var response = GetTableMethods.RefundCoupon(context.GetRollbackData());

                if (response != null && response.Success)
                {
                    PluginContext.Log.Info("Success");
                    return;
                }

                if (response != null && response.errors != null && response.errors.Count() > 0)
                {
                    throw new PaymentActionFailedException(string.Format("Ошибка при возврате купона. Error code: {0}. Description: {1}", response.errors[0].status, response.errors[0].title));
                }

                throw new PaymentActionFailedException($"Ошибка при возврате купона");
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message);
                // Other exceptions are logged and rethrown unwrapped, so they do not arrive as
                // PaymentActionFailedException.
                throw;
            }
        }

        public void Dispose()
        {
            // Disposes in reverse order of pushing and leaves the stack empty.
            while (subscriptions.Count > 0)
                subscriptions.Pop().Dispose();
        }

        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();
    }
}
