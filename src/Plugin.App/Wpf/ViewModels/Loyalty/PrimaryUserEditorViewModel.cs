/*
 * A routable ReactiveUI view model for registering a user or issuing a new card. It is given a
 * PrimaryUserEditorMode (Registration or NewCard) with services, order and an error callback, yet
 * stores only the screen.
 */
using System;
using Plugin.Enums;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    /// <summary>
    /// Форма регистрации пользователя или новой карты
    /// </summary>
    public class PrimaryUserEditorViewModel : ReactiveObject, IRoutableViewModel
    {
        public PrimaryUserEditorViewModel(PrimaryUserEditorMode editorMode, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "PrimaryUserEditorView";

        public IScreen HostScreen { get; }
    }
}
