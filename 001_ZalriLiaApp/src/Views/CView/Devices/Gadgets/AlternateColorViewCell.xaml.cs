/*
 * List cell that, each time it appears, works out its position in the parent ListView and then
 * raises OnAppearingEvent so handlers can read Idx.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Devices.Gadgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlternateColorViewCell : ViewCell
    {
        public AlternateColorViewCell()
        {
            InitializeComponent();
        }

        public event EventHandler OnAppearingEvent;
        public int Idx { get; private set; }

        #region -------------- Overrides --------------

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Throws unless the cell's direct parent is a ListView.
            ListView listView = this.Parent as ListView;
            if (listView == null)
                throw new Exception(String.Format("The Binding Context is not {0}. This component works only with {1}.", typeof(ListView), typeof(ListView)));

            // With grouping enabled, Idx is the item's index within its group, not across the
            // whole list. Otherwise it is the cell's own index among the templated items.
            if (listView.IsGroupingEnabled)
                Idx = listView.TemplatedItems.GetGroupAndIndexOfItem(BindingContext).Item2;
            else
                Idx = listView.TemplatedItems.IndexOf(this);

            OnAppearingEvent?.Invoke(this, new EventArgs());
        }

        #endregion

    }
}
