/*
 * Ways a user signs in; Standard is the default zero value.
 */
namespace ZalriLia.App.Storage
{
    public enum LoginMethod
    {
        Standard,
        Google,
        Facebook
    }
}
