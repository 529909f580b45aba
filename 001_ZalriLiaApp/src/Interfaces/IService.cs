/*
 * Declares the client API the app calls for accounts, devices, payload structures, commands,
 * subscriptions, firmware, profile and device sharing. Calls return a ResponseObj wrapper except
 * where a concrete type is given, and most take the caller's token as a string argument, so the
 * contract itself holds no session state. Each operation has only one form, synchronous or
 * Task-returning, except login.
 */
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.MasterData.Customers;
using ZalriLia.Lib.Models.Subcriptions;
using System.Threading.Tasks;

namespace ZalriLia.App.Interfaces
{
    public interface IService
    {
        Task<string> GetTestAsync();

        /// <summary>
        /// Login has both an asynchronous and a synchronous form; every other method here has
        /// exactly one.
        /// </summary>
        Task<ResponseObj> LoginAsync(string usr, string pwd);
        ResponseObj Login(string usr, string pwd);
        ResponseObj Registration(Customer customer);

        ResponseObj ResetPwd(string email);
        Task<System.Collections.Generic.List<LibDevice>> GetDevicesAsync(string token);
        Task<ResponseObj> SetDeviceName(string token, string serial, string name);

        Task<ResponseObj> GetPayloadsStructureAsync(string token, byte familyId, byte strucVersion, string languageId);

        /// <summary>
        /// Returns a bare ushort, not a ResponseObj.
        /// </summary>
        Task<ushort> GetStructuresMobileReleaseAsync(string toke, byte familyId, byte structVersion);

        Task<ResponseObj> GetPayloadsAsync(string token, string serial);

        ResponseObj AddDevice(string token, string serial);
        ResponseObj LinkDevice(string token, string serial, string confirmationToken);

        ResponseObj GetCountry();

        Task<ResponseObj> SendCommandAsync(string token, string serial, LibMqttDataCommand cmd);

        Task<ResponseObj> SendSetupAsync(string token, string serial, byte obj, byte[] setup, byte? clientId);

        ResponseObj GetSubscription(string token);
        ResponseObj PutSubscription(string token, string serial, LibSubscriptionType sub);

        ResponseObj GetFirmware(string token, string serial);
        ResponseObj DownloadFirmware(string token, string serial);

        Task<ResponseObj> UpdateProfileAsync(string token, Customer customer);
        ResponseObj GetProfile(string token);

        Task<ResponseObj> SendMobileTokenAsync(string ApnToken, string CurrentToken);

        /// <summary>
        /// From here on the token is the last argument, unlike the earlier methods that take it
        /// first; with several string parameters, a swapped order still compiles.
        /// </summary>
        Task<ResponseObj> ChangePassword(string oldPassword, string newPassword, string token);

        Task<ResponseObj> GetSharedUsers(string serial, string token);

        Task<ResponseObj> SetSharedUser(string serial, SettingsRights rights, string token);

        Task<ResponseObj> DeleteShareduserFromDevice(string serial, string username, string token);

        Task<ResponseObj> SetNotifiationsForDevice(string serial, LibNotificationsSettings notifications, string token);

        Task<ResponseObj> UnLinkOwnerFromDevice(string serial, string token);

        Task<ResponseObj> ChangeDeviceName(DeviceName deviceName, string apiToken);
    }
}
