/*
 * Loads the plugin. The constructor configures GetTableMethods from the settings, registers the
 * coupon payment processor and forwards the library's log events to the plugin log. It then starts
 * a WPF dispatcher thread when no Application exists yet. If registration fails, the plugin shuts
 * itself down before the dispatcher is started or the processor is pushed. Dispose stops the
 * dispatcher only if this plugin started it, detaches the log handler and disposes the
 * subscriptions in reverse order.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Attributes.JetBrains;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.GetTablePlugin.Properties;
using GetTable;
using System.Windows;
using System.Threading;

namespace Resto.Front.Api.GetTablePlugin
{
	[UsedImplicitly]
	[PluginLicenseModuleId(21018108)]
	public class GetTablePlugin : IFrontPlugin
	{
		/// <summary>
		/// Holds the registration handle and the processor itself, which are disposed last-in
		/// first-out.
		/// </summary>
		private readonly Stack<IDisposable> subscriptions;
		/// <summary>
		/// Set only after this plugin's own dispatcher thread has reached startup.
		/// </summary>
		private static bool uiDispatcherStarted;
		public void Dispose()
        {
			if (uiDispatcherStarted) // только свой диспетчер, и только если он запускался
				ShutdownUiDispatcher();
			GetTableMethods.OnLog -= GetTableMethods_OnLog;

			while (subscriptions.Count > 0)
				subscriptions.Pop().Dispose();
		}
		
		public GetTablePlugin()
		{
			subscriptions = new Stack<IDisposable>();

			var paymentType = new GetTablePaymentProcessorDeposit();

			PluginContext.Log.Info("LuckyTicketPlugin Payment Type Initialization started.");

            // Configured before registration, so the processor's later service calls use these
            // key, server and path settings.
            GetTableMethods.Init(Settings.Default.Key, Settings.Default.DeskUID, Settings.Default.Server,
            Settings.Default.PathVerify, Settings.Default.PathServe, Settings.Default.PathReturn);

			try
			{
				subscriptions.Push(PluginContext.Operations.RegisterPaymentSystem(paymentType, false));
				GetTableMethods.OnLog += GetTableMethods_OnLog;
			}
			catch (LicenseRestrictionException ex)
			{
				PluginContext.Log.Warn(ex.Message);
				PluginContext.Shutdown("Not inited");
				return;
			}
			catch (PaymentSystemRegistrationException ex)
			{
				PluginContext.Log.WarnFormat("Payment system '{0}': '{1}' wasn't registered. Reason: {2}", paymentType.PaymentSystemKey, paymentType.PaymentSystemName, ex.Message);
				PluginContext.Shutdown("Not inited");
				return;
			}

            InitializeUiDispatcher();

            // Pushed last, so Dispose disposes the processor before the registration handle.
            subscriptions.Push(paymentType);
		}

        private void GetTableMethods_OnLog(string s)
        {
			PluginContext.Log.Info(s);
        }

        private static void InitializeUiDispatcher()
        {
            if (Application.Current != null)
            {
                return; // приложение уже создано кем-то, например в app.xaml
            }

            // The constructor blocks until the new Application raises Startup on its own thread.
            using (var uiThreadStartedSignal = new ManualResetEvent(false))
            {
                var dispatcherThread = new Thread(() =>
                {
                    // OnExplicitShutdown keeps the dispatcher running without any window until
                    // ShutdownUiDispatcher is called.
                    var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                    StartupEventHandler startupHandler = null;
                    startupHandler = (s, e) =>
                    {
                        uiThreadStartedSignal.Set();
                        app.Startup -= startupHandler;
                    };

                    app.Startup += startupHandler;
                    app.Run();
                });

                // WPF requires a single-threaded apartment on its UI thread.
                dispatcherThread.SetApartmentState(ApartmentState.STA);
                dispatcherThread.Start();

                // не отпускаем, пока UI не запустился
                uiThreadStartedSignal.WaitOne();
                uiDispatcherStarted = true;
            }
        }

        private static void ShutdownUiDispatcher()
        {
            Application.Current.Dispatcher.InvokeShutdown();
            // Waits for the dispatcher thread to finish, so Dispose returns only after the UI
            // thread has ended.
            Application.Current.Dispatcher.Thread.Join();
        }
    }
}
