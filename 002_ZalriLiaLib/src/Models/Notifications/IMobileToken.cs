/*
 * Describes a mobile device token by language, OS, platform and sandbox flag; IsValid and
 * LastMessage are settable.
 */
namespace ZalriLia.Lib.Models.Notifications
{
    public interface IMobileToken
    {
        byte Language { get; }
        EnumMobileOs MobileOs { get; }
        EnumPlatform Platform { get; }
        bool Sandbox { get; }
        string ApnToken { get; }
        bool IsValid { get; set; }
        string LastMessage { get; set; }
    }
}
