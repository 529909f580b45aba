/*
 * Holds the fields of a short registration form. FieldIsMissing returns true when the first name,
 * last name or email is null or empty; OAuth is not checked.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.Logon
{
    public class RegistrationLightViewModel : AppViewModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool OAuth { get; set; }

        public RegistrationLightViewModel()
        {


        }

        public bool FieldIsMissing()
        {
            if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(LastName))
            {
                return true;
            }
            return false;
        }

    }
}
