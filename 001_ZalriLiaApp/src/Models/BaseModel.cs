using ZalriLia.Lib.Models;

namespace ZalriLia.App.Models
{
    /// <summary>
    /// Base of the app's view models: the Lib's change notification plus the busy and shown flags.
    /// </summary>
    public class BaseModel : ID4BaseModel
    {
        private bool _IsBusy;
        private bool _IsShowed;

        public bool IsBusy { get => _IsBusy; set => SetProperty(ref _IsBusy, value); }

        public bool IsShowed { get => _IsShowed; set => SetProperty(ref _IsShowed, value); }
    }
}
