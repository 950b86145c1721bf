/*
 * Shows plugin screens through ReactiveUI routing, with view models resolved from the Autofac
 * scope. Navigate resolves the view model, passing the screen as an IScreen parameter when given
 * one, and executes the router's Navigate command. ShowDialog creates an AppRouterScreen,
 * navigates it and shows its window modally. It runs on the calling thread when that thread is STA
 * and Domain was requested, and otherwise on a new STA thread whose exception is rethrown to the
 * caller. The first instance registers in Splat the activation fetcher and converter that
 * ReactiveUI.WPF would otherwise supply.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Converters;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Splat;

namespace Plugin.Sdk.Wpf.Services;

/// <summary>Сервис диалогов.</summary>
public class DialogService : IDialogService
{
    /// <summary>
    /// Stays 0 until the first constructor runs; Interlocked.Exchange lets exactly one instance
    /// register, even under concurrent construction.
    /// </summary>
    private static int _registered;
    private readonly ILifetimeScope _scope;

    public DialogService(ILifetimeScope scope)
    {
        _scope = scope;

        // Вместо ReactiveUI.WPF.
        if (Interlocked.Exchange(ref _registered, 1) == 0)
        {
            Locator.CurrentMutable.RegisterConstant(new ActivationFetcher(), typeof(IActivationForViewFetcher));
            Locator.CurrentMutable.RegisterConstant(new TrueToHiddenConverter(), typeof(IBindingTypeConverter));
        }
    }

    public IRoutableViewModel Navigate<T>(IScreen screen, params Parameter[] parameters) where T : IRoutableViewModel =>
        Go(screen.Router, _scope.Resolve<T>(parameters.Append(new TypedParameter(typeof(IScreen), screen))));

    public IRoutableViewModel Navigate<T>(RoutingState state, params Parameter[] parameters) where T : IRoutableViewModel =>
        Go(state, _scope.Resolve<T>(parameters));

    public void ShowDialog<T>(ProcessAttachingType attachingType, System.Windows.Forms.IWin32Window owner, params Parameter[] parameters) where T : IRoutableViewModel
    {
        void Show()
        {
            var screen = new AppRouterScreen();
            Navigate<T>(screen, parameters);
            // Setting the owner ties the WPF window to the host's Win32 window, keeping it above
            // that window.
            if (owner != null)
                new WindowInteropHelper(screen.View).Owner = owner.Handle;
            screen.View.ShowDialog();
        }

        if (attachingType == ProcessAttachingType.Domain && Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
        {
            Show();
            return;
        }

        // Окну WPF нужен STA-поток.
        ExceptionDispatchInfo error = null;
        // The calling thread blocks on Join until the dialog on this thread closes.
        var thread = new Thread(() =>
        {
            // The exception is captured rather than lost with the thread, and the thread's
            // dispatcher is shut down whether or not Show failed.
            try { Show(); }
            catch (Exception exception) { error = ExceptionDispatchInfo.Capture(exception); }
            finally { Dispatcher.CurrentDispatcher.InvokeShutdown(); }
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        // Rethrows on the caller's thread with the original stack trace preserved.
        error?.Throw();
    }

    private static IRoutableViewModel Go(RoutingState state, IRoutableViewModel viewModel)
    {
        // Subscribe is required because the command's Execute observable does nothing until
        // subscribed.
        state.Navigate.Execute(viewModel).Subscribe();
        return viewModel;
    }

    /// <summary>Активация FrameworkElement: Loaded/Unloaded.</summary>
    private sealed class ActivationFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view) => typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;

        /// <summary>
        /// Emits the current IsLoaded first, then true on Loaded and false on Unloaded, dropping
        /// repeats. A view that is not a FrameworkElement reports false once.
        /// </summary>
        public IObservable<bool> GetActivationForView(IActivatableView view) => view is FrameworkElement e
            ? Observable.Merge(
                    Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => e.Loaded += h, h => e.Loaded -= h).Select(_ => true),
                    Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => e.Unloaded += h, h => e.Unloaded -= h).Select(_ => false))
                .StartWith(e.IsLoaded).DistinctUntilChanged()
            : Observable.Return(false);
    }
}
