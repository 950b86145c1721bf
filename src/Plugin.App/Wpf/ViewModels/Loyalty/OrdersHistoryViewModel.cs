/*
 * A routable ReactiveUI view model for purchase history. The order argument is received, but only
 * the screen is stored.
 */
using ReactiveUI;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// История покупок
    /// </summary>
    public class OrdersHistoryViewModel : ReactiveObject, IRoutableViewModel
    {
        public OrdersHistoryViewModel(IOrder order, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "OrdersHistoryView";

        public IScreen HostScreen { get; }
    }
}
