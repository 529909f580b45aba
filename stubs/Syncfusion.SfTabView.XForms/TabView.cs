// Stand-in for Syncfusion.SfTabView.XForms (Syncfusion.XForms.TabView): SfTabView as a plain
// Xamarin.Forms layout of its SfTabItems that shows the selected one; the tab strip would be a
// renderer's.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public enum TabWidthMode
    {
        Default
    }

    public enum OverflowMode
    {
        Scroll
    }

    public enum TabDisplayMode
    {
        Text
    }

    public enum TabHeaderPosition
    {
        Top,
        Bottom
    }

    public enum SelectionIndicatorPosition
    {
        Top
    }

    /// <summary>
    /// The items share one cell; only the one at SelectedIndex is visible. Selecting another
    /// (as a tap on its tab would) raises SelectionChanged.
    /// </summary>
    public class SfTabView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0,
            propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((int)n));

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// SelectionIndicatorSettings through EnableSwiping are only stored. No tab strip is drawn,
        /// and swiping does not change SelectedIndex, as it does in Syncfusion when EnableSwiping
        /// is on.
        /// </summary>
        public SelectionIndicatorSettings SelectionIndicatorSettings { get; set; }

        public TabWidthMode TabWidthMode { get; set; }

        public OverflowMode OverflowMode { get; set; }

        public TabDisplayMode DisplayMode { get; set; }

        public TabHeaderPosition TabHeaderPosition { get; set; }

        public bool IsScrollButtonEnabled { get; set; }

        public int VisibleHeaderCount { get; set; }

        public bool EnableSwiping { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
            view.IsVisible = Children.IndexOf(view) == SelectedIndex;
        }

        private void OnSelectedIndexChanged(int index)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].IsVisible = i == index;
            }
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(index));
        }
    }

    /// <summary>A tab: its HeaderContent and Content are its children.</summary>
    public class SfTabItem : StackLayout
    {
        private View _HeaderContent;

        private View _Content;

        public string Title { get; set; }

        public FontAttributes TitleFontAttributes { get; set; }

        public Color TitleFontColor { get; set; }

        public Color SelectionColor { get; set; }

        /// <summary>
        /// HeaderContent is stacked above Content inside the item itself, whereas Syncfusion shows
        /// it in the tab strip and only Content in the body.
        /// </summary>
        public View HeaderContent
        {
            get => _HeaderContent;
            set => _HeaderContent = Replace(_HeaderContent, value);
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

    public class SelectionIndicatorSettings
    {
        public double StrokeThickness { get; set; }

        public Color Color { get; set; }

        public SelectionIndicatorPosition Position { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int index)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
