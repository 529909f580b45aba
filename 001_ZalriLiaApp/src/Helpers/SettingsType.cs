/*
 * Categories of settings, with All covering every category.
 */
namespace ZalriLia.App.Helpers
{
    public enum SettingsType
    {
        All = 0,
        Programs = 1,
        Configuration = 2,
        Diagnostic = 3
    }
}
