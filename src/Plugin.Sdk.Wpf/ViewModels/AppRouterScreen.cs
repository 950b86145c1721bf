/*
 * Builds a fixed-size, topmost dialog window whose content follows the ReactiveUI router. Each new
 * current view model is resolved to a view through ViewLocator and placed in a content host on the
 * window's dispatcher. The subscription lasts until the window closes.
 */
using System;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels;

/// <summary>Окно диалога с представлением текущей модели Router.</summary>
public class AppRouterScreen : ReactiveObject, IScreen
{
    public AppRouterScreen()
    {
        var host = new ContentControl();
        View = new Window
        {
            Content = host,
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            Topmost = true,
        };

        // Переходы синхронные; представление меняется в потоке окна.
        Router = new RoutingState(Scheduler.Immediate);
        // Dispatcher.Invoke blocks the navigating thread until the view is swapped, so with the
        // immediate scheduler a navigation call returns only after the new view is in place.
        var subscription = Router.CurrentViewModel.Subscribe(vm => View.Dispatcher.Invoke(() => host.Content = ResolveView(vm)));
        View.Closed += (_, _) => subscription.Dispose();
    }

    public RoutingState Router { get; }

    public Window View { get; }

    private static object ResolveView(IRoutableViewModel viewModel)
    {
        if (viewModel == null)
            return null;

        // A view model with no registered view throws here rather than leaving the window blank.
        var view = ViewLocator.Current.ResolveView(viewModel)
            ?? throw new InvalidOperationException("Нет представления для " + viewModel.GetType().FullName);
        view.ViewModel = viewModel;
        return view;
    }
}
