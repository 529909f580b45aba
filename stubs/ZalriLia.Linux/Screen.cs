// Plain stand-in for the phone's renderer: it shows the page on top as text (its type, then the
// texts of its labels, entries and buttons) whenever that changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace ZalriLia.Linux
{
    public static class Screen
    {
        private static string _Shown;

        /// <summary>The page the user sees: popups over modals over the navigation's current page.</summary>
        public static Page Top
        {
            get
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup != null)
                    return popup;
                Page page = Application.Current?.MainPage;
                if (page?.Navigation.ModalStack.Count > 0)
                    page = page.Navigation.ModalStack.Last();
                while (true)
                {
                    switch (page)
                    {
                        case FlyoutPage flyout:
                            page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                            break;
                        case NavigationPage navigation:
                            page = navigation.CurrentPage;
                            break;
                        case TabbedPage tabbed:
                            page = tabbed.CurrentPage;
                            break;
                        default:
                            return page;
                    }
                }
            }
        }

        /// <summary>Every element under a page, in the order of its layout.</summary>
        public static IEnumerable<Element> Elements(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren.Concat(Shown(root)).ToList())
                foreach (var element in Elements(child))
                    yield return element;
        }

        public static string Describe(Page page)
        {
            var text = new StringBuilder($"== {page.GetType().Name}");
            foreach (var element in Elements(page))
            {
                if (element is VisualElement visual && !visual.IsVisible)
                    continue;
                switch (element)
                {
                    case Label label when !string.IsNullOrWhiteSpace(label.Text):
                        text.Append($"\n  {label.Text}");
                        break;
                    case Entry entry:
                        text.Append($"\n  [{entry.Text ?? entry.Placeholder}]");
                        break;
                    case Button button:
                        text.Append($"\n  <{button.Text}>");
                        break;
                    case SfSwitch toggle:
                        text.Append($"\n  ({(toggle.IsOn == true ? "on" : "off")}{(toggle.IsEnabled ? "" : ", disabled")})");
                        break;
                }
            }
            return text.ToString();
        }

        private static List<VisualElement> Visible() => Elements(Top).OfType<VisualElement>().Where(e => e.IsVisible).ToList();

        /// <summary>Types into the n-th (from 1) visible entry of the top page.</summary>
        public static void Enter(int n, string text) => Visible().OfType<Entry>().ElementAt(n - 1).Text = text;

        /// <summary>Presses the visible button with that text.</summary>
        public static void Click(string text) => ((IButtonController)Visible().OfType<Button>().First(b => b.Text == text)).SendClicked();

        /// <summary>
        /// Taps what shows that text (a label, a button, or an icon whose source contains it), on the
        /// nearest element up its tree that takes a tap.
        /// </summary>
        public static void Tap(string text)
        {
            Element target = Showing(text);
            for (; target != null; target = target.Parent)
            {
                if (target is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    // A disabled view takes no tap.
                    if (view.IsEnabled)
                        tap.SendTapped(view);
                    return;
                }
            }
            throw new InvalidOperationException($"Nothing showing \"{text}\" takes a tap.");
        }

        private static Element Showing(string text) => Visible().First(e => e is Label label && label.Text == text || e is Button button && button.Text == text
            || e is App.Svg.SvgImage icon && icon.Source?.Contains(text) == true);

        /// <summary>
        /// What a renderer shows besides the logical children: a page's title view, a list's cells and
        /// the right items of a row swiped open.
        /// </summary>
        private static IEnumerable<Element> Shown(Element root) => root switch
        {
            Page page when NavigationPage.GetTitleView(page) is View title => new[] { title },
            ListView list => list.TemplatedItems,
            SwipeView swipe when ((ISwipeViewController)swipe).IsOpen => swipe.RightItems.OfType<Element>(),
            _ => Enumerable.Empty<Element>()
        };

        /// <summary>Swipes open the row that shows that text, revealing its right items.</summary>
        public static void Swipe(string text)
        {
            var target = Showing(text);
            while (!(target is SwipeView))
                target = target.Parent;
            ((ISwipeViewController)target).SendSwipeStarted(new SwipeStartedEventArgs(SwipeDirection.Left));
            ((ISwipeViewController)target).IsOpen = true;
        }

        /// <summary>Flips the n-th (from 1) visible switch of the top page, unless it is disabled.</summary>
        public static void Toggle(int n)
        {
            var toggle = Visible().OfType<SfSwitch>().ElementAt(n - 1);
            if (toggle.IsEnabled)
                toggle.IsOn = toggle.IsOn != true;
        }

        /// <summary>Prints the top page when what it shows has changed since the last print.</summary>
        public static void Refresh()
        {
            var page = Top;
            var shown = page == null ? null : Describe(page);
            switch (UserDialogs.Instance.Current)
            {
                case PromptConfig prompt:
                    shown += $"\n  [prompt] {prompt.Title}: {prompt.Message} [{prompt.Text ?? prompt.Placeholder}] <{prompt.OkText}> <{prompt.CancelText}>";
                    break;
                case ConfirmConfig confirm:
                    shown += $"\n  [confirm] {confirm.Title}: {confirm.Message} <{confirm.OkText}> <{confirm.CancelText}>";
                    break;
            }
            if (shown != null && shown != _Shown)
            {
                _Shown = shown;
                Console.WriteLine(shown);
            }
        }
    }
}
