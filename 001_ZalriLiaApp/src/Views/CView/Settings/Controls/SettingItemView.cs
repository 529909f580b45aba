/*
 * Hosts the view passed as its binding context. Whenever that context changes, it refreshes a
 * BaseInputView's model first and then shows the view.
 */
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public class SettingItemView : ContentView
    {
        public SettingItemView()
        {
            Content = BindingContext as BaseInputView;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is BaseInputView bv)
            {
                bv?.BaseModel?.Refresh();
            }
            Content = BindingContext as ContentView;
        }
    }
}
