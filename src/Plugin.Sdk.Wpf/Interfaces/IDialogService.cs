using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Interfaces;

/// <summary>Переходы и диалоги с моделями из Autofac.</summary>
public interface IDialogService
{
    /// <summary>Создаёт T с экраном screen и переходит к ней.</summary>
    IRoutableViewModel Navigate<T>(IScreen screen, params Parameter[] parameters) where T : IRoutableViewModel;

    /// <summary>Создаёт T (экран в параметрах) и переходит к ней в state.</summary>
    IRoutableViewModel Navigate<T>(RoutingState state, params Parameter[] parameters) where T : IRoutableViewModel;

    /// <summary>Показывает T в модальном окне до его закрытия.</summary>
    void ShowDialog<T>(ProcessAttachingType attachingType, System.Windows.Forms.IWin32Window owner, params Parameter[] parameters) where T : IRoutableViewModel;
}
