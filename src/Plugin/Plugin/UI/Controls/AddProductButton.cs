using System.Windows.Controls;
using Plugin.App.Models.SailPlay;

namespace Plugin.App.Wpf.Controls
{
    /// <summary>
    /// Кнопка добавления блюда быстрого меню
    /// </summary>
    public class AddProductButton : Button
    {
        private readonly AddProductButtonViewModel _viewModel;

        public AddProductButton()
        {
            _viewModel = new AddProductButtonViewModel(this);
            Command = _viewModel.AddProductCommand;
            Unloaded += (sender, args) => _viewModel.Dispose();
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
