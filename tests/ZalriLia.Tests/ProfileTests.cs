/*
 * Drives the signed-in app through its side menu inside an AppRun and checks the results on
 * screen, in the cloud service through RestService and in the local SQLite database. SignedInAsync
 * starts the app, signs in and waits for HomePage to finish loading before a test touches the
 * menu. Shown reads one line of the top page's description. AppRun.WaitFor is given a function
 * that returns null while waiting and a value once done, so an empty string marks a condition met.
 * Each test disposes its run through await using.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Services;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views;
using ZalriLia.App.Views.UserData;
using ZalriLia.Linux;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The profile, avatar and app settings, from the side menu after sign-in.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class ProfileTests
    {
        /// <summary>Signs in and waits until HomePage has loaded the profile.</summary>
        private static async Task<AppRun> SignedInAsync(string user = "owner@farm.example", string password = "Irrigate25")
        {
            var run = await AppRun.StartAsync();
            await run.SignInAsync(user, password);
            // Waiting for IsInitialized, not just for HomePage, means the profile has been loaded
            // before a test changes it.
            await AppRun.WaitFor(() => HomePage.IsInitialized ? "" : null);
            return run;
        }

        /// <summary>
        /// Describe gives one line per element. entry picks a line, and the trim drops the padding
        /// and brackets around it, so "  [Mario]" becomes Mario.
        /// </summary>
        private static Task<string> Shown(int entry) => AppRun.OnMain(() => Screen.Describe(Screen.Top).Split('\n')[entry].Trim(' ', '[', ']'));

        [Fact]
        public async Task ProfileSavedGoesToTheCloudAndTheDeviceAndShowsAgainAndDiscardGoesBack()
        {
            await using var run = await SignedInAsync();
            await AppRun.MenuAsync(AppResources.lblProfile);
            await AppRun.PageAsync<ProfilePage>();
            // Picking Germany fills the prefix field, which the next line waits to see as +49.
            await AppRun.OnMain(() => { Screen.Enter(2, "Mario"); Screen.Pick("Germany"); });
            await AppRun.ShowsAsync("[+49]");
            // The phone is typed with trailing underscores, and the cloud keeps it as 151 234 567
            // 8, so they are dropped on save.
            await AppRun.OnMain(() => { Screen.Enter(5, "151 234 567 8__"); Screen.Enter(7, "Via Roma 1"); Screen.Click(AppResources.lblSave); });
            var home = await AppRun.PageAsync<HomePage>();

            var cloud = JObject.Parse(new RestService().GetProfile(AppViewModel.CurrentUser.Token).Detail.ToString());
            // The country goes to the cloud as the code DE, with the prefix in a field of its own.
            Assert.Equal(new[] { "Mario", "DE", "+49", "151 234 567 8" }, new[] { "FirstName", "CountryId", "CountryPrefix", "Telephone" }.Select(f => (string)cloud[f]));
            // The address is checked in the local User table rather than in the cloud profile.
            using (var db = new LinuxSQLite().GetConnection())
                Assert.Equal("Via Roma 1", db.ExecuteScalar<string>("SELECT Address FROM User"));
            await AppRun.MenuAsync(AppResources.lblProfile);
            await AppRun.PageAsync<ProfilePage>();
            Assert.Equal("Mario", await Shown(2));
            await AppRun.ShowsAsync("{Germany}\n  [+49]\n  [151 234 567 8]");
            await AppRun.OnMain(() => Screen.Click(AppResources.lblDiscard));
            // Discard returns to the same HomePage instance reached after the save, not a new one.
            Assert.Same(home, await AppRun.PageAsync<HomePage>());
        }

        [Fact]
        public async Task OwnerWithAnIncompleteProfileIsLedToIt()
        {
            await using var run = await SignedInAsync("paolo@farm.example", "Welcome25");
            // This user's profile is incomplete, so a confirm dialog appears after sign-in;
            // answering yes opens ProfilePage.
            await AppRun.WaitFor(() => UserDialogs.Instance.Current as ConfirmConfig);
            UserDialogs.Instance.Answer(true);
            await AppRun.PageAsync<ProfilePage>();
        }

        [Fact]
        public async Task LeavingTheVatAsksViesForTheCompanyAndAnUnknownNumberLeavesIt()
        {
            await using var run = await SignedInAsync();
            await AppRun.MenuAsync(AppResources.lblProfile);
            await AppRun.PageAsync<ProfilePage>();
            // Leaving entry 9, the VAT field, starts a lookup that fills the company name shown at
            // entry 11.
            await AppRun.OnMain(() => { Screen.Enter(9, "01234567890"); Screen.Leave(9); });
            await AppRun.WaitFor(() => Screen.Describe(Screen.Top).Contains("[Ferri Agricola]") ? "" : null);

            await AppRun.OnMain(() => { Screen.Enter(9, "999"); Screen.Leave(9); });
            // Waiting for the loading indicator to close makes sure the lookup for the unknown
            // number has been answered before the name is read.
            await AppRun.WaitFor(() => UserDialogs.Instance.Loading == null ? "" : null);
            // The company found for the first number stays in place.
            Assert.Equal("Ferri Agricola", await Shown(11));
        }

        [Fact]
        public async Task AvatarPickedFromTheMenuShowsThere()
        {
            // The temporary 6 × 5 PNG is the file the Linux photo picker hands back when the
            // avatar menu item asks for a picture.
            LinuxPhotoPicker.PickedFile = Path.GetTempFileName();
            using (var picture = new SKBitmap(6, 5))
                File.WriteAllBytes(LinuxPhotoPicker.PickedFile, picture.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            await using var run = await SignedInAsync();
            await AppRun.MenuAsync("avatar");
            var avatar = await AppRun.WaitFor(() => Screen.Top.FindByName<Syncfusion.XForms.AvatarView.SfAvatarView>("avatar").ImageSource as StreamImageSource);
            using var shown = SKBitmap.Decode(await avatar.Stream(default));
            // A width of 6 shows that the displayed image is the picked file.
            Assert.Equal(6, shown.Width);
        }

        [Fact]
        public async Task NewLanguageIsSavedAndSignsInAgainAndDiscardGoesBack()
        {
            await using var run = await SignedInAsync();
            // The current MainPage is kept so that the sign-in after saving can be detected by its
            // replacement.
            var main = await AppRun.OnMain(() => Application.Current.MainPage);
            await AppRun.MenuAsync(AppResources.lblSettings);
            await AppRun.PageAsync<AppConfig>();
            // Discard leaves the settings unsaved and goes back home.
            await AppRun.OnMain(() => Screen.Click(AppResources.lblDiscard));
            await AppRun.PageAsync<HomePage>();

            await AppRun.MenuAsync(AppResources.lblSettings);
            await AppRun.PageAsync<AppConfig>();
            await AppRun.OnMain(() => { Screen.Pick("Italiano"); Screen.Click(AppResources.lblSave); });
            await AppRun.AlertAsync();
            // Saving a new language ends with a new MainPage holding HomePage.
            await AppRun.WaitFor(() => Application.Current.MainPage != main ? Screen.Top as HomePage : null);
            // Italiano is stored as Language 0 in the Etc values; the default of 255 makes the
            // check fail if no value was stored.
            Assert.Equal(0, DatabaseHelper.GetEtcValue<byte>("Language", 255));

            // The next start shows the chosen language throughout, the side menu included.
            await run.RestartAsync();
            // After the restart the flyout is opened and must show the Italian label for the
            // profile.
            await AppRun.PageAsync<HomePage>();
            await AppRun.OnMain(() => ((FlyoutPage)Application.Current.MainPage).IsPresented = true);
            await AppRun.ShowsAsync("Profilo");
        }
    }
}
