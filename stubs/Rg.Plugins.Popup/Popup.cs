// Stand-in for Rg.Plugins.Popup: PopupPage and PopupNavigation.Instance, a real stack of the
// popups shown over the current page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>The user's tap outside the popup: pops it if OnBackgroundClicked allows.</summary>
        public async Task SendBackgroundClick()
        {
            if (OnBackgroundClicked() && Services.PopupNavigation.Instance.PopupStack.LastOrDefault() == this)
            {
                await Services.PopupNavigation.Instance.PopAsync();
            }
        }

        /// <summary>Returns whether a tap outside closes the popup.</summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>The popups shown, the topmost last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new Stack();

        /// <summary>
        /// A pushed page belongs to the application and appears; a popped one disappears and is
        /// let go.
        /// </summary>
        private class Stack : IPopupNavigation
        {
            private readonly List<PopupPage> _Pages = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack
            {
                get
                {
                    lock (_Pages)
                    {
                        return _Pages.ToList();
                    }
                }
            }

            /// <summary>
            /// Pushing a page that is already shown adds it a second time in this stub, whereas
            /// Rg.Plugins.Popup throws. The animate argument is ignored here and by PopAsync and
            /// PopAllAsync, where the library animates when it is true.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                lock (_Pages)
                {
                    _Pages.Add(page);
                }
                page.Parent = Application.Current;
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage page;
                lock (_Pages)
                {
                    if (_Pages.Count == 0)
                    {
                        return Task.FromException(new InvalidOperationException("No popup is shown."));
                    }
                    page = _Pages[_Pages.Count - 1];
                    _Pages.RemoveAt(_Pages.Count - 1);
                }
                Remove(page);
                return Task.CompletedTask;
            }

            public Task PopAllAsync(bool animate = true)
            {
                List<PopupPage> pages;
                lock (_Pages)
                {
                    pages = Enumerable.Reverse(_Pages).ToList();
                    _Pages.Clear();
                }
                pages.ForEach(Remove);
                return Task.CompletedTask;
            }

            private static void Remove(PopupPage page)
            {
                page.SendDisappearing();
                page.Parent = null;
            }
        }
    }
}
