/*
 * Lets an operator edit the manual-category loyalty tags of a guest identified by card or phone.
 * LoadTags fetches every manual tag and the guest's own tags from the user service. The guest's
 * tags go into UserTags, and the remaining manual tags go into Tags, which is filtered by
 * SearchStr. The add and remove commands move a tag value between the two lists. Save diffs
 * UserTags against the snapshot taken by LoadTags, so it depends on a load having run, then sends
 * additions and removals to the service and passes the final list to the onApply callback. Load,
 * Save and Close run on thread-pool tasks and push list changes and view closing through the host
 * view's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using Plugin.App.Interfaces;
using Plugin.App.Models.SailPlay;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Resto.Front.Api.UI;
using Serilog;
using Splat;

namespace Plugin.App.Wpf.ViewModels.Loyalty
{
    public partial class TagsViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger, IScreen
    {
        private readonly CompositeDisposable _disposables;
        private readonly ILogger _logger;
        private readonly ISailPlayUserService _sailPlayUserService;

        private readonly string _phone;
        private readonly string _card;
        private readonly Action<List<TagModel>> _onApply;

        /// <summary>
        /// Snapshot of the guest's tags as returned at load time; Save compares the edited UserTags
        /// against it by TagValue.
        /// </summary>
        private List<TagModel> _userTags;
        /// <summary>
        /// Emits a fresh predicate on every SearchStr change, and the Filter stage of the Tags
        /// pipeline re-evaluates all items with it.
        /// </summary>
        private readonly IObservable<Func<TagModel, bool>> _observableFilter;

        [Reactive] public partial string SearchStr { get; set; }
        [Reactive] public partial SourceList<TagModel> UserTags { get; set; }
        [Reactive] public partial IObservableCollection<TagModel> UserTagsBindable { get; set; }
        [Reactive] public partial bool ShowNoUserTagsMessage { get; set; }
        [Reactive] public partial SourceList<TagModel> Tags { get; set; }
        [Reactive] public partial IObservableCollection<TagModel> TagsBindable { get; set; }
        [Reactive] public partial bool ShowNoTagsMessage { get; set; }

        public System.Windows.Threading.Dispatcher Dispatcher => (HostScreen as AppRouterScreen)?.View.Dispatcher;
        public string UrlPathSegment => "ActionChoiceView";
        public IScreen HostScreen { get; }
        public IViewManager ViewManager { get; }
        public ReactiveCommand<Unit, Unit> LoadCommand { get; }
        public ReactiveCommand<Unit, Unit> CloseCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveCommand { get; }
        public ICommand AddToUserCommand { get; }
        public ICommand RemoveFromUserCommand { get; }
        public RoutingState Router { get; }

        public TagsViewModel(string phone,
            string card,
            ILogger logger,
            ISailPlayUserService sailPlayUserService,
            IViewManager viewManager,
            IScreen screen,
            Action<List<TagModel>> onApply)
        {
            _phone = phone;
            _card = card;
            _onApply = onApply;
            _logger = logger;
            _sailPlayUserService = sailPlayUserService;
            ViewManager = viewManager;
            HostScreen = screen;

            LoadCommand = ReactiveCommand.CreateFromObservable(LoadObservable);
            CloseCommand = ReactiveCommand.CreateFromObservable(CloseObservable);
            SaveCommand = ReactiveCommand.CreateFromObservable(SaveObservable);
            AddToUserCommand = ReactiveCommand.Create<string>(AddToUserTags);
            RemoveFromUserCommand = ReactiveCommand.Create<string>(RemoveFromUserTags);
            _disposables = new CompositeDisposable
            {
                LoadCommand.ThrownExceptions.Subscribe(ex => { _logger.Error(ex, ex.Message); }),
                CloseCommand.ThrownExceptions.Subscribe(ex => { _logger.Error(ex, ex.Message); }),
                SaveCommand.ThrownExceptions.Subscribe(ex => { _logger.Error(ex, ex.Message); }),
            };
            // Set before the filter is built so the first predicate uses an empty string;
            // Contains("") is true, so every available tag is shown initially.
            SearchStr = string.Empty;
            _observableFilter = this.WhenAnyValue(x => x.SearchStr)
                .Select(MakeFilter);
            UserTags = new SourceList<TagModel>();
            UserTagsBindable = new ObservableCollectionExtended<TagModel>();
            UserTags.Connect()
                .Bind(UserTagsBindable)
                .Subscribe();
            Tags = new SourceList<TagModel>();
            TagsBindable = new ObservableCollectionExtended<TagModel>();
            Tags.Connect()
                .Filter(_observableFilter)
                .Bind(TagsBindable)
                .Subscribe();
            // These flags drive the empty-list messages and are recomputed on every count change
            // of their list.
            UserTags.CountChanged.Subscribe(x =>
            {
                ShowNoUserTagsMessage = !UserTags.Items.Any();
            });
            Tags.CountChanged.Subscribe(x =>
            {
                ShowNoTagsMessage = !Tags.Items.Any();
            });
        }

        private Func<TagModel, bool> MakeFilter(string searchStr)
        {
            // Uses case-sensitive, ordinal Contains, so "VIP" matches "VIP-guest" but not "vip".
            return tag => tag.TagValue.Contains(searchStr);
        }

        private void AddToUserTags(string tag)
        {
            // Builds a new TagModel from the value rather than moving the instance, then removes
            // the first available tag with the same TagValue.
            UserTags.Add(new TagModel {TagValue = tag, TagCategory = Enums.TagCategoryName.Manual});
            Tags.Remove(Tags.Items.FirstOrDefault(t => t.TagValue == tag));
        }

        private void RemoveFromUserTags(string tag)
        {
            // Mirror of AddToUserTags: drops the first user tag with this value and re-adds it to
            // the available list as a new Manual tag.
            UserTags.Remove(UserTags.Items.FirstOrDefault(t => t.TagValue == tag));
            Tags.Add(new TagModel {TagValue = tag, TagCategory = Enums.TagCategoryName.Manual});
        }

        public IObservable<Unit> LoadObservable()
        {
            // StartNew runs LoadTags on a thread-pool thread; the resulting observable completes
            // on the main scheduler.
            return Observable.StartAsync(() => Task.Factory.StartNew(LoadTags), RxApp.MainThreadScheduler);
        }

        public void LoadTags()
        {
            try
            {
                var manualTags = _sailPlayUserService.GetCategoryTags(Enums.TagCategoryName.Manual).ToList();
                // A non-empty card takes precedence, and the phone is used only when the card is
                // null or empty.
                if (string.IsNullOrEmpty(_card))
                {
                    _userTags = _sailPlayUserService.GetTagsByPhone(_phone, manualTags).ToList();
                    Dispatcher.Invoke(() => UserTags.AddRange(_userTags));
                }
                else
                {
                    _userTags = _sailPlayUserService.GetTags(_card, manualTags).ToList();
                    Dispatcher.Invoke(() => UserTags.AddRange(_userTags));
                }

                // Removes the guest's tags from manualTags using TagModel equality, so what
                // remains fills the available list.
                manualTags.RemoveMany(UserTags.Items.ToList());
                Dispatcher.Invoke(() => Tags.AddRange(manualTags));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        public void Close()
        {
            try
            {
                // Disposing ends the subscriptions that log command exceptions.
                _disposables?.Dispose();
                Dispatcher.Invoke(CloseView);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        public IObservable<Unit> CloseObservable()
        {
            return Observable.StartAsync(() => Task.Factory.StartNew(Close), RxApp.MainThreadScheduler);
        }

        public void Save()
        {
            try
            {
                // Both diffs match on TagValue only, so a loaded {A, B} edited to {B, C} yields
                // new [C] and removed [A].
                var newUserTags = UserTags.Items.Where(userTag => !_userTags.Any(existingTag => existingTag.TagValue == userTag.TagValue))
                    .ToList();
                var removedUserTags = _userTags.Where(existingTag => !UserTags.Items.Any(userTag => userTag.TagValue == existingTag.TagValue))
                    .ToList();
                // With nothing changed, the service and onApply are skipped and the view just
                // closes.
                if (!newUserTags.Any() && !removedUserTags.Any())
                {
                    Dispatcher.Invoke(CloseViewWithoutChanges);
                    return;
                }
                
                if (newUserTags.Any())
                    _sailPlayUserService.AddTagsToUser(newUserTags.Select(x => x.TagValue).ToList(), _phone, _card);
                if (removedUserTags.Any())
                    _sailPlayUserService.RemoveTagsFromUser(removedUserTags.Select(x => x.TagValue).ToList(), _phone, _card);
                // Reached only after both service calls return without throwing, so onApply runs
                // only once the changes have been sent.
                _disposables?.Dispose();
                Dispatcher.Invoke(CloseWithChanges);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
                // The view is not closed here, so the user stays on the screen after the error
                // popup.
                ViewManager.ShowErrorPopup("Не удалось сохранить теги гостя.");
            }
        }

        public IObservable<Unit> SaveObservable()
        {
            return Observable.StartAsync(() => Task.Factory.StartNew(Save), RxApp.MainThreadScheduler);
        }

        private void CloseView()
        {
            (HostScreen as AppRouterScreen)?.View.Close();
        }

        private void CloseViewWithoutChanges()
        {
            (HostScreen as AppRouterScreen)?.View.Close();
        }

        private void CloseWithChanges()
        {
            // onApply receives a copy of the full current tag list, not only the added or removed
            // values.
            _onApply(UserTags.Items.ToList());
            (HostScreen as AppRouterScreen)?.View.Close();
        }
    }
}
