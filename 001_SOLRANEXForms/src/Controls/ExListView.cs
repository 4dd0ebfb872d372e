/*
 * Extends ListView with bindable properties that forward to built-in members: IsLoading to
 * IsRefreshing, LoadingIndicatorColor to RefreshControlColor, and ItemTappedCommand run from
 * ItemTapped. For the empty state it watches ItemsSource. When a new source is set, the
 * CollectionChanged handler moves to that source if it raises change events. Each check sets
 * Header to EmptyContent while the source has no items, and to null otherwise.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SOLRANEX.Forms.Controls
{
    /// <summary>
    /// ListView that runs ItemTappedCommand with the tapped item, shows the refresh indicator in
    /// LoadingIndicatorColor while IsLoading, and shows EmptyContent as its header while it has no
    /// items.
    /// </summary>
    public class ExListView : ListView
    {
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(
                nameof(ItemTappedCommand),
                typeof(ICommand),
                typeof(ExListView));

        /// <summary>
        /// The copy goes one way: IsRefreshing changed elsewhere, such as by pull to refresh, does
        /// not change IsLoading.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(
                nameof(IsLoading),
                typeof(bool),
                typeof(ExListView),
                false,
                propertyChanged: (bindable, oldValue, newValue) => ((ExListView)bindable).IsRefreshing = (bool)newValue);

        public static readonly BindableProperty LoadingIndicatorColorProperty = BindableProperty.Create(
                nameof(LoadingIndicatorColor),
                typeof(Color),
                typeof(ExListView),
                Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((ExListView)bindable).RefreshControlColor = (Color)newValue);

        public static readonly BindableProperty EmptyContentProperty = BindableProperty.Create(
                nameof(EmptyContent),
                typeof(object),
                typeof(ExListView),
                propertyChanged: (bindable, oldValue, newValue) => ((ExListView)bindable)._UpdateEmptyContent());

        /// <summary>
        /// The source currently watched, kept so its handler can be removed when ItemsSource is
        /// replaced.
        /// </summary>
        private INotifyCollectionChanged _ObservedItems;

        /// <summary>
        /// The only constructor takes a caching strategy and passes it to the base ListView.
        /// </summary>
        public ExListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            ItemTapped += _OnItemTapped;
        }

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public Color LoadingIndicatorColor
        {
            get { return (Color)GetValue(LoadingIndicatorColorProperty); }
            set { SetValue(LoadingIndicatorColorProperty, value); }
        }

        /// <summary>
        /// A view or a text shown while the list has no items.
        /// </summary>
        public object EmptyContent
        {
            get { return GetValue(EmptyContentProperty); }
            set { SetValue(EmptyContentProperty, value); }
        }

        /// <summary>
        /// A new items source is watched for changes, so EmptyContent follows its count.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == ItemsSourceProperty.PropertyName)
            {
                // Unsubscribing the previous source stops a replaced collection from changing this
                // list's header.
                if (_ObservedItems != null)
                    _ObservedItems.CollectionChanged -= _OnItemsChanged;
                _ObservedItems = ItemsSource as INotifyCollectionChanged;
                // A source without change notifications, such as a plain List, is checked only
                // when it is assigned.
                if (_ObservedItems != null)
                    _ObservedItems.CollectionChanged += _OnItemsChanged;
                _UpdateEmptyContent();
            }
        }

        private void _OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _UpdateEmptyContent();
        }

        private void _UpdateEmptyContent()
        {
            // Any stops at the first item, so a large source is not walked in full. Example:
            // removing the last item of an ObservableCollection raises CollectionChanged, isEmpty
            // becomes true, and the header shows EmptyContent.
            var isEmpty = ItemsSource == null || !ItemsSource.Cast<object>().Any();
            // Header is used only for the empty state: whenever the source has items it is set to
            // null.
            Header = isEmpty ? EmptyContent : null;
        }

        private void _OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The command is read once so that CanExecute and Execute run on the same instance
            // with the tapped item.
            var command = ItemTappedCommand;
            if (command != null && command.CanExecute(e.Item))
                command.Execute(e.Item);
        }
    }
}
