/*
 * A routable ReactiveUI view model for checking in a guest. Of its constructor arguments only the
 * screen is kept, as HostScreen.
 */
using System;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// Форма отметки гостя
    /// </summary>
    public class GuestCheckinViewModel : ReactiveObject, IRoutableViewModel
    {
        public GuestCheckinViewModel(IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError, IScreen screen)
        {
            HostScreen = screen;
        }

        /// <summary>
        /// The fixed segment ReactiveUI routing reports for this form.
        /// </summary>
        public string UrlPathSegment => "GuestCheckinView";

        public IScreen HostScreen { get; }
    }
}
