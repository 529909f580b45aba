/*
 * Builds a data template whose content is the bound item itself, so each item must already be a
 * view.
 */
using Xamarin.Forms;

namespace ZalriLia.App.Helpers
{
    public class SettingsTemplateSelector : DataTemplateSelector
    {
        public SettingsTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return new DataTemplate(() => { return item; });
        }
    }

}
