/*
 * Base for widget view models bound to one device: the constructor looks the device up by key in
 * the session's device map, and subclasses may override the empty Init.
 */
namespace ZalriLia.App.ViewModels.V2
{
    using ZalriLia.App.Helpers;
    using ZalriLia.App.ViewModels.Devices;

    public abstract class BaseWidgetViewModel : AppViewModel
    {
        #region Propriedades

        public ID4Device ID4Device { get; set; }

        #endregion Propriedades

        #region Construtores

        public BaseWidgetViewModel(string device)
        {
            ID4Device = ID4Session.Devices[device];
        }

        #endregion Construtores

        #region Métodos

        public virtual void Init()
        {
        }

        #endregion Métodos
    }
}
