// Stand-in for Xamarin.Forms.Platform.Android (needs Xamarin.Android, not usable here): FormsAppCompatActivity
// hosts a Xamarin.Forms Application and plays the platform's part with nothing drawn.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Hosts the app: LoadApplication starts it; OnPause/OnResume put it to sleep and wake it.
    /// While it is loaded, every element that joins the tree is platform-enabled and gets its
    /// registered renderer; pages get Appearing/Disappearing as navigation pages and popups change, the
    /// detail (and the presented master) of a master-detail page with it, and list view rows as they show;
    /// DisplayAlert is answered with <see cref="AlertAnswer"/> and kept in <see cref="Alerts"/>.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private static readonly object _Lock = new object();
        private static Application _Application;
        private static bool _Hooked;
        private static readonly Dictionary<NavigationPage, Page> _ShownPages = new Dictionary<NavigationPage, Page>();

        private bool _Paused;

        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        /// <summary>
        /// The button the stand-in user presses in every alert: true = accept, false = cancel.
        /// An alert with no accept button always gives false.
        /// </summary>
        public static bool AlertAnswer { get; set; }

        /// <summary>
        /// Every alert shown, in order.
        /// </summary>
        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        /// <summary>
        /// Makes the application current, starts it and shows its main page.
        /// </summary>
        public void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            lock (_Lock)
            {
                _Hook();
                if (_Application != null)
                {
                    _Application.DescendantAdded -= _OnDescendantAdded;
                    _Application.DescendantRemoved -= _OnDescendantRemoved;
                    _Application.PropertyChanging -= _OnApplicationPropertyChanging;
                    _Application.PropertyChanged -= _OnApplicationPropertyChanged;
                }

                _Application = application;
                Application.Current = application;
                application.DescendantAdded += _OnDescendantAdded;
                application.DescendantRemoved += _OnDescendantRemoved;
                application.PropertyChanging += _OnApplicationPropertyChanging;
                application.PropertyChanged += _OnApplicationPropertyChanged;
                _JoinTree(application);
            }

            application.SendStart();
            application.MainPage?.SendAppearing();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _Paused = true;
            _Application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_Paused)
            {
                _Paused = false;
                _Application?.SendResume();
            }
        }

        #region The platform's part

        private static void _Hook()
        {
            if (_Hooked)
            {
                return;
            }

            _Hooked = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(_Lock, Page.AlertSignalName, _OnAlert);
            PopupNavigation.Instance.Pushed += _OnPopupPushed;
            PopupNavigation.Instance.Popped += _OnPopupPopped;
        }

        private static void _OnAlert(Page sender, AlertArguments arguments)
        {
            var buttons = arguments.Accept == null ? arguments.Cancel : arguments.Accept + "/" + arguments.Cancel;
            Console.WriteLine("ALERT: " + arguments.Title + " | " + arguments.Message + " | " + buttons);
            lock (Alerts)
            {
                Alerts.Add(arguments);
            }

            arguments.SetResult(arguments.Accept != null && AlertAnswer);
        }

        private static void _OnPopupPushed(object sender, PopupNavigationEventArgs e)
        {
            _JoinTree(e.Page);
            e.Page.SendAppearing();
        }

        private static void _OnPopupPopped(object sender, PopupNavigationEventArgs e)
        {
            e.Page.SendDisappearing();
            _LeaveTree(e.Page);
        }

        private static void _OnDescendantAdded(object sender, ElementEventArgs e)
        {
            _Join(e.Element);
        }

        private static void _OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            _Leave(e.Element);
        }

        private static void _OnApplicationPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                ((Application)sender).MainPage?.SendDisappearing();
            }
        }

        private static void _OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A main page set later is not announced as a descendant, so it joins here.
            if (e.PropertyName == nameof(Application.MainPage) && ((Application)sender).MainPage is Page page)
            {
                _JoinTree(page);
                page.SendAppearing();
            }
        }

        private static IEnumerable<Element> _Tree(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
            {
                foreach (var element in _Tree(child))
                {
                    yield return element;
                }
            }
        }

        private static void _JoinTree(Element root)
        {
            foreach (var element in _Tree(root))
            {
                _Join(element);
            }
        }

        private static void _LeaveTree(Element root)
        {
            foreach (var element in _Tree(root))
            {
                _Leave(element);
            }
        }

        /// <summary>
        /// An element joins: it is platform-enabled, a navigation or master-detail page is watched, a
        /// list view shows its rows, and an element with a registered renderer gets one.
        /// </summary>
        private static void _Join(Element element)
        {
            if (!(element is VisualElement visual))
            {
                return;
            }

            visual.IsPlatformEnabled = true;

            if (element is FlyoutPage flyout)
            {
                _WatchFlyout(flyout, false);
                _WatchFlyout(flyout, true);
            }

            if (element is ListView list)
            {
                list.TemplatedItems.CollectionChanged -= _OnRowsChanged;
                list.TemplatedItems.CollectionChanged += _OnRowsChanged;
                _ShowRows(list, true);
            }

            if (element is NavigationPage navigation)
            {
                lock (_ShownPages)
                {
                    if (!_ShownPages.ContainsKey(navigation))
                    {
                        _ShownPages[navigation] = navigation.CurrentPage;
                        navigation.Pushed += _OnNavigated;
                        navigation.Popped += _OnNavigated;
                        navigation.PoppedToRoot += _OnNavigated;
                    }
                }
            }

            if (Platform.GetRenderer(visual) != null)
            {
                return;
            }

            var rendererType = Registrar.Registered.GetHandlerTypeForObject(visual);
            if (rendererType == null || !typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
            {
                return;
            }

            var renderer = (IVisualElementRenderer)(rendererType.GetConstructor(new[] { typeof(global::Android.Content.Context) }) != null
                ? Activator.CreateInstance(rendererType, Forms.Context)
                : Activator.CreateInstance(rendererType, true));
            Platform.SetRenderer(visual, renderer);
            renderer.SetElement(visual);
        }

        private static void _Leave(Element element)
        {
            if (element is FlyoutPage flyout)
            {
                _WatchFlyout(flyout, false);
            }

            if (element is ListView list)
            {
                list.TemplatedItems.CollectionChanged -= _OnRowsChanged;
                _ShowRows(list, false);
            }

            if (element is NavigationPage navigation)
            {
                lock (_ShownPages)
                {
                    if (_ShownPages.Remove(navigation))
                    {
                        navigation.Pushed -= _OnNavigated;
                        navigation.Popped -= _OnNavigated;
                        navigation.PoppedToRoot -= _OnNavigated;
                    }
                }
            }

            if (element is VisualElement visual && Platform.GetRenderer(visual) is IVisualElementRenderer renderer)
            {
                Platform.SetRenderer(visual, null);
                renderer.Dispose();
            }
        }

        /// <summary>
        /// After a push or pop the page that was on top disappears and the new top appears, when
        /// the navigation page itself is on screen.
        /// </summary>
        private static void _OnNavigated(object sender, NavigationEventArgs e)
        {
            var navigation = (NavigationPage)sender;
            Page previous;
            var current = navigation.CurrentPage;
            lock (_ShownPages)
            {
                _ShownPages.TryGetValue(navigation, out previous);
                _ShownPages[navigation] = current;
            }

            if (previous == current || !_IsShown(navigation))
            {
                return;
            }

            previous?.SendDisappearing();
            current?.SendAppearing();
        }

        private static void _WatchFlyout(FlyoutPage flyout, bool watch)
        {
            if (watch)
            {
                flyout.Appearing += _OnFlyoutAppearing;
                flyout.Disappearing += _OnFlyoutDisappearing;
                flyout.PropertyChanged += _OnFlyoutPropertyChanged;
            }
            else
            {
                flyout.Appearing -= _OnFlyoutAppearing;
                flyout.Disappearing -= _OnFlyoutDisappearing;
                flyout.PropertyChanged -= _OnFlyoutPropertyChanged;
            }
        }

        /// <summary>
        /// A master-detail page on screen shows its detail, and its master while it is presented.
        /// </summary>
        private static void _OnFlyoutAppearing(object sender, EventArgs e)
        {
            var flyout = (FlyoutPage)sender;
            flyout.Detail?.SendAppearing();
            if (flyout.IsPresented)
            {
                flyout.Flyout?.SendAppearing();
            }
        }

        private static void _OnFlyoutDisappearing(object sender, EventArgs e)
        {
            var flyout = (FlyoutPage)sender;
            flyout.Flyout?.SendDisappearing();
            flyout.Detail?.SendDisappearing();
        }

        private static void _OnFlyoutPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var flyout = (FlyoutPage)sender;
            if (e.PropertyName == FlyoutPage.IsPresentedProperty.PropertyName && _IsShown(flyout))
            {
                if (flyout.IsPresented)
                {
                    flyout.Flyout?.SendAppearing();
                }
                else
                {
                    flyout.Flyout?.SendDisappearing();
                }
            }
        }

        /// <summary>
        /// Sends Appearing (or Disappearing) to every row of a list view: the cells, or with grouping
        /// each group's header and cells.
        /// </summary>
        private static void _ShowRows(ListView list, bool appear)
        {
            ITemplatedItemsList<Cell> rows = list.TemplatedItems;
            var cells = list.IsGroupingEnabled
                ? Enumerable.Range(0, rows.Count).Select(i => rows.GetGroup(i)).SelectMany(g => new[] { g.HeaderContent }.Concat(g))
                : rows;
            foreach (var cell in cells.Where(c => c != null).ToList())
            {
                if (appear)
                {
                    cell.SendAppearing();
                }
                else
                {
                    cell.SendDisappearing();
                }
            }
        }

        /// <summary>
        /// Rows added to a list view that is shown appear.
        /// </summary>
        private static void _OnRowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var cell in e.NewItems?.OfType<Cell>().ToList() ?? new List<Cell>())
            {
                cell.SendAppearing();
            }
        }

        private static bool _IsShown(Page page)
        {
            if (page is PopupPage)
            {
                return PopupNavigation.Instance.PopupStack.Contains(page);
            }

            switch (page.Parent)
            {
                case Application application:
                    return application.MainPage == page;
                case NavigationPage navigation:
                    return navigation.CurrentPage == page && _IsShown(navigation);
                case FlyoutPage flyout:
                    return (flyout.Detail == page || flyout.Flyout == page) && _IsShown(flyout);
                default:
                    return false;
            }
        }

        #endregion
    }
}
