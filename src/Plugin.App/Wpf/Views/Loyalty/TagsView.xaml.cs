/*
 * A WPF tag-picking view joined to TagsViewModel through ReactiveUI. On activation it binds the
 * search box two-way, shows two messages from boolean flags, fills two item lists and attaches
 * close and save commands. The view's own visibility follows whether the load command is running.
 * The Loaded handler starts loading, so ViewModel must be set before the control loads.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Plugin.App.Wpf.ViewModels.Loyalty;
using Plugin.Sdk.Wpf.Converters;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

// ReSharper disable once CheckNamespace

namespace Plugin.App.Wpf.Views.Loyalty
{
    /// <summary>
    /// Логика взаимодействия для TagsView.xaml
    /// </summary>
    public partial class TagsView : IViewFor<TagsViewModel>
    {
        /// <summary>
        /// DependencyProperty для ViewModel
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(
                nameof(ViewModel),
                typeof(TagsViewModel),
                typeof(TagsView)
            );
        
        public TagsView()
        {
            InitializeComponent();

            // Bindings made here are disposed when the view deactivates, so showing the view again
            // does not stack duplicate bindings.
            this.WhenActivated(disposable =>
            {
                this.Bind(ViewModel, vm => vm.SearchStr, v => v.SearchTagsInput.Text)
                    .DisposeWith(disposable);

                this.OneWayBind(ViewModel, x => x.ShowNoUserTagsMessage, x => x.NoUserTagsTextBlock.Visibility,
                        x => x ? Visibility.Visible : Visibility.Collapsed)
                    .DisposeWith(disposable);

                this.OneWayBind(ViewModel, x => x.ShowNoTagsMessage, x => x.NoTagsTextBlock.Visibility,
                        x => x ? Visibility.Visible : Visibility.Collapsed)
                    .DisposeWith(disposable);

                this.OneWayBind(ViewModel, x => x.TagsBindable, x => x.TagsItemsControl.ItemsSource)
                    .DisposeWith(disposable);

                this.OneWayBind(ViewModel, x => x.UserTagsBindable, x => x.UserTagsItemsControl.ItemsSource)
                    .DisposeWith(disposable);

                this.BindCommand(ViewModel, x => x.CloseCommand, x => x.BackButton)
                    .DisposeWith(disposable);

                this.BindCommand(ViewModel, x => x.SaveCommand, x => x.ContinueButton)
                    .DisposeWith(disposable);

                // The ViewModel path is followed, so a new view model's LoadCommand is picked up;
                // IsExecuting is converted onto this control's Visibility through
                // TrueToHiddenConverter.
                this.WhenAnyObservable(x => x.ViewModel.LoadCommand.IsExecuting)
                    .BindTo(this, x => x.Visibility, new TrueToHiddenConverter())
                    .DisposeWith(disposable);
            });

            // If no locator or ResourceService is registered, the null-conditional calls skip the
            // theme and Resources stay as loaded from XAML.
            Splat.Locator.Current?.GetService<ResourceService>()?.SetTheme(Resources);
        }

        public TagsViewModel ViewModel
        {
            get => (TagsViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // A value of another type throws InvalidCastException here; null passes through.
            set => ViewModel = (TagsViewModel) value;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ViewModel is used without a null check, so it must be assigned before Loaded fires.
            SearchTagsInput.ViewManager = ViewModel.ViewManager;
            
            // The returned task is not awaited, so Loaded returns before loading ends, and
            // CancellationToken.None means the load cannot be cancelled from here.
            ViewModel.LoadCommand
                .Execute()
                .RunAsync(CancellationToken.None);
        }
    }
}
