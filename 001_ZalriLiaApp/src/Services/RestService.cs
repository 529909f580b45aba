/*
 * Implements IService by turning each method into one POST to the service through a single private
 * helper. The POST goes to the address named after the method. _CallAsync serializes the arguments
 * as an anonymous JSON object, adds the bearer token when one is given, and deserializes the
 * answer as a ResponseObj. Any exception on the way becomes a ResponseObj whose Message is "503".
 * The blocking members wrap the helper with GetResult, the Task members return it as is, and a few
 * members unpack Detail into typed results. All calls share one static HttpClient, so an instance
 * keeps no state of its own.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.MasterData.Customers;
using ZalriLia.Lib.Models.Subcriptions;

[assembly: Dependency(typeof(ZalriLia.App.Services.RestService))]
namespace ZalriLia.App.Services
{
    /// <summary>
    /// IService over HTTP. Every call is a POST of its arguments as a JSON object to
    /// ServiceBaseUrl/{call}, the token travels as "Authorization: Bearer {token}", and the answer is
    /// a ResponseObj in JSON: the login token in Message, payloads as nested JSON in Detail.
    /// </summary>
    public class RestService : IService
    {
        /// <summary>
        /// One client for the whole process, shared by every instance and call; each request
        /// carries its own headers, so nothing is set on the client itself.
        /// </summary>
        private static readonly HttpClient _Client = new HttpClient();

        /// <summary>
        /// Any failure to reach the service or to read its answer returns Message "503", which the
        /// callers show as a connection error.
        /// </summary>
        private async Task<ResponseObj> _CallAsync(string call, string token, object args = null)
        {
            try
            {
                // A call with no arguments still sends a body, the JSON of an empty object, "{}".
                // Otherwise the anonymous object's member names become the JSON keys, so new {
                // serial } gives {"serial":"..."}.
                var request = new HttpRequestMessage(HttpMethod.Post, $"{ConstantHelper.ServiceBaseUrl}/{call}")
                {
                    Content = new StringContent(JsonConvert.SerializeObject(args ?? new { }), Encoding.UTF8, "application/json")
                };
                // Calls made before sign-in pass a null token and so go out without an
                // Authorization header.
                if (!String.IsNullOrEmpty(token))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                var response = await _Client.SendAsync(request).ConfigureAwait(false);
                // A status outside 200–299 throws here and ends in the catch, so the caller gets
                // "503" rather than the server's error body.
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<ResponseObj>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            catch (Exception)
            {
                return new ResponseObj() { Message = "503" };
            }
        }

        /// <summary>
        /// The blocking members wait here; the helper never resumes on the caller's context.
        /// </summary>
        private ResponseObj _Call(string call, string token, object args = null) => _CallAsync(call, token, args).GetAwaiter().GetResult();

        /// <summary>
        /// Returns the Message alone, which is "503" when the service cannot be reached.
        /// </summary>
        public async Task<string> GetTestAsync() => (await _CallAsync("GetTest", null).ConfigureAwait(false)).Message;

        /// <summary>
        /// Same request as Login below; this one returns the task instead of blocking on it.
        /// </summary>
        public Task<ResponseObj> LoginAsync(string usr, string pwd) => _CallAsync("Login", null, new { usr, pwd });

        public ResponseObj Login(string usr, string pwd) => _Call("Login", null, new { usr, pwd });

        public ResponseObj Registration(Customer customer) => _Call("Registration", null, new { customer });

        public ResponseObj ResetPwd(string email) => _Call("ResetPwd", null, new { email });

        /// <summary>
        /// Null when the service does not answer with a list, so that a failed load is not cached
        /// as an empty one.
        /// </summary>
        public async Task<List<LibDevice>> GetDevicesAsync(string token)
        {
            var res = await _CallAsync("GetDevices", token).ConfigureAwait(false);
            // Only a Detail that holds a JToken is converted to the list; anything else, null
            // included, gives null, as an unsuccessful answer does.
            return res.Success ? (res.Detail as JToken)?.ToObject<List<LibDevice>>() : null;
        }

        public Task<ResponseObj> SetDeviceName(string token, string serial, string name) => _CallAsync("SetDeviceName", token, new { serial, name });

        public Task<ResponseObj> GetPayloadsStructureAsync(string token, byte familyId, byte strucVersion, string languageId) => _CallAsync("GetPayloadsStructure", token, new { familyId, strucVersion, languageId });

        /// <summary>
        /// 0 when the service does not answer, which keeps the cached structures.
        /// </summary>
        public async Task<ushort> GetStructuresMobileReleaseAsync(string toke, byte familyId, byte structVersion)
        {
            // Convert.ToUInt16 turns a null Detail into 0; a number above 65535 throws
            // OverflowException, which is not caught here.
            return Convert.ToUInt16((await _CallAsync("GetStructuresMobileRelease", toke, new { familyId, structVersion }).ConfigureAwait(false)).Detail);
        }

        public Task<ResponseObj> GetPayloadsAsync(string token, string serial) => _CallAsync("GetPayloads", token, new { serial });

        public ResponseObj AddDevice(string token, string serial) => _Call("AddDevice", token, new { serial });

        public ResponseObj LinkDevice(string token, string serial, string confirmationToken) => _Call("LinkDevice", token, new { serial, confirmationToken });

        public ResponseObj GetCountry() => _Call("GetCountry", null);

        public Task<ResponseObj> SendCommandAsync(string token, string serial, LibMqttDataCommand cmd) => _CallAsync("SendCommand", token, new { serial, cmd });

        /// <summary>
        /// Json.NET writes the byte array setup as a Base64 string, so {1, 2, 3} becomes "AQID",
        /// and a null clientId is written as null.
        /// </summary>
        public Task<ResponseObj> SendSetupAsync(string token, string serial, byte obj, byte[] setup, byte? clientId) => _CallAsync("SendSetup", token, new { serial, obj, setup, clientId });

        public ResponseObj GetSubscription(string token) => _Call("GetSubscription", token);

        public ResponseObj PutSubscription(string token, string serial, LibSubscriptionType sub) => _Call("PutSubscription", token, new { serial, sub });

        public ResponseObj GetFirmware(string token, string serial) => _Call("GetFirmware", token, new { serial });

        public ResponseObj DownloadFirmware(string token, string serial) => _Call("DownloadFirmware", token, new { serial });

        public Task<ResponseObj> UpdateProfileAsync(string token, Customer customer) => _CallAsync("UpdateProfile", token, new { customer });

        public ResponseObj GetProfile(string token) => _Call("GetProfile", token);

        /// <summary>
        /// Here the APN token goes in the body and the current session token goes as the bearer.
        /// </summary>
        public Task<ResponseObj> SendMobileTokenAsync(string ApnToken, string CurrentToken) => _CallAsync("SendMobileToken", CurrentToken, new { ApnToken });

        /// <summary>
        /// From here on the token is the last parameter, not the first; its place in the argument
        /// list does not change the request.
        /// </summary>
        public Task<ResponseObj> ChangePassword(string oldPassword, string newPassword, string token) => _CallAsync("ChangePassword", token, new { oldPassword, newPassword });

        public Task<ResponseObj> GetSharedUsers(string serial, string token) => _CallAsync("GetSharedUsers", token, new { serial });

        public Task<ResponseObj> SetSharedUser(string serial, SettingsRights rights, string token) => _CallAsync("SetSharedUser", token, new { serial, rights });

        public Task<ResponseObj> DeleteShareduserFromDevice(string serial, string username, string token) => _CallAsync("DeleteShareduserFromDevice", token, new { serial, username });

        public Task<ResponseObj> SetNotifiationsForDevice(string serial, LibNotificationsSettings notifications, string token) => _CallAsync("SetNotifiationsForDevice", token, new { serial, notifications });

        public Task<ResponseObj> UnLinkOwnerFromDevice(string serial, string token) => _CallAsync("UnLinkOwnerFromDevice", token, new { serial });

        /// <summary>
        /// The whole DeviceName object travels under the key deviceName.
        /// </summary>
        public Task<ResponseObj> ChangeDeviceName(DeviceName deviceName, string apiToken) => _CallAsync("ChangeDeviceName", apiToken, new { deviceName });
    }
}
