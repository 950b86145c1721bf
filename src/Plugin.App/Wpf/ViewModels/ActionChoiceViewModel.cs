/*
 * A routable ReactiveUI view model for choosing actions on an order. Its constructor stores only
 * the given screen as HostScreen.
 */
using System;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// Диалог выбора действий с заказом
    /// </summary>
    public class ActionChoiceViewModel : ReactiveObject, IRoutableViewModel
    {
        public ActionChoiceViewModel(IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError, IScreen screen)
        {
            HostScreen = screen;
        }

        /// <summary>
        /// The fixed segment ReactiveUI routing reports for this view model.
        /// </summary>
        public string UrlPathSegment => "ActionChoiceView";

        public IScreen HostScreen { get; }
    }
}
