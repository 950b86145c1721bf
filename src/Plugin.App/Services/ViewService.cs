using Plugin.App.Interfaces;
using Plugin.App.Models.SailPlay;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.ViewModels.Helpers;
using Plugin.App.Wpf.ViewModels.Loyalty;
using Plugin.Enums;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Plugin.App.Services
{
    /// <summary>
    /// Сервис для переходов по формам плагина
    /// </summary>
    public class ViewService : IViewService
    {
        /// <summary>
        /// Assigned only in the constructor. Every navigation and dialog in this class goes through
        /// it.
        /// </summary>
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="dialogService">Сервис для работы с диалогами</param>
        public ViewService(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        /// <summary>
        /// Перейти в форму изменений
        /// </summary>
        /// <param name="screen">Экран</param>
        /// <param name="productItem">Продукт</param>
        /// <param name="modifiers">Список модификаторов</param>
        /// <returns>Форма изменений</returns>
        public IRoutableViewModel NavigateToModifyChangeDialog(IScreen screen, AddProductItem productItem, IReadOnlyList<IGroupModifier> modifiers)
        {
            // Autofac matches NamedParameter by name, and nameof ties each name to this method's
            // parameter names. Renaming a parameter here also renames what ModifyChangeViewModel's
            // constructor must declare.
            var parameters = new[]
            {
                new Autofac.NamedParameter(nameof(productItem), productItem),
                new Autofac.NamedParameter(nameof(modifiers), modifiers),
            };

            // The screen is the navigation host here, and the created view model is returned to
            // the caller.
            return _dialogService.Navigate<ModifyChangeViewModel>(screen, parameters);
        }

        /// <summary>
        /// Открывает диалог ввода тегов
        /// </summary>
        /// <param name="viewManager">Менеджер окна</param>
        /// <param name="phone">Телефон пользователя</param>
        /// <param name="card">Карта пользователя</param>
        /// <returns>Применённые теги</returns>
        public List<TagModel> ShowTagsEditDialog(IViewManager viewManager, string phone, string card)
        {
            // Stays null when the dialog finishes without invoking onApply. Callers must treat
            // null as "nothing applied", which is different from an empty list.
            List<TagModel> applied = null;

            // The local's name becomes the Autofac parameter name, so TagsViewModel must take a
            // constructor parameter called onApply. If the callback runs more than once, the last
            // list wins.
            var onApply = new Action<List<TagModel>>((List<TagModel> apply) => applied = apply);

            _dialogService.ShowDialog<TagsViewModel>(ProcessAttachingType.Domain, null, new[] { new Autofac.NamedParameter(nameof(viewManager), viewManager), new Autofac.NamedParameter(nameof(phone), phone), new Autofac.NamedParameter(nameof(card), card), new Autofac.NamedParameter(nameof(onApply), onApply) });

            // Read right after ShowDialog returns, so it reflects only callbacks made before that
            // return.
            return applied;
        }

        /// <summary>
        /// Открывает диалоговое окно с выбором действий с заказом
        /// </summary>
        /// <param name="viewManager">Менеджер окон</param>
        /// <param name="operationService">Сервис API</param>
        /// <param name="order">Заказ</param>
        public void ShowActionChoiceDialog(IViewManager viewManager, IOperationService operationService, IOrder order)
        {
            // Errors raised inside the dialog arrive through onError, not as exceptions escaping
            // ShowDialog itself.
            Exception exception = null;

            // The parameter name "onError" comes from this local and must match
            // ActionChoiceViewModel's constructor.
            var onError = new Action<Exception>((ex) => exception = ex);

            _dialogService.ShowDialog<ActionChoiceViewModel>(ProcessAttachingType.Domain, null, new[] { new Autofac.NamedParameter(nameof(viewManager), viewManager), new Autofac.NamedParameter(nameof(operationService), operationService), new Autofac.NamedParameter(nameof(order), order), new Autofac.NamedParameter(nameof(onError), onError) });

            // Rethrown here so the caller sees the dialog's failure as an exception from this
            // method. If onError fired several times, only the last exception is kept.
            if (exception != null)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Перейти в форму отметки гостя
        /// </summary>
        /// <param name="screen">Экран</param>
        /// <param name="viewManager">Менеджер окна</param>
        /// <param name="operationService">Сервис API</param>
        /// <param name="order">Заказ</param>
        /// <param name="onError">Действие, выполняемое при ошибке</param>
        /// <returns>Форма отметки гостя</returns>
        public IRoutableViewModel NavigateToGuestCheckin(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError)
        {
            // Unlike ShowActionChoiceDialog, onError is forwarded as given. Errors reach the
            // caller's handler and are not rethrown by this service.
            return _dialogService.Navigate<GuestCheckinViewModel>(screen, new[] { new Autofac.NamedParameter(nameof(viewManager), viewManager), new Autofac.NamedParameter(nameof(operationService), operationService), new Autofac.NamedParameter(nameof(order), order), new Autofac.NamedParameter(nameof(onError), onError), });
        }

        /// <summary>
        /// Перейти в форму поиска участника лояльности
        /// </summary>
        /// <param name="screen">Экран</param>
        /// <param name="viewManager">Менеджер окна</param>
        /// <param name="operationService">Сервис API</param>
        /// <param name="order">Заказ</param>
        /// <returns>Форма поиска участника лояльности</returns>
        public IRoutableViewModel NavigateToLoyalty(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order)
        {
            return _dialogService.Navigate<LoyaltyViewModel>(screen, new[] { new Autofac.NamedParameter(nameof(viewManager), viewManager), new Autofac.NamedParameter(nameof(operationService), operationService), new Autofac.NamedParameter(nameof(order), order), });
        }

        /// <summary>
        /// Перейти в форму дополнительного пользователя
        /// </summary>
        /// <param name="screen">Экран</param>
        /// <param name="viewManager">Менеджер окна</param>
        /// <param name="operationService">Сервис API</param>
        /// <param name="order">Заказ</param>
        /// <returns>Форма дополнительного пользователя</returns>
        public IRoutableViewModel NavigateToSecondaryUserEditor(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order)
        {
            return _dialogService.Navigate<SecondaryUserEditorViewModel>(screen, new[] { new Autofac.NamedParameter(nameof(viewManager), viewManager), new Autofac.NamedParameter(nameof(operationService), operationService), new Autofac.NamedParameter(nameof(order), order), });
        }

        /// <summary>
        /// Открывает диалог с конфигуратором плагина
        /// </summary>
        /// <param name="viewManager">Менеджер окон</param>
        public void ShowSailPlayConfigurator(IViewManager viewManager)
        {
            // Only the view manager is passed. The configurator receives no order or operation
            // service.
            _dialogService.ShowDialog<SailPlayConfiguratorViewModel>(ProcessAttachingType.Domain, null, new[] { new Autofac.NamedParameter(nameof(viewManager), viewManager) });
        }

        /// <summary>
        /// Перейти в диалог регистрации пользователя SailPlay
        /// </summary>
        /// <param name="screen">Скрин</param>
        /// <param name="viewManager">Менеджировщик форм</param>
        /// <param name="operationService">Объект, предоставляющий API для выполнения различных операций в ресторане.</param>
        /// <param name="order">Заказ</param>
        /// <param name="onError">Действие, выполняемое при ошибке</param>
        /// <returns>Модель связаного с этим представлением</returns>
        public IRoutableViewModel NavigateToRegistrationDialog(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError)
        {
            // The local name becomes the Autofac parameter name, so it must stay "editorMode" to
            // match PrimaryUserEditorViewModel's constructor.
            var editorMode = PrimaryUserEditorMode.Registration;

            // Registration and new card share PrimaryUserEditorViewModel. The editor mode is the
            // only argument that differs between the two methods.
            return _dialogService.Navigate<PrimaryUserEditorViewModel>(screen, new[] { new Autofac.NamedParameter(nameof(editorMode), editorMode), new Autofac.NamedParameter(nameof(viewManager), viewManager), new Autofac.NamedParameter(nameof(operationService), operationService), new Autofac.NamedParameter(nameof(order), order), new Autofac.NamedParameter(nameof(onError), onError) });
        }

        /// <summary>
        /// Перейти в диалог добавления новой карты пользователя SailPlay
        /// </summary>
        /// <param name="screen">Скрин</param>
        /// <param name="viewManager">Менеджировщик форм</param>
        /// <param name="operationService">Объект, предоставляющий API для выполнения различных операций в ресторане.</param>
        /// <param name="order">Заказ</param>
        /// <param name="onError">Действие, выполняемое при ошибке</param>
        /// <returns>Модель связаного с этим представлением</returns>
        public IRoutableViewModel NavigateToNewCardDialog(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError)
        {
            var editorMode = PrimaryUserEditorMode.NewCard;

            return _dialogService.Navigate<PrimaryUserEditorViewModel>(screen, new[] { new Autofac.NamedParameter(nameof(editorMode), editorMode), new Autofac.NamedParameter(nameof(viewManager), viewManager), new Autofac.NamedParameter(nameof(operationService), operationService), new Autofac.NamedParameter(nameof(order), order), new Autofac.NamedParameter(nameof(onError), onError) });
        }

        /// <summary>
        /// Перейти в диалог ввода промокода для анонимов SailPlay
        /// </summary>
        /// <param name="screen">Скрин</param>
        /// <param name="viewManager">Менеджировщик форм</param>
        /// <param name="operationService">Объект, предоставляющий API для выполнения различных операций в ресторане.</param>
        /// <param name="order">Заказ</param>
        /// <param name="onError">Действие, выполняемое при ошибке</param>
        /// <returns>Модель связаного с этим представлением</returns>
        public IRoutableViewModel NavigateToAnonymousPromocode(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError)
        {
            return _dialogService.Navigate<AnonymousPromocodeViewModel>(screen, new[] { new Autofac.NamedParameter(nameof(viewManager), viewManager), new Autofac.NamedParameter(nameof(operationService), operationService), new Autofac.NamedParameter(nameof(order), order), new Autofac.NamedParameter(nameof(onError), onError) });
        }

        /// <summary>
        /// Перейти в диалог истории начислений\списаний
        /// </summary>
        /// <param name="state">Состояние маршрутизации</param>
        /// <param name="screen">Скрин</param>
        /// <param name="order">Заказ</param>
        /// <returns>Модель связаного с этим представлением</returns>
        public IRoutableViewModel NavigateToPointsHistory(RoutingState state, IScreen screen, IOrder order)
        {
            // The history and offer views navigate within the given RoutingState. The screen is
            // passed to the view model's constructor as a named parameter rather than serving as
            // the navigation target.
            return _dialogService.Navigate<PointsHistoryViewModel>(state, new[] { new Autofac.NamedParameter(nameof(screen), screen), new Autofac.NamedParameter(nameof(order), order) });
        }

        /// <summary>
        /// Перейти в диалог истории покупок
        /// </summary>
        /// <param name="state">Состояние маршрутизации</param>
        /// <param name="screen">Скрин</param>
        /// <param name="order">Заказ</param>
        /// <returns>Модель связаного с этим представлением</returns>
        public IRoutableViewModel NavigateToOrdersHistory(RoutingState state, IScreen screen, IOrder order)
        {
            return _dialogService.Navigate<OrdersHistoryViewModel>(state, new[] { new Autofac.NamedParameter(nameof(screen), screen), new Autofac.NamedParameter(nameof(order), order) });
        }

        /// <summary>
        /// Перейти в диалог привилегий пользователя
        /// </summary>
        /// <param name="state">Состояние маршрутизации</param>
        /// <param name="screen">Скрин</param>
        /// <param name="order">Заказ</param>
        /// <returns>Модель связаного с этим представлением</returns>
        public IRoutableViewModel NavigateToUserPrivilege(RoutingState state, IScreen screen, IOrder order)
        {
            return _dialogService.Navigate<UserPrivilegeViewModel>(state, new[] { new Autofac.NamedParameter(nameof(screen), screen), new Autofac.NamedParameter(nameof(order), order) });
        }

        /// <summary>
        /// Перейти в диалог списка предложений
        /// </summary>
        /// <param name="state">Состояние маршрутизации</param>
        /// <param name="screen">Скрин</param>
        /// <param name="operationService">Объект, предоставляющий API для выполнения различных операций в ресторане.</param>
        /// <param name="order">Заказ</param>
        /// <returns>Модель связаного с этим представлением</returns>
        public IRoutableViewModel NavigateToOffers(RoutingState state, IScreen screen, IOperationService operationService, IOrder order)
        {
            return _dialogService.Navigate<OffersViewModel>(state, new[] { new Autofac.NamedParameter(nameof(screen), screen), new Autofac.NamedParameter(nameof(order), order), new Autofac.NamedParameter(nameof(operationService), operationService) });
        }
    }
}
