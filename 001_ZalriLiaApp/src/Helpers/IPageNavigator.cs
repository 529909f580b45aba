/*
 * Lets a caller open the detail view for a device serial.
 */
using ZalriLia.App.Views.Devices.V2;

namespace ZalriLia.App.Helpers
{
    public interface IPageNavigator
    {
        void OpenDetailView(string serial);
    }
}
