/*
 * Backs the plugin's configuration window, where the user saves the server address, sees the
 * kitchen's current stop or boost state, and starts or cancels a stop or boost. When the user
 * toggles IsStopped or IsBoosted, the matching command calls IControlService and then reruns
 * UpdateStatusCommand. UpdateStatus writes the server's state back into those same properties.
 * IsUpdatingFromServer breaks that loop: while it is true, property changes count as coming from
 * the server and fire no commands. Saving builds a config from the entered server and the host
 * terminal group id, tests it with a status request, and persists it only on a 200 response.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Autofac;
using Resto.Front.Api;
using Clients.EvoKitchen.Interfaces;
using Clients.EvoKitchen.Models;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Serilog;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels
{
    public partial class EvoKitchenConfiguratorViewModel : ReactiveObject, IRoutableViewModel
    {
        private readonly CompositeDisposable _disposables;
        private readonly IOperationService _operationService;
        private readonly ILogger _logger;
        private readonly BaseConfigurationService<EvoKitchenConfig> _configurationService;
        private readonly IControlService _controlService;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Filled by LoadConfig; only its Token is checked, to decide whether to refresh status.
        /// </summary>
        private EvoKitchenConfig _config;

        [Reactive] public partial string Server { get; set; }
        /// <summary>
        /// Entered in hours and converted to minutes before being sent; filled back from the
        /// server's minutes, rounded up.
        /// </summary>
        [Reactive] public partial int StopHours { get; set; }
        [Reactive] public partial bool IsStopped { get; set; }
        [Reactive] public partial int BoostHours { get; set; }
        [Reactive] public partial float BoostRatio { get; set; }
        [Reactive] public partial bool IsBoosted { get; set; }
        [Reactive] public partial bool IsConfigurated { get; set; }
        [Reactive] public partial string StopTime { get; set; }
        [Reactive] public partial string BoostTime { get; set; }
        [Reactive] public partial bool IsWaiting { get; set; }
        /// <summary>
        /// While true, the IsStopped and IsBoosted subscriptions ignore changes, so values written
        /// from the server are not echoed back as commands.
        /// </summary>
        [Reactive] public partial bool IsUpdatingFromServer { get; set; }

        /// <summary>
        /// Gates SaveConfigCommand and emits true only while Server is non-empty.
        /// </summary>
        public IObservable<bool> CanSaveConfigObservable { get; }

        /// <summary>
        /// The cast requires the host screen to be an AppRouterScreen; any other screen throws
        /// InvalidCastException here.
        /// </summary>
        public Dispatcher Dispatcher => ((AppRouterScreen)HostScreen).View.Dispatcher;

        public string UrlPathSegment => "EvoKitchenConfiguratorView";

        public IScreen HostScreen { get; }

        public IViewManager ViewManager { get; }

        public ReactiveCommand<Unit, Unit> UpdateStatusCommand { get; }

        public ReactiveCommand<Unit, Unit> StartStopTimeCommand { get; }

        public ReactiveCommand<Unit, Unit> CancelStopTimeCommand { get; }

        public ReactiveCommand<Unit, Unit> StartBoostTimeCommand { get; }

        public ReactiveCommand<Unit, Unit> CancelBoostTimeCommand { get; }
        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }

        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }

        /// <summary>
        /// Each read of this property builds a new command that closes the host window.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand =>
            ReactiveCommand.Create(((Window)((AppRouterScreen) HostScreen).View).Close);

        /// <summary>
        /// Runs on the main-thread scheduler. Two stop hours become a 120-minute pause, and then a
        /// status refresh starts so the view shows the server's result.
        /// </summary>
        public IObservable<Unit> StartStopTime() => Observable.Start(() =>
        {
            _logger.Information("Stop setting worked");
            _controlService.SetPause(StopHours * 60);
            UpdateStatusCommand.Execute().RunAsync();
        }, RxApp.MainThreadScheduler);

        /// <summary>
        /// The client call runs on a thread-pool task. For example, 3 hours at ratio 1.5 becomes
        /// SetBoost(180, 1.5), followed by a status refresh.
        /// </summary>
        public IObservable<Unit> StartBoostTime() => Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            _logger.Information("Boost setting worked");
            _controlService.SetBoost(BoostHours * 60, BoostRatio);
            UpdateStatusCommand.Execute().RunAsync();
        }), RxApp.MainThreadScheduler);

        /// <summary>
        /// Lifts the pause on a thread-pool task, then refreshes status to pick up the new state.
        /// </summary>
        public IObservable<Unit> CancelStopTime() => Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            _logger.Information("Resume setting worked");
            _controlService.SetResume();
            UpdateStatusCommand.Execute().RunAsync();
        }), RxApp.MainThreadScheduler);

        /// <summary>
        /// Ends the boost on a thread-pool task, then refreshes status to pick up the new state.
        /// </summary>
        public IObservable<Unit> CancelBoostTime() => Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            _logger.Information("UnBoost setting worked");
            _controlService.SetUnBoost();
            UpdateStatusCommand.Execute().RunAsync();
        }), RxApp.MainThreadScheduler);

        /// <summary>
        /// Загружает конфигурацию
        /// </summary>
        public IObservable<Unit> LoadConfig() => Observable.Start(() =>
        {
            _config = _configurationService.Load();
            Server = _config.Server;
            // The flags are reset before any server state is known, and no commands fire because
            // IsUpdatingFromServer is still true from the constructor.
            IsStopped = false;
            IsBoosted = false;
            IsConfigurated = false;

            // A token means a configuration was saved before. With no token no refresh runs, so
            // IsUpdatingFromServer stays true and the toggles fire no commands.
            if (!string.IsNullOrEmpty(_config.Token))
            {
                UpdateStatusCommand.Execute().RunAsync();
            }
        }, RxApp.MainThreadScheduler);

        /// <summary>
        /// Only emptiness is checked; any non-empty text enables saving.
        /// </summary>
        internal bool CanSaveConfig(string server)
        {
            if (string.IsNullOrEmpty(server))
            {
                return false;
            }

            return true;
        }

        public IObservable<Unit> SaveConfig() => Observable.StartAsync(() =>
            Task.Factory.StartNew(() =>
            {
                // The token is the host terminal group id as a string, so it needs no user input.
                var evoKitchenConfig = new EvoKitchenConfig
                {
                    Server = Server,
                    Token = _operationService.GetHostTerminalsGroup().Id.ToString()
                };
                try
                {
                    // A client is resolved with the candidate config as a named parameter, so the
                    // check uses the new server and token before anything is saved.
                    var response = Sdk.Wpf.PluginContext.Container
                        .Resolve<IControlClient>(new NamedParameter("evoKitchenConfig",
                        evoKitchenConfig)).GetStatus();

                    // Only a 200 response saves the config. The dialog and the window close are
                    // marshalled through Dispatcher.Invoke because this code runs on a thread-pool
                    // task.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        _configurationService.Save(evoKitchenConfig);
                        IsConfigurated = true;
                        Dispatcher.Invoke(() =>
                        {
                            _dialogService.ShowNotification("ПЛАГИН УСПЕШНО АКТИВИРОВАН", "", "ХОРОШО");
                            ((Window)((AppRouterScreen)HostScreen).View).Close();
                        });
                    }
                    else
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _dialogService.ShowNotification("ОШИБКА", "Не удалось отправить данные, проверьте подключение к интернету.", "НАЗАД");
                        });
                    }
                }
                catch (Exception)
                {
                    Dispatcher.Invoke(() =>
                    {
                        _dialogService.ShowNotification("ОШИБКА", "Проверьте корректность введенных данных.", "Назад");
                    });
                }
            }), RxApp.MainThreadScheduler);

        /// <summary>
        /// The flag is raised synchronously when the command is built, before the status request
        /// starts, so every property write below happens while change handlers are muted.
        /// </summary>
        private IObservable<Unit> UpdateStatus()
        {
            Dispatcher.Invoke(() => IsUpdatingFromServer = true);

            return Observable.Start(() =>
            {
                // GetStatus does not throw; failures arrive as Unconfigured and fall into the
                // final branch.
                var (status, time, boostRatio) = _controlService.GetStatus();
                if (status == PointStatus.Normal)
                {
                    IsStopped = false;
                    IsBoosted = false;
                    StopHours = 0;
                    BoostHours = 0;
                    BoostRatio = 0;
                }
                else if (status == PointStatus.Boosted)
                {
                    StopHours = 0;
                    // Minutes are rounded up to whole hours. 90 minutes gives 1.5 and then 2
                    // hours; a boost is reported only with a positive count, so this is at least
                    // 1.
                    BoostHours = (int) Math.Ceiling(time / 60D);
                    BoostRatio = boostRatio;
                    IsBoosted = true;
                    IsStopped = false;
                }
                else if (status == PointStatus.Stopped)
                {
                    BoostHours = 0;
                    StopHours = (int) Math.Ceiling(time / 60D);
                    IsBoosted = false;
                    IsStopped = true;                    
                    BoostRatio = 0;
                }
                else
                {
                    // Unconfigured also clears IsConfigurated, in addition to the values that
                    // Normal clears.
                    IsStopped = false;
                    IsBoosted = false;
                    StopHours = 0;
                    BoostHours = 0;
                    BoostRatio = 0;
                    IsConfigurated = false;

                }

                // The flag is cleared last, after every property has been written, so later
                // changes count as user toggles again.
                IsUpdatingFromServer = false;

            }, RxApp.MainThreadScheduler);
        }

        public EvoKitchenConfiguratorViewModel(ILogger logger, IOperationService operationService,
            BaseConfigurationService<EvoKitchenConfig> configurationService, IScreen screen,
            IControlService controlService, IDialogService dialogService, IViewManager viewManager)
        {
            HostScreen = screen;
            _configurationService = configurationService;
            ViewManager = viewManager;
            _logger = logger;
            _operationService = operationService;
            _controlService = controlService;
            _dialogService = dialogService;

            // Re-evaluates CanSaveConfig on every change of Server.
            CanSaveConfigObservable = this.WhenAnyValue(x => x.Server, CanSaveConfig);

            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig, CanSaveConfigObservable);
            UpdateStatusCommand = ReactiveCommand.CreateFromObservable(UpdateStatus);
            StartStopTimeCommand = ReactiveCommand.CreateFromObservable(StartStopTime);
            CancelStopTimeCommand = ReactiveCommand.CreateFromObservable(CancelStopTime);
            StartBoostTimeCommand = ReactiveCommand.CreateFromObservable(StartBoostTime);
            CancelBoostTimeCommand = ReactiveCommand.CreateFromObservable(CancelBoostTime);

            // Subscribing to ThrownExceptions logs command failures here instead of letting them
            // reach ReactiveUI's default exception handler.
            _disposables = new CompositeDisposable
            {
                LoadConfigCommand.ThrownExceptions.Subscribe(ex =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                SaveConfigCommand.ThrownExceptions.Subscribe(ex =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                StartStopTimeCommand.ThrownExceptions.Subscribe(ex =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                CancelStopTimeCommand.ThrownExceptions.Subscribe(ex =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                StartBoostTimeCommand.ThrownExceptions.Subscribe(ex =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                CancelBoostTimeCommand.ThrownExceptions.Subscribe(ex =>
                {
                    _logger.Error(ex, ex.Message);
                }),
                UpdateStatusCommand.ThrownExceptions.Subscribe(ex =>
                {
                    _logger.Error(ex, "При обновлении статуса произошла непредвиденная ошибка: {ErrorMessage}", ex.Message);
                    // The flag is reset here too, otherwise a failed refresh would leave the
                    // toggles muted.
                    IsUpdatingFromServer = false;
                })
            };

            // Set before the subscriptions below, because WhenValueChanged emits the current value
            // at once and would otherwise fire a cancel command during construction.
            IsUpdatingFromServer = true;
            // A user switching the stop on starts a pause of StopHours, and switching it off
            // resumes the point.
            this.WhenValueChanged(x => x.IsStopped).Subscribe(stopped =>
            {
                if(IsUpdatingFromServer)
                {
                    return;
                }
                
                if (stopped)
                {
                    StartStopTimeCommand.Execute().RunAsync();
                }
                else
                {
                    CancelStopTimeCommand.Execute().RunAsync();  
                }

            });

            // A user switching the boost on starts a boost with BoostHours and BoostRatio, and
            // switching it off ends the boost.
            this.WhenValueChanged(x => x.IsBoosted).Subscribe(boosted =>
            {
                if (IsUpdatingFromServer)
                {
                    return;
                }

                if (boosted)
                {
                    StartBoostTimeCommand.Execute().RunAsync();
                }
                else
                {
                    CancelBoostTimeCommand.Execute().RunAsync();  
                }
            });
        }
    }
}
