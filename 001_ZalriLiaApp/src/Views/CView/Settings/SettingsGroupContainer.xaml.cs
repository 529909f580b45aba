/*
 * Hosts one settings group: its binding context is an ID4SettingsGroup, and Load adds that group's
 * input views to SettingsContainer. Only inputs with a model get a separator line, and every one
 * except the first does; unload removes the views again.
 */
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Views.CView.Settings.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsGroupContainer : ContentView
    {
        bool loaded = false;

        public SettingsGroupContainer()
        {
            InitializeComponent();
        }

        public SettingsGroupContainer(ID4SettingsGroup model) : this()
        {
            BindingContext = model;
        }

        /// <summary>
        /// Only detaches the views, so Load can add the same instances again.
        /// </summary>
        public void unload()
        {
            SettingsContainer.Children.Clear();
        }

        public void Load()
        {
            // A binding context that is not an ID4SettingsGroup makes model null, and the loop
            // then throws outside the try.
            ID4SettingsGroup model = BindingContext as ID4SettingsGroup;
            bool addLineSeperator = false;
            foreach (BaseInputView InputView in model.Settings)
            {
                // An exception from one view is caught and ignored, and the loop goes on with the
                // next view.
                try
                {
                    if (InputView.BaseModel != null)
                    {
                        // For three inputs with models this gives LineVisible false, true, true;
                        // inputs without a model do not advance the flag.
                        InputView.BaseModel.LineVisible = addLineSeperator;
                        addLineSeperator = true;
                        InputView.BaseModel.Refresh();
                    }
                    SettingsContainer.Children.Add(InputView);
                }
                catch (System.Exception e)
                {

                }
            }
        }

        protected override void OnBindingContextChanged()
        {

            base.OnBindingContextChanged();
        }
    }
}
