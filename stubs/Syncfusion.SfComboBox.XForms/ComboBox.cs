// Stand-in for Syncfusion.SfComboBox.XForms (Syncfusion.XForms.ComboBox): SfComboBox as a plain
// Xamarin.Forms view that holds its items and selection; its drop-down would be a renderer's.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum MultiSelectMode
    {
        None,
        Delimiter
    }

    /// <summary>
    /// SelectedItem binds two-way; a change raises SelectionChanged and shows the item's
    /// DisplayMemberPath value as Text, and so does the first drawing for the item bound before.
    /// Closing the drop-down (IsDropDownOpen) raises DropDownClosed.
    /// </summary>
    public class SfComboBox : View
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnSelectedItemChanged(n));

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfComboBox));

        public static readonly BindableProperty IsDropDownOpenProperty = BindableProperty.Create(nameof(IsDropDownOpen), typeof(bool), typeof(SfComboBox), false,
            propertyChanged: (b, o, n) => ((SfComboBox)b).OnDropDownChanged((bool)n));

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfComboBox), Color.Default);

        public static readonly BindableProperty TextSizeProperty = BindableProperty.Create(nameof(TextSize), typeof(double), typeof(SfComboBox), -1d);

        public static readonly BindableProperty DropDownTextSizeProperty = BindableProperty.Create(nameof(DropDownTextSize), typeof(double), typeof(SfComboBox), -1d);

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double TextSize
        {
            get => (double)GetValue(TextSizeProperty);
            set => SetValue(TextSizeProperty, value);
        }

        public double DropDownTextSize
        {
            get => (double)GetValue(DropDownTextSizeProperty);
            set => SetValue(DropDownTextSizeProperty, value);
        }

        /// <summary>The position of SelectedItem in DataSource, -1 when nothing is selected.</summary>
        public int SelectedIndex => DataSource?.Cast<object>().ToList().IndexOf(SelectedItem) ?? -1;

        /// <summary>VisualElement.IsFocused has no public setter; the app sets this one.</summary>
        public new bool IsFocused { get; set; }

        public string DisplayMemberPath { get; set; }

        public string NoResultsFoundText { get; set; }

        public MultiSelectMode MultiSelectMode { get; set; }

        public bool AllowFiltering { get; set; }

        public bool IsEditableMode { get; set; }

        public bool ShowBorder { get; set; } = true;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler DropDownClosed;

        private bool _Drawn;

        /// <summary>
        /// As the native control does when it is first drawn, the item bound before then is raised as a selection.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (!_Drawn && SelectedItem != null)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(SelectedItem));
            _Drawn = true;
        }

        private void OnSelectedItemChanged(object item)
        {
            object shown = DisplayMemberPath == null ? item : item?.GetType().GetProperty(DisplayMemberPath)?.GetValue(item);
            Text = shown?.ToString();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(item));
        }

        private void OnDropDownChanged(bool open)
        {
            if (!open)
            {
                DropDownClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
