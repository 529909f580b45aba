/*
 * The answers a popup returns; each one matches a button named in EnumPopUpType.
 */
namespace ZalriLia.App.ViewModels.PopUp
{
    public enum EnumPopUpAnswer
    {
        Ok,
        Yes,
        No,
        Send,
        Start,
        Cancel,
    }
}
