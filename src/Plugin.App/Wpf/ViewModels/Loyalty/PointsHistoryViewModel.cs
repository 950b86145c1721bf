/*
 * A routable ReactiveUI view model for the history of points earned and spent. It stores only the
 * screen it is given.
 */
using ReactiveUI;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// История начислений и списаний
    /// </summary>
    public class PointsHistoryViewModel : ReactiveObject, IRoutableViewModel
    {
        public PointsHistoryViewModel(IOrder order, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "PointsHistoryView";

        public IScreen HostScreen { get; }
    }
}
