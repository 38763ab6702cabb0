/*
 * Adds a button to the front's plugins menu that opens the configurator view model as a dialog on
 * the primary screen, but only for a user who passes the admin permission check. The menu
 * registration is held in a composite subscription created in the constructor and released by
 * Dispose.
 */
using System;
using System.Reactive.Disposables;
using Autofac;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.EventHandlers
{
    /// <summary>
    /// Обработчик для кнопки конфигурации
    /// </summary>
    [Precreation]
    public sealed class ConfigButtonHandler : IEventsHandler
    {
        /// <summary>
        /// Подписка
        /// </summary>
        private readonly IDisposable _subscription;

        /// <summary>
        /// Операции с данными
        /// </summary>
        private readonly IOperationService _operations;

        /// <summary>
        /// Интерфейс логгера
        /// </summary>
        private readonly ILogger _logger;
        
        /// <summary>
        /// Shows the configurator window; it is used only from OpenConfigurator.
        /// </summary>
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public ConfigButtonHandler(
            IOperationService operations,
            ILogger           logger,
            IDialogService    dialogService)
        {
            _operations = operations;
            _logger     = logger;
            _dialogService = dialogService;

            // The menu button exists from construction until Dispose, and the composite lets any
            // further registrations be released by the same call.
            _subscription = new CompositeDisposable
                            {
                                _operations.AddButtonToPluginsMenu("Конфигурация Braleria Kitchen", OpenConfigurator),
                            };
        }

        /// <summary>
        /// Открывает конфигуратор плагина
        /// </summary>
        private void OpenConfigurator((IViewManager viewManager, IReceiptPrinter receiptPrinter) arg)
        {
            // проверяем, что текущий пользователь обладает правами администратора
            if (arg.viewManager.CheckAdminPermission())
            {
                try
                {
                    // The view manager is passed as a named parameter called viewManager, so a
                    // resolved constructor parameter with that name gets the manager from the menu
                    // callback. A user who fails the admin check gets no dialog and no log entry.
                    _dialogService.ShowDialog<EvoKitchenConfiguratorViewModel>(
                        ProcessAttachingType.Attach,
                        ScreenHelper.GetPrimaryScreen(),
                        new NamedParameter("viewManager", arg.viewManager));
                }
                catch (Exception ex)
                {
                    // A failure while showing the dialog is only logged, with its message as the
                    // template, so the menu callback returns normally.
                    _logger.Error(ex, ex.Message);
                }
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
