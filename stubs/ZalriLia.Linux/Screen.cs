// Plain stand-in for the phone's renderer: it shows the page on top as text (its type, then the
// texts of its labels, entries and buttons, and the icons that take a tap) whenever that changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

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

        /// <summary>
        /// Every element under a page, in the order of its layout; with a page's title view (shown in the navigation bar)
        /// and an open swipe view's items, and a collection view's cells.
        /// </summary>
        public static IEnumerable<Element> Elements(Element root)
        {
            yield return root;
            var children = ((IElementController)root).LogicalChildren.Concat(Cells(root)).ToList();
            if (root is Page page && NavigationPage.GetTitleView(page) is View title)
                children.Insert(0, title);
            if (root is SwipeView swipe && ((ISwipeViewController)swipe).IsOpen)
                children.AddRange(swipe.RightItems.OfType<Element>());
            foreach (var child in children)
                foreach (var element in Elements(child))
                    yield return element;
        }

        private static readonly ConditionalWeakTable<object, View> _Cells = new ConditionalWeakTable<object, View>();

        /// <summary>What a renderer draws for a collection or list view: a cell of its item template for each item.</summary>
        private static IEnumerable<Element> Cells(Element root) => root switch
        {
            CollectionView list when list.ItemsSource != null => list.ItemsSource.Cast<object>().Select(item => _Cells.GetValue(item, i => new ContentView { Content = (View)list.ItemTemplate.CreateContent(), BindingContext = i })),
            ListView list => list.TemplatedItems,
            _ => Enumerable.Empty<Element>()
        };

        /// <summary>Shown: visible, and so is everything it lies in.</summary>
        private static bool Shown(Element element) => element == null || (!(element is VisualElement visual) || visual.IsVisible) && Shown(element.Parent);

        public static string Describe(Page page)
        {
            var text = new StringBuilder($"== {page.GetType().Name}");
            foreach (var element in Elements(page))
            {
                if (!Shown(element))
                    continue;
                switch (element)
                {
                    case Label label when !string.IsNullOrWhiteSpace(label.Text):
                        text.Append($"\n  {label.Text}");
                        break;
                    case InputView entry:
                        text.Append($"\n  [{entry.Text ?? entry.Placeholder}]");
                        break;
                    case SfMaskedEdit masked:
                        text.Append($"\n  [{masked.Value ?? (masked.Parent as Syncfusion.XForms.TextInputLayout.SfTextInputLayout)?.Hint}]");
                        break;
                    case SfComboBox combo:
                        text.Append($"\n  {{{combo.Text ?? combo.SelectedItem}}}");
                        break;
                    case App.Svg.SvgImage icon when icon.Source != null && Tappable(icon) != null:
                        text.Append($"\n  (icon {icon.Source.Split('.').Reverse().ElementAt(1)})");
                        break;
                    case Syncfusion.XForms.AvatarView.SfAvatarView avatar:
                        text.Append($"\n  {{{(avatar.ImageSource as FileImageSource)?.File ?? avatar.ImageSource?.GetType().Name}}}");
                        break;
                    case Button button:
                        text.Append($"\n  <{button.Text}>");
                        break;
                    case Picker picker:
                        text.Append($"\n  {{{picker.SelectedItem}}}");
                        break;
                    case Map map:
                        text.Append($"\n  ({map.MapType} map: {string.Join(", ", map.Pins.Select(p => $"{p.Label} {p.Position.Latitude}/{p.Position.Longitude}"))})");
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

        private static List<VisualElement> Visible() => Elements(Top).OfType<VisualElement>().Where(Shown).ToList();

        /// <summary>The n-th (from 1) of the top page's visible entries, search boxes and masked edits, in their on-screen order.</summary>
        private static VisualElement Input(int n) => Visible().Where(v => v is InputView || v is SfMaskedEdit).ElementAt(n - 1);

        /// <summary>Types into the n-th (from 1) entry, search box or masked edit.</summary>
        public static void Enter(int n, string text)
        {
            var input = Input(n);
            if (input is SfMaskedEdit masked)
                masked.Value = text;
            else
                ((InputView)input).Text = text;
        }

        /// <summary>Focus goes into the n-th (from 1) entry and leaves it, as the user taps in and away.</summary>
        public static void Leave(int n)
        {
            var entry = (IVisualElementController)Input(n);
            entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            entry.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        /// <summary>Presses and releases the visible button with that text ("": the first one without a text).</summary>
        public static void Click(string text)
        {
            var button = (IButtonController)Visible().OfType<Button>().First(b => (b.Text ?? "") == text);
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

        /// <summary>Chooses that item in the visible picker or combo box (by the text it shows of its items) that lists it.</summary>
        public static void Pick(string item)
        {
            if (Visible().OfType<Picker>().FirstOrDefault(p => p.Items.Contains(item)) is Picker picker)
            {
                picker.SelectedItem = item;
                return;
            }
            string Shows(SfComboBox combo, object i) => (combo.DisplayMemberPath == null ? i : i.GetType().GetProperty(combo.DisplayMemberPath).GetValue(i))?.ToString();
            var box = Visible().OfType<SfComboBox>().First(c => c.DataSource?.Cast<object>().Any(i => Shows(c, i) == item) == true);
            box.SelectedItem = box.DataSource.Cast<object>().First(i => Shows(box, i) == item);
        }

        /// <summary>The nearest element up its tree that takes a tap, if any.</summary>
        private static View Tappable(Element shown)
        {
            for (var target = shown; target != null; target = target.Parent)
                if (target is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return view;
            return null;
        }

        /// <summary>
        /// Taps what shows that text (a label, a button, or an icon or avatar whose file contains it), on the
        /// nearest element up its tree that takes a tap.
        /// </summary>
        public static void Tap(string text)
        {
            Element shown = Visible().First(e => e is Label label && label.Text == text || e is Button button && button.Text == text
                || e is App.Svg.SvgImage icon && icon.Source?.Contains(text) == true
                || e is Syncfusion.XForms.AvatarView.SfAvatarView avatar && (avatar.ImageSource as FileImageSource)?.File.Contains(text) == true);
            if (Tappable(shown) is View view)
            {
                // A disabled view takes no tap.
                if (view.IsEnabled)
                    view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
                return;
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

        /// <summary>Swipes open the row that shows that text, as a finger swiping it to the left.</summary>
        public static void Swipe(string text)
        {
            Element row = Visible().First(e => e is Label label && label.Text == text);
            while (!(row is SwipeView))
                row = row.Parent;
            ((ISwipeViewController)row).SendSwipeStarted(new SwipeStartedEventArgs(SwipeDirection.Left));
            ((ISwipeViewController)row).IsOpen = true;
        }

        /// <summary>Selects the tab of that title, as a tap on its header.</summary>
        public static void Tab(string title)
        {
            var item = Elements(Top).OfType<SfTabItem>().First(i => i.Title == title && Shown(i.Parent));
            ((SfTabView)item.Parent).SelectedIndex = ((SfTabView)item.Parent).Children.IndexOf(item);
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
