/*
 * Declares the navigation surface for the plugin's forms. Most members take an IScreen and return
 * an IRoutableViewModel. The others take an IViewManager and return nothing or, for tag editing, a
 * list of TagModel. Several flows also receive the host's IOperationService and the current
 * IOrder.
 */
using System;
using System.Collections.Generic;
using Plugin.App.Models.SailPlay;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис для переходов по формам плагина
    /// </summary>
    public interface IViewService
    {
        IRoutableViewModel NavigateToModifyChangeDialog(IScreen screen, AddProductItem productItem, IReadOnlyList<IGroupModifier> modifiers);
        /// <summary>
        /// Takes both phone and card, so either can identify the guest whose tags are edited.
        /// </summary>
        List<TagModel> ShowTagsEditDialog(IViewManager viewManager, string phone, string card);
        void ShowActionChoiceDialog(IViewManager viewManager, IOperationService operationService, IOrder order);
        /// <summary>
        /// Members with an Action&lt;Exception&gt; parameter hand errors to the caller's callback
        /// rather than through a return value.
        /// </summary>
        IRoutableViewModel NavigateToGuestCheckin(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError);
        IRoutableViewModel NavigateToLoyalty(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order);
        IRoutableViewModel NavigateToSecondaryUserEditor(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order);
        void ShowSailPlayConfigurator(IViewManager viewManager);
        IRoutableViewModel NavigateToRegistrationDialog(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError);
        IRoutableViewModel NavigateToNewCardDialog(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError);
        IRoutableViewModel NavigateToAnonymousPromocode(IScreen screen, IViewManager viewManager, IOperationService operationService, IOrder order, Action<Exception> onError);
        /// <summary>
        /// The history, privilege and offers members take an explicit RoutingState as well as an
        /// IScreen, unlike the other navigation members.
        /// </summary>
        IRoutableViewModel NavigateToPointsHistory(RoutingState state, IScreen screen, IOrder order);
        IRoutableViewModel NavigateToOrdersHistory(RoutingState state, IScreen screen, IOrder order);
        IRoutableViewModel NavigateToUserPrivilege(RoutingState state, IScreen screen, IOrder order);
        IRoutableViewModel NavigateToOffers(RoutingState state, IScreen screen, IOperationService operationService, IOrder order);
    }
}
