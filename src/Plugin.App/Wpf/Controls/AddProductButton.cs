/*
 * A WPF button whose Command comes from an AddProductButtonViewModel. Unloading disposes that view
 * model. On the next Loaded the button builds a fresh view model, copies Product over and rebinds
 * Command.
 */
using System.Windows.Controls;
using Plugin.App.Models.SailPlay;

namespace Plugin.App.Wpf.Controls
{
    /// <summary>
    /// Кнопка добавления блюда быстрого меню
    /// </summary>
    public class AddProductButton : Button
    {
        private AddProductButtonViewModel _viewModel;
        /// <summary>
        /// Set only by Unloaded, so the first Loaded after construction keeps the view model built
        /// in the constructor.
        /// </summary>
        private bool _unloaded;

        public AddProductButton()
        {
            _viewModel = new AddProductButtonViewModel(this);
            Command = _viewModel.AddProductCommand;
            Loaded += (sender, args) =>
            {
                if (!_unloaded)
                    return;

                _unloaded = false;
                // Product is read from the disposed instance before it is replaced, so the item
                // survives an unload and reload.
                _viewModel = new AddProductButtonViewModel(this) { Product = _viewModel.Product };
                Command = _viewModel.AddProductCommand;
            };
            Unloaded += (sender, args) =>
            {
                _unloaded = true;
                _viewModel.Dispose();
            };
        }

        /// <summary>
        /// Добавляемый продукт
        /// </summary>
        public AddProductItem Product
        {
            get => _viewModel.Product;
            set => _viewModel.Product = value;
        }
    }
}
