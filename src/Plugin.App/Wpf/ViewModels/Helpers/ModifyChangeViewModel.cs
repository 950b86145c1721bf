/*
 * A routable ReactiveUI view model for changing a dish with group modifiers. It is built from the
 * item being added, the modifier groups and a screen, and it keeps only the screen.
 */
using System.Collections.Generic;
using Plugin.App.Models.SailPlay;
using ReactiveUI;
using Resto.Front.Api.Data.Assortment;

namespace Plugin.App.Wpf.ViewModels.Helpers
{
    /// <summary>
    /// Форма изменений блюда модификаторами
    /// </summary>
    public class ModifyChangeViewModel : ReactiveObject, IRoutableViewModel
    {
        public ModifyChangeViewModel(AddProductItem productItem, IReadOnlyList<IGroupModifier> modifiers, IScreen screen)
        {
            HostScreen = screen;
        }

        public string UrlPathSegment => "ModifyChangeView";

        public IScreen HostScreen { get; }
    }
}
