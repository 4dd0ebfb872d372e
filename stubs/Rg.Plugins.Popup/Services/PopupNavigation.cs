// Stand-in for Rg.Plugins.Popup (not served on NuGet here): the popup stack and its navigation.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Shows and hides popups over the app's main page.
    /// </summary>
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushed;

        event EventHandler<PopupNavigationEventArgs> Popped;

        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }

    /// <summary>
    /// Entry point to the popup navigation.
    /// </summary>
    public static class PopupNavigation
    {
        private static readonly IPopupNavigation _Instance = new PopupNavigationImpl();

        public static IPopupNavigation Instance
        {
            get { return _Instance; }
        }
    }

    /// <summary>
    /// A real stack of popups. A shown popup is parented to the main page, as on a device, so it
    /// joins the app's element tree; the platform listens to Pushed/Popped to send Appearing and
    /// Disappearing.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly object _Lock = new object();
        private readonly List<PopupPage> _PopupStack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_Lock)
                {
                    return _PopupStack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            lock (_Lock)
            {
                if (_PopupStack.Contains(page))
                {
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                }

                _PopupStack.Add(page);
            }

            page.Parent = Application.Current?.MainPage;
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            // The task is already complete when it is returned, and animate only reaches the event
            // arguments; the library's PushAsync instead hands the page to the platform and, when
            // animate is true, waits for its show animation before completing.
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_Lock)
            {
                if (_PopupStack.Count == 0)
                {
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                }

                page = _PopupStack[_PopupStack.Count - 1];
            }

            return RemovePageAsync(page, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (PopupStack.Count == 0)
            {
                throw new IndexOutOfRangeException("No Page in PopupStack");
            }

            foreach (var page in PopupStack)
            {
                await RemovePageAsync(page, animate);
            }
        }

        private Task RemovePageAsync(PopupPage page, bool animate)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            lock (_Lock)
            {
                if (!_PopupStack.Remove(page))
                {
                    throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                }
            }

            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
