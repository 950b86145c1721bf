/*
 * View-model for a quick-menu button that adds one product to an order. AddProductCommand runs
 * AddProductThread on a pool task, which hands all order work to the router screen's UI
 * dispatcher. A product with group modifiers opens the modifier dialog instead of being added. Any
 * other product is added once for the order's first guest, submitted through an edit session, and
 * confirmed with a notification. Failures show an error message instead of throwing.
 */
using Plugin.App.Models.SailPlay;
using Plugin.App.Wpf.Controls;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Resto.Front.Api.Exceptions;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Plugin.App.Wpf.Controls
{
    /// <summary>
    /// View-model добавления блюда быстрого меню
    /// </summary>
    public partial class AddProductButtonViewModel : ReactiveObject, IDisposable
    {
        private readonly CompositeDisposable _disposables;

        private readonly AddProductButton _view;

        public AddProductButtonViewModel(AddProductButton view)
        {
            _view = view;
            AddProductCommand = ReactiveCommand.CreateFromObservable(AddProduct);
            // The empty ThrownExceptions subscription swallows command errors. Without a
            // subscriber, ReactiveUI would pass them to its default exception handler. Dispose
            // removes this subscription.
            _disposables = new CompositeDisposable
            {
                AddProductCommand.ThrownExceptions.Subscribe(ex =>
                {
                })
            };
        }

        /// <summary>
        /// Добавляемый продут
        /// </summary>
        [Reactive]
        public partial AddProductItem Product { get; set; }

        /// <summary>
        /// Команда добавления блюда
        /// </summary>
        public ReactiveCommand<Unit, Unit> AddProductCommand { get; }

        /// <summary>
        /// Добавляет продукт
        /// </summary>
        private IObservable<Unit> AddProduct()
        {
            // Task.Factory.StartNew moves AddProductThread off the calling thread. The command
            // completes when that task finishes.
            return Observable.StartAsync(() => Task.Factory.StartNew(AddProductThread), RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Освобождает ресурсы
        /// </summary>
        public void Dispose()
        {
            _disposables?.Dispose();
        }

        /// <summary>
        /// Добавляет продукт
        /// </summary>
        private void AddProductThread()
        {
            // If Screen is not an AppRouterScreen, the cast gives null and nothing happens, not
            // even a message.
            var screenActual = Product.Screen as AppRouterScreen;

            // Dispatcher.Invoke blocks the pool thread until the UI-thread work finishes.
            screenActual?.View.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (Product.Order == null)
                    {
                        return;
                    }

                    if (Product.OperationService == null)
                    {
                        return;
                    }

                    var product = Product.OperationService.GetProductById(Product.Id);

                    // The guest comes from the order instance held by Product, not the re-read
                    // one. An order with no guests gives null.
                    var guest = Product.Order.Guests.AsEnumerable().FirstOrDefault();

                    var modifiers = Product.OperationService.GetGroupModifiers(product);

                    // For a product with modifiers, nothing is added or submitted here.
                    if (modifiers.Any())
                    {
                        Product.ViewService.NavigateToModifyChangeDialog(Product.Screen, Product, modifiers);
                        return;
                    }

                    var session = Product.OperationService.CreateEditSession();
                    // The order is re-read by id so the session edits its current state.
                    var order = Product.OperationService.GetOrderById(Product.Order.Id);

                    session.AddOrderProductItem(1, product, order, guest);

                    Product.OperationService.SubmitChanges(Product.Credentials, session);

                    Product.OperationService.AddNotificationMessage($"Блюдо '{product?.Name}' было добавлено.");
                }
                catch (EntityNotFoundException)
                {
                    // All three catch blocks show the same error. None rethrows, so
                    // ThrownExceptions never sees these failures.
                    Product.OperationService.AddErrorMessage($"Не удалось добавить позицию.");
                }
                catch (ConstraintViolationException)
                {
                    Product.OperationService.AddErrorMessage($"Не удалось добавить позицию.");
                }
                catch (Exception)
                {
                    Product.OperationService.AddErrorMessage($"Не удалось добавить позицию.");
                }
            });
        }
    }
}
