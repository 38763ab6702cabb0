/*
 * Reacts to the front's shift opening and closing notifications by reading plugin settings and,
 * when menu updating is enabled, starting background sends of items and categories. The
 * constructor subscribes both handlers and keeps the subscriptions in one composite, so Dispose
 * detaches both at once. Opening and closing both run the same send path, and neither uses its
 * event arguments.
 */
using System;
using Autofac;
using Clients.EvoKitchen.Interfaces;
using Plugin.App.Interfaces;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using System.Reactive.Disposables;
using System.Threading.Tasks;

namespace Plugin.App.EventHandlers
{
    /// <summary>
    /// Обработчик открытия//закрытия смены
    /// </summary>
    [Precreation]
    public sealed class CafeSessionEventsHandler : IEventsHandler
    {
        private readonly IDisposable           _subscription;
        private readonly INotificationService  _notificationService;
        private readonly ILogger               _logger;
        private readonly INomenclatureService  _nomenclatureService;

        public CafeSessionEventsHandler(
            INotificationService  notificationService,
            INomenclatureService  nomenclatureService,
            ILogger               logger)
        {
            _notificationService = notificationService;
            _nomenclatureService = nomenclatureService;
            _logger              = logger;

            // Both subscriptions live in one CompositeDisposable, so a single Dispose call removes
            // them; events reach the handlers as soon as the constructor has run.
            _subscription = new CompositeDisposable
                            {
                                _notificationService.CafeSessionOpening.Subscribe(OnCafeSessionOpening),
                                _notificationService.CafeSessionClosing.Subscribe(OnCafeSessionClosing),
                            };
        }

        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        public void Dispose()
        {
            // After this, no shift event reaches OnCafeSessionOpening or OnCafeSessionClosing.
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Событие открытия смены
        /// </summary>
        private void OnCafeSessionOpening((IReceiptPrinter receiptPrinter, IViewManager viewManager) obj)
        {
            // The catch logs exceptions thrown while logging or reading settings, so the handler
            // itself does not throw back to the notification source.
            try
            {
                _logger.Information("Cafe Session opening");
                SendNomenclature();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while processing the shift open event: {ErrorMessage}", ex.Message);
            }
        }

        /// <summary>
        /// Отправка номенклатуры на сервер Braleria Kitchen
        /// </summary>
        private void SendNomenclature()
        {
            // Settings are resolved from the plugin container on every call rather than injected,
            // so each shift event reads the current UpdateMenuEnabled value.
            var settings       = Sdk.Wpf.PluginContext.Container.Resolve<ISettingsClient>().GetSettings();
            var isSendingAllowed = settings.Data.UpdateMenuEnabled;

            if (!isSendingAllowed)
                return;

            // Items and categories go out on two separate thread-pool tasks that are not awaited,
            // so the handler returns at once and the two sends may run in parallel and finish in
            // either order.
            Task.Run(() => _nomenclatureService.TrySendItems());
            Task.Run(() => _nomenclatureService.TrySendCategories());
        }

        /// <summary>
        /// Событие закрытия смены
        /// </summary>
        private void OnCafeSessionClosing((IReceiptPrinter receiptPrinter, IViewManager viewManager) obj)
        {
            try
            {
                _logger.Information("Cafe Session closing");
                SendNomenclature();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred while handling the shift close event: {ErrorMessage}", ex.Message);
            }
        }
    }
}
