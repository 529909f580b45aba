namespace ZalriLia.Lib.Models.MasterData.Customers
{
    /// <summary>
    /// These are per-customer permission flags that match the settings groups in IDeviceRole.
    /// </summary>
    public interface ISettingsRights
    {
        bool User { get; }

        bool Expert { get; }

        bool Manufacturer { get; }

        bool Panel { get; }

        /// <summary>
        /// Possibile revocare permessi agli utenti [solo manu password attiva]
        /// </summary>
        bool Working { get; }

        /// <summary>
        /// Program controls access to the program setup objects.
        /// </summary>
        bool Program { get; }
    }
}
