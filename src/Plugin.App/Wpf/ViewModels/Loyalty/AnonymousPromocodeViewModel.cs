/*
 * A routable ReactiveUI view model for entering a promocode without a known guest. The constructor
 * receives order, services and an error callback but stores only the screen.
 */
using System;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// Форма ввода промокода для анонимов
    /// </summary>
    public class AnonymousPromocodeViewModel : ReactiveObject, IRoutableViewModel
    {
        public AnonymousPromocodeViewModel(IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "AnonymousPromocodeView";

        /// <summary>
        /// Set once in the constructor. This is the screen the view model is shown in.
        /// </summary>
        public IScreen HostScreen { get; }
    }
}
