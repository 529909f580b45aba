// Stand-in for Syncfusion.SfPicker.XForms: SfPicker as a plain Xamarin.Forms view that holds its
// items, selection and looks; its wheels and OK/Cancel buttons would be a renderer's.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode
    {
        Dialog,
        Popup
    }

    /// <summary>
    /// SelectedItem binds two-way and raises SelectionChanged when it changes. Opening (IsOpen)
    /// loads the columns (OnColumnLoaded, one per column); ClickOk is the user's OK, which raises
    /// OkButtonClicked with the selected item and closes; closing raises Closed.
    /// </summary>
    public class SfPicker : View
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfPicker)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs(n)));

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPicker), false,
            propertyChanged: (b, o, n) => ((SfPicker)b).OnIsOpenChanged((bool)n));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// A plain property in this stub, so a binding on ItemsSource never reaches it;
        /// Syncfusion's SfPicker exposes it as the bindable ItemsSourceProperty.
        /// </summary>
        public object ItemsSource { get; set; }

        public PickerMode PickerMode { get; set; }

        public string HeaderText { get; set; }

        public double PickerWidth { get; set; }

        public bool ShowHeader { get; set; }

        public bool ShowFooter { get; set; }

        public bool ShowColumnHeader { get; set; }

        public bool EnableLooping { get; set; }

        public Color HeaderBackgroundColor { get; set; }

        public Color HeaderTextColor { get; set; }

        public Color UnSelectedItemTextColor { get; set; }

        public Color SelectedItemTextColor { get; set; }

        public Color SelectionBackgroundColor { get; set; }

        public Color OKButtonBackgroundColor { get; set; }

        public Color CancelButtonBackgroundColor { get; set; }

        public Color OKButtonTextColor { get; set; }

        public Color CancelButtonTextColor { get; set; }

        public Color BorderColor { get; set; }

        public double HeaderFontSize { get; set; }

        public double UnSelectedItemFontSize { get; set; }

        public double SelectedItemFontSize { get; set; }

        public FontAttributes HeaderFontAttribute { get; set; }

        public FontAttributes SelectedItemFontAttribute { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<SelectionChangedEventArgs> OkButtonClicked;

        public event EventHandler Closed;

        public event EventHandler<ColumnLoadedEventArgs> OnColumnLoaded;

        /// <summary>The user's tap on OK.</summary>
        public void ClickOk()
        {
            OkButtonClicked?.Invoke(this, new SelectionChangedEventArgs(SelectedItem));
            IsOpen = false;
        }

        private void OnIsOpenChanged(bool open)
        {
            if (!open)
            {
                Closed?.Invoke(this, EventArgs.Empty);
                return;
            }
            // Items that are lists themselves are the columns of a multi-column picker.
            var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList();
            int columns = items?.FirstOrDefault() is IEnumerable and not string ? items.Count : 1;
            for (int i = 0; i < columns; i++)
            {
                OnColumnLoaded?.Invoke(this, new ColumnLoadedEventArgs(i));
            }
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; }
    }

    public class ColumnLoadedEventArgs : EventArgs
    {
        public ColumnLoadedEventArgs(int column)
        {
            Column = column;
        }

        public int Column { get; }

        public double ColumnWidth { get; set; }
    }
}
