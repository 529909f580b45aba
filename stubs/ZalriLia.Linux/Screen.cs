// Plain stand-in for the phone's renderer: it shows the page on top as text (its type, then the
// texts of its labels, entries and buttons) whenever that changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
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

        /// <summary>Every element under a page, in the order of its layout; nothing under a hidden one.</summary>
        public static IEnumerable<Element> Elements(Element root)
        {
            if (root is VisualElement hidden && !hidden.IsVisible)
                yield break;
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren.Concat(Cells(root)).ToList())
                foreach (var element in Elements(child))
                    yield return element;
        }

        private static readonly ConditionalWeakTable<object, View> _Cells = new ConditionalWeakTable<object, View>();

        /// <summary>What a renderer draws for a collection view: a cell of its item template for each item.</summary>
        private static IEnumerable<Element> Cells(Element root) => root is CollectionView list && list.ItemsSource != null
            ? list.ItemsSource.Cast<object>().Select(item => _Cells.GetValue(item, i => new ContentView { Content = (View)list.ItemTemplate.CreateContent(), BindingContext = i }))
            : Enumerable.Empty<Element>();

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
                    case SfPicker wheels when wheels.IsOpen:
                        text.Append($"\n  [wheels] {wheels.HeaderText}: {string.Join("|", (IEnumerable<object>)wheels.SelectedItem ?? new object[0])}");
                        break;
                    case SfTabView tabs:
                        text.Append($"\n  | {string.Join(" | ", tabs.Children.OfType<SfTabItem>().Select(i => i.Title))} |");
                        break;
                }
            }
            return text.ToString();
        }

        private static List<VisualElement> Visible() => Elements(Top).OfType<VisualElement>().Where(e => e.IsVisible).ToList();

        /// <summary>Types into the n-th (from 1) visible entry of the top page.</summary>
        public static void Enter(int n, string text) => Visible().OfType<Entry>().ElementAt(n - 1).Text = text;

        /// <summary>Presses and releases the visible button with that text.</summary>
        public static void Click(string text)
        {
            var button = (IButtonController)Visible().OfType<Button>().First(b => b.Text == text);
            button.SendPressed();
            button.SendReleased();
            button.SendClicked();
        }

        /// <summary>Flips the n-th (from 1) visible switch of the top page, unless it is disabled.</summary>
        public static void Toggle(int n)
        {
            var toggle = Visible().OfType<SfSwitch>().ElementAt(n - 1);
            if (toggle.IsEnabled)
                toggle.IsOn = toggle.IsOn != true;
        }

        /// <summary>Turns the open picker's wheels to these items (one per column, split by |) and presses OK.</summary>
        public static void Wheels(string items)
        {
            var wheels = Visible().OfType<SfPicker>().First(p => p.IsOpen);
            wheels.SelectedItem = new System.Collections.ObjectModel.Collection<object>(items.Split('|'));
            wheels.ClickOk();
        }

        /// <summary>Selects the tab with that title, as a tap on it in the tab strip does.</summary>
        public static void Tab(string title)
        {
            var tabs = Visible().OfType<SfTabView>().First(t => t.Children.OfType<SfTabItem>().Any(i => i.Title == title));
            tabs.SelectedIndex = tabs.Children.IndexOf(tabs.Children.OfType<SfTabItem>().First(i => i.Title == title));
        }

        /// <summary>
        /// Taps what shows that text (a label, a button, or an icon whose source contains it), on the
        /// nearest element up its tree that takes a tap.
        /// </summary>
        public static void Tap(string text)
        {
            Element shown = Visible().First(e => e is Label label && label.Text == text || e is Button button && button.Text == text
                || e is App.Svg.SvgImage icon && icon.Source?.Contains(text) == true);
            for (var target = shown; target != null; target = target.Parent)
            {
                if (target is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return;
                }
            }
            // Else the view drawn over it there that takes a tap, as a phone's hit test finds it.
            var at = OnPage((VisualElement)shown).Center;
            if (Visible().OfType<View>().LastOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && OnPage(v).Contains(at)) is View over)
            {
                over.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(over);
                return;
            }
            throw new InvalidOperationException($"Nothing showing \"{text}\" takes a tap.");
        }

        /// <summary>An element's bounds on its page.</summary>
        private static Rectangle OnPage(VisualElement element)
        {
            var bounds = element.Bounds;
            for (var parent = element.Parent as VisualElement; parent != null && !(parent is Page); parent = parent.Parent as VisualElement)
                bounds = bounds.Offset(parent.X, parent.Y);
            return bounds;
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
