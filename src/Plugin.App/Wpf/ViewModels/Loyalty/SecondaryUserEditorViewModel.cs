/*
 * A routable ReactiveUI view model for an additional user. Of the view manager, operation service,
 * order and screen it receives, it keeps only the screen, as HostScreen.
 */
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// Форма дополнительного пользователя
    /// </summary>
    public class SecondaryUserEditorViewModel : ReactiveObject, IRoutableViewModel
    {
        public SecondaryUserEditorViewModel(IViewManager viewManager, IOperationService operationService, IOrder order, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "SecondaryUserEditorView";

        public IScreen HostScreen { get; }
    }
}
