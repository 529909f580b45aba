/*
 * Kinds of menu item, with Devices as the default zero value.
 */
namespace ZalriLia.App.Models
{
    public enum MenuItemType
    {
        Devices,
        Profile,
        AppConfig,
    }
}
