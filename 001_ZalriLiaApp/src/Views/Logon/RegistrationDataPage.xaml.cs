/*
 * Runs a two-step registration page. The first step shows a personal-data form, and the continue
 * button checks its required fields, then sends the entered customer data to the registration
 * service in the background behind a loading dialog. On success the form is hidden, a completion
 * view fades in and the button is relabelled; the next press replaces the app's main page with a
 * login page. The step counter links the button handler to the step selector, and a failed
 * registration moves it back so the form can be resubmitted.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalriLia.Lib.Models.MasterData.Customers;

using ZalriLia.App.Interfaces;

using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;

using Acr.UserDialogs;

namespace ZalriLia.App.Views.Logon
{
    /// <summary>
    /// Registration data page class
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationDataPage : ContentPage
    {
        #region Field Section

        /// <summary>
        /// The current step number
        /// </summary>
        int _CurrentStep;

        #endregion Field Section

        #region Constructor Section

        /// <summary>
        /// Class constructor
        /// </summary>
        public RegistrationDataPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            // Starts at step 1, the form; each continue press increments the counter before acting
            // on the new value.
            _CurrentStep = 1;
        }

        #endregion Constructor Section

        #region Private Method Section

        /// <summary>
        /// Continue button click event
        /// </summary>
        /// <param name="sender">Event sender object</param>
        /// <param name="e">Fired event arguments</param>
        void btnContinue_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Required fields are checked only while the form is visible; once the completion
                // view shows, a press moves straight on.
                if ((personalDataView.IsVisible) && (personalDataView.Model.FieldIsMissing()))
                {
                    DisplayAlert(AppResources.AlertAttentionLabel, AppResources.lblRequiredFields, "OK");
                    return;
                }

                // Example: going from 1 to 2 triggers registration, while going from 2 to 3 after
                // a success falls into the else branch and opens the login page.
                _CurrentStep++;

                _SelectCurrentStep();
            }
            catch (Exception ex)
            {
                LogHelper.ShowReportError(ex);
            }
        }

        /// <summary>
        /// Select current step (DisplayType) and show button information
        /// </summary>
        async void _SelectCurrentStep()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                if (_CurrentStep == 2)
                {
                    if (await _DoRegistration())
                    {
                        personalDataView.IsVisible = false;
                        btnContinue.Text = AppResources.lblGetStarted;
                        registrationCompleteView.IsVisible = true;

                        await registrationCompleteView.FadeTo(1, 1000);
                    }
                    else
                    {
                        // Undoes the increment so the next press retries registration at step 2
                        // instead of jumping to the login page.
                        _CurrentStep--;
                    }
                }
                else
                {
                    // Any step other than 2 lands here; the new navigation root replaces this page
                    // entirely.
                    Application.Current.MainPage = new NavigationPage(new LoginPage(null));                        
                }
            });
        }

        /// <summary>
        /// Do Registration task
        /// </summary>
        async Task<Boolean> _DoRegistration()
        {
            Boolean Success;

            try
            {
                Success = false;

                UserDialogs.Instance.ShowLoading(AppResources.lblLoadingRegistration);

                // The service call runs on a worker thread while the loading dialog is up, and the
                // failure alert is sent back to the main thread.
                await Task.Run(() =>
                {
                    Customer data;
                    ViewModels.Logon.RegistrationLightViewModel model;

                    data = new Customer();
                    model = personalDataView.Model;

                    data.FirstName = model.FirstName;
                    data.LastName = model.LastName;
                    data.Email = model.Email;
                    data.Language = ViewModels.AppViewModel.CurrentLanguage;
                    data.OAuth = model.OAuth;

                    Lib.Models.MasterData.ResponseObj res = DependencyService.Get<IService>().Registration(data);
                    if (!res.Success)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert(AppResources.AlertDoneLabel, res.Message, "OK");
                        });
                    }

                    // The captured variable carries the result out of the lambda; the catch
                    // returns false when the service call throws.
                    Success = res.Success;
                });

                return Success;
            }
            catch (Exception ex)
            {
                LogHelper.ShowReportError(ex);
                return false;
            }
            finally
            {
                // Runs after success, failure and exception alike, so the loading dialog is
                // dismissed in every case.
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion Private Method Section
    }
}
