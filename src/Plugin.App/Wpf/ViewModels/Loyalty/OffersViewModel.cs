/*
 * A routable ReactiveUI view model listing offers. Its constructor keeps only the screen from its
 * three arguments.
 */
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// Список предложений
    /// </summary>
    public class OffersViewModel : ReactiveObject, IRoutableViewModel
    {
        public OffersViewModel(IOrder order, IOperationService operationService, IScreen screen)
        {
            HostScreen = screen;
        }

        /// <summary>
        /// Fixed routing segment of this view model.
        /// </summary>
        public string UrlPathSegment => "OffersView";

        public IScreen HostScreen { get; }
    }
}
