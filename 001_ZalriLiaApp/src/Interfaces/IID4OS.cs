using System.IO;
using System.Threading.Tasks;

namespace ZalriLia.App.Interfaces
{
    /// <summary>
    /// A logical bridge to the device local notification system.
    /// </summary>
    public interface INotifications
    {
        void RequestNotificationsPermission();
        void ResetNotifications(int num);
        /// <summary>
        /// GetToken is synchronous, while the change check against the login token must be awaited.
        /// </summary>
        string GetToken();
        Task<bool> TokenIsChangedAsync(string loginToken);
    }

    public interface IPhotoPickerService
    {
        Task<Stream> GetImageStreamAsync();
    }
}
