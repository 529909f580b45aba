/*
 * Popup button sets; each name spells out the EnumPopUpAnswer values it offers.
 */
namespace ZalriLia.App.ViewModels.PopUp
{
    public enum EnumPopUpType
    {
        Ok,
        OkCancel,
        YesNo,
        SendCancel,
        StartCancel,
    }
}
