// Stand-in for the Plugin.Sdk library's WPF parts: dialogs, the router screen, converters, the theme and controls.
using System;
using System.Collections;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Enums
{
    /// <summary>How a dialog stands to iikoFront's window: attached, it stays above it.</summary>
    public enum ProcessAttachingType
    {
        Attach
    }
}

namespace Plugin.Sdk.Wpf.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>The primary screen's work area.</summary>
        public static Rect GetPrimaryScreen() => SystemParameters.WorkArea;
    }
}

namespace Plugin.Sdk.Wpf.Interfaces
{
    public interface IDialogService
    {
        void ShowDialog<TViewModel>(ProcessAttachingType attaching, Rect screen, params Parameter[] parameters) where TViewModel : IRoutableViewModel;

        void ShowNotification(string title, string message, string button);
    }
}

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>The screen of a dialog window: it shows the view of the view model it navigates to.</summary>
    public sealed class AppRouterScreen : IScreen
    {
        public AppRouterScreen(Window view)
        {
            View = view;
            Router.CurrentViewModel.Where(viewModel => viewModel != null).Subscribe(viewModel =>
            {
                var content = ViewLocator.Current.ResolveView(viewModel);
                content.ViewModel = viewModel;
                view.Content = content;
            });
        }

        public RoutingState Router { get; } = new RoutingState();

        public Window View { get; }
    }
}

namespace Plugin.Sdk.Wpf.Services
{
    public sealed class DialogService : IDialogService
    {
        private readonly ILifetimeScope _scope;

        public DialogService(ILifetimeScope scope) => _scope = scope;

        /// <summary>Opens a modal window on the screen, showing the view model resolved with the parameters.</summary>
        public void ShowDialog<TViewModel>(ProcessAttachingType attaching, Rect screen, params Parameter[] parameters) where TViewModel : IRoutableViewModel
        {
            var window = new Window
            {
                Left = screen.Left, Top = screen.Top, Width = screen.Width, Height = screen.Height,
                WindowStyle = WindowStyle.None, ShowInTaskbar = false, Topmost = attaching == ProcessAttachingType.Attach
            };
            var routerScreen = new AppRouterScreen(window);
            var viewModel = _scope.Resolve<TViewModel>(parameters.Append(new TypedParameter(typeof(IScreen), routerScreen)));
            routerScreen.Router.Navigate.Execute(viewModel).Subscribe();
            window.ShowDialog();
        }

        public void ShowNotification(string title, string message, string button)
        {
            var window = new Window { Title = title, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen, Topmost = true };
            var close = new Button { Content = button };
            close.Click += (sender, args) => window.Close();
            window.Content = new StackPanel { Children = { new TextBlock { Text = title }, new TextBlock { Text = message }, close } };
            window.ShowDialog();
        }
    }

    /// <summary>The plug-in's theme, merged into a view's resources.</summary>
    public abstract class ResourceService
    {
        // Typed as IDictionary so that the class loads where WPF does not (Mono).
        private readonly IDictionary _theme = new ResourceDictionary();

        protected abstract bool IsDarkTheme { get; }

        protected void Load()
        {
            _theme["BackgroundBrush"] = new SolidColorBrush(IsDarkTheme ? Colors.Black : Colors.White);
            _theme["ForegroundBrush"] = new SolidColorBrush(IsDarkTheme ? Colors.White : Colors.Black);
        }

        public void SetTheme(ResourceDictionary resources) => resources.MergedDictionaries.Add((ResourceDictionary)_theme);
    }
}

namespace Plugin.Sdk.Wpf.Converters
{
    /// <summary>A ReactiveUI binding converter from bool to Visibility.</summary>
    public abstract class BoolToVisibilityConverter(Visibility whenTrue, Visibility whenFalse) : IBindingTypeConverter
    {
        public int GetAffinityForObjects(Type fromType, Type toType) => fromType == typeof(bool) && toType == typeof(Visibility) ? 100 : 0;

        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            result = from is true ? whenTrue : whenFalse;
            return true;
        }
    }

    public sealed class TrueToVisibleConverter() : BoolToVisibilityConverter(Visibility.Visible, Visibility.Collapsed);

    public sealed class TrueToHiddenConverter() : BoolToVisibilityConverter(Visibility.Hidden, Visibility.Visible);
}

namespace Plugin.Sdk.Wpf.Controls
{
    /// <summary>A text input of the terminal's touch screen, in the iikoFront view it belongs to.</summary>
    public class TouchInputWithDescription : TextBox
    {
        public IViewManager ViewManager { get; set; }
    }

    /// <summary>Covers a dialog while it waits.</summary>
    public class WaitBorder : Border
    {
        public WaitBorder()
        {
            Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
            Child = new TextBlock { Text = "Подождите…", Foreground = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }
    }
}
