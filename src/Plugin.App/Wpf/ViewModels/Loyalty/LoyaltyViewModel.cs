/*
 * A routable ReactiveUI view model for finding a loyalty member. The constructor takes the view
 * manager, operation service, order and screen, and keeps only the screen.
 */
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// Форма поиска участника лояльности
    /// </summary>
    public class LoyaltyViewModel : ReactiveObject, IRoutableViewModel
    {
        public LoyaltyViewModel(IViewManager viewManager, IOperationService operationService, IOrder order, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "LoyaltyView";

        public IScreen HostScreen { get; }
    }
}
