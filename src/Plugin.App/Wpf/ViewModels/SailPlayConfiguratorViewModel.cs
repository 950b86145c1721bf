/*
 * A routable ReactiveUI view model for configuring the plugin. Its constructor keeps only the
 * screen, not the view manager.
 */
using ReactiveUI;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// Конфигуратор плагина
    /// </summary>
    public class SailPlayConfiguratorViewModel : ReactiveObject, IRoutableViewModel
    {
        public SailPlayConfiguratorViewModel(IViewManager viewManager, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "SailPlayConfiguratorView";

        public IScreen HostScreen { get; }
    }
}
