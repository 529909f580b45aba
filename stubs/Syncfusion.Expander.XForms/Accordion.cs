// Stand-in for Syncfusion.Expander.XForms (Syncfusion.XForms.Accordion): SfAccordion as a plain
// Xamarin.Forms layout of AccordionItems (so BindableLayout can fill it), each item a layout of
// its header and content; expanding and collapsing raise the accordion's events.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Accordion
{
    public enum ExpandMode
    {
        Multiple,
        SingleOrNone
    }

    public enum DynamicSizeMode
    {
        Header
    }

    public enum AutoScrollPosition
    {
        Top
    }

    public enum AnimationEasing
    {
        None
    }

    /// <summary>
    /// An item that expands raises Expanding and, unless ExpandMode is Multiple, collapses the
    /// others; an item that collapses raises Collapsed.
    /// </summary>
    public class SfAccordion : StackLayout
    {
        public IList<AccordionItem> Items => Children.OfType<AccordionItem>().ToList();

        public ExpandMode ExpandMode { get; set; }

        public DynamicSizeMode DynamicSizeMode { get; set; }

        public AutoScrollPosition AutoScrollPosition { get; set; }

        public AnimationEasing AnimationEasing { get; set; }

        public double AnimationDuration { get; set; }

        public double ItemSpacing
        {
            get => Spacing;
            set => Spacing = value;
        }

        public event EventHandler<ExpandingAndCollapsingEventArgs> Expanding;

        public event EventHandler<ExpandedAndCollapsedEventArgs> Collapsed;

        internal void OnItemExpandedChanged(AccordionItem item, bool expanded)
        {
            var items = Items;
            if (!expanded)
            {
                Collapsed?.Invoke(this, new ExpandedAndCollapsedEventArgs(items.IndexOf(item)));
                return;
            }
            Expanding?.Invoke(this, new ExpandingAndCollapsingEventArgs(items.IndexOf(item)));
            if (ExpandMode != ExpandMode.Multiple)
            {
                foreach (var other in items.Where(i => i != item))
                {
                    other.IsExpanded = false;
                }
            }
        }
    }

    /// <summary>IsExpanded binds two-way; Header and Content are the item's children.</summary>
    public class AccordionItem : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(AccordionItem), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((b as Element).Parent as SfAccordion)?.OnItemExpandedChanged((AccordionItem)b, (bool)n));

        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(AccordionItem), Color.Default);

        private View _Header;

        private View _Content;

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public Color HeaderBackgroundColor { get; set; }

        /// <summary>A tap on the header expands or collapses the item.</summary>
        public View Header
        {
            get => _Header;
            set
            {
                _Header = Replace(_Header, value);
                value?.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) });
            }
        }

        public View Content
        {
            get => _Content;
            set => _Content = Replace(_Content, value);
        }

        private View Replace(View old, View view)
        {
            if (old != null)
            {
                Children.Remove(old);
            }
            if (view != null)
            {
                Children.Add(view);
            }
            return view;
        }
    }

    public class ExpandingAndCollapsingEventArgs : EventArgs
    {
        public ExpandingAndCollapsingEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }

    public class ExpandedAndCollapsedEventArgs : EventArgs
    {
        public ExpandedAndCollapsedEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}

namespace Syncfusion.XForms.Expander
{
    /// <summary>
    /// Not used: DevicesListView.xaml.cs imports this namespace, and a namespace exists only
    /// while it holds a type.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
