/*
 * Hosts the configurator form and connects its inputs, toggles and buttons to the view model
 * through ReactiveUI bindings that exist only while the control is active. Server, stop and boost
 * values flow both ways between text boxes or check boxes and view-model properties. The command
 * bindings drive a shared waiting panel and the control's own visibility. On load, the input
 * controls receive the view model's ViewManager and the configuration load command is started, so
 * a ViewModel must be assigned before the control loads.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Converters;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views
{
    public partial class EvoKitchenConfiguratorView: UserControl, IViewFor<EvoKitchenConfiguratorViewModel>
    {
        /// <summary>
        /// Backing store for ViewModel, so the view model can also be assigned through WPF property
        /// syntax or binding.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(EvoKitchenConfiguratorViewModel), typeof(EvoKitchenConfiguratorView));

        public EvoKitchenConfiguratorView()
        {
            this.InitializeComponent();
            // Every binding is registered to the activation disposable, so it is torn down on
            // deactivation and rebuilt on reactivation.
            this.WhenActivated((CompositeDisposable disposable) =>
            {
                this.Bind(this.ViewModel, vm => vm.Server, control => control.ServerInput.Text).DisposeWith(disposable);
                // These five bindings all target WaitingPanel.Visibility, so whichever command's
                // IsExecuting emitted last sets the panel.
                this.WhenAnyObservable(x => x.ViewModel.UpdateStatusCommand.IsExecuting).BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter()).DisposeWith(disposable);
                this.WhenAnyObservable(x => x.ViewModel.StartStopTimeCommand.IsExecuting).BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter()).DisposeWith(disposable);
                this.WhenAnyObservable(x => x.ViewModel.CancelStopTimeCommand.IsExecuting).BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter()).DisposeWith(disposable);
                this.WhenAnyObservable(x => x.ViewModel.StartBoostTimeCommand.IsExecuting).BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter()).DisposeWith(disposable);
                this.WhenAnyObservable(x => x.ViewModel.CancelBoostTimeCommand.IsExecuting).BindTo(this, x => x.WaitingPanel.Visibility, null, new TrueToVisibleConverter()).DisposeWith(disposable);
                this.BindCommand(this.ViewModel, x => x.SaveConfigCommand, x => x.ContinueButton).DisposeWith(disposable);
                // Bound to the control's own Visibility rather than a child, so saving affects the
                // whole view through TrueToHiddenConverter.
                this.WhenAnyObservable(x => x.ViewModel.SaveConfigCommand.IsExecuting).BindTo(this, x => x.Visibility, null, new TrueToHiddenConverter()).DisposeWith(disposable);
                this.Bind(this.ViewModel, x => x.StopHours, x => x.StopTimeInput.Text).DisposeWith(disposable);
                this.Bind(this.ViewModel, x => x.IsStopped, x => x.IsStoppedCheckBox.IsChecked).DisposeWith(disposable);
                // The check box caption follows IsStopped: one upper-cased label when stopped, the
                // other when not.
                this.OneWayBind(this.ViewModel, x => x.IsStopped, x => x.IsStoppedCheckBox.ContentStringFormat, 
                    (bool x) => x ? "Снять точку со стопа".ToUpper() : "Поставить точку на стоп".ToUpper()
                ).DisposeWith(disposable);
                this.Bind(this.ViewModel, x => x.BoostHours, x => x.BoostTimeInput.Text).DisposeWith(disposable);
                this.Bind(this.ViewModel, x => x.BoostRatio, x => x.BoostRatioInput.Text).DisposeWith(disposable);
                this.Bind(this.ViewModel, x => x.IsBoosted, x => x.IsBoostedCheckBox.IsChecked).DisposeWith(disposable);
                this.OneWayBind(this.ViewModel, x => x.IsBoosted, x => x.IsBoostedCheckBox.ContentStringFormat, 
                    (bool x) => x ? "Снять точку с буста".ToUpper() : "Поставить точку на буст".ToUpper()
                ).DisposeWith(disposable);
                this.BindCommand(this.ViewModel, x => x.CloseCommand, x => x.CloseButton).DisposeWith(disposable);
            });
                
            // Null-conditional calls skip theming when there is no locator or no registered
            // ResourceService.
            Locator.Current?.GetService<ResourceService>()?.SetTheme(this.Resources);
        }

        public EvoKitchenConfiguratorViewModel ViewModel
        {
            get { return (EvoKitchenConfiguratorViewModel)this.GetValue(ViewModelProperty); }
            set { this.SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Untyped IViewFor access; a value of another type fails the cast.
        /// </summary>
        object IViewFor.ViewModel
        {
            get { return this.ViewModel; }
            set { this.ViewModel = (EvoKitchenConfiguratorViewModel)value; }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.ServerInput.ViewManager = this.ViewModel.ViewManager;
            this.StopTimeInput.ViewManager = this.ViewModel.ViewManager;
            this.BoostTimeInput.ViewManager = this.ViewModel.ViewManager;
            this.BoostRatioInput.ViewManager = this.ViewModel.ViewManager;
                
            // Execute() is cold, so RunAsync subscribes and starts the load; the returned task is
            // not awaited, so loading does not block the Loaded handler.
            this.ViewModel.LoadConfigCommand.Execute().RunAsync(CancellationToken.None);
        }
    }
}
