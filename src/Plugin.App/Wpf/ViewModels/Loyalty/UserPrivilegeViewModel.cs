/*
 * A routable ReactiveUI view model showing user privileges. Its constructor receives an order but
 * keeps only the screen.
 */
using ReactiveUI;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// Привилегии пользователя
    /// </summary>
    public class UserPrivilegeViewModel : ReactiveObject, IRoutableViewModel
    {
        public UserPrivilegeViewModel(IOrder order, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "UserPrivilegeView";

        public IScreen HostScreen { get; }
    }
}
