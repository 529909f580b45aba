namespace ZalriLia.App.Enums.Devices
{
    /// <summary>
    /// Keys of the values kept with DatabaseHelper.SetEtcValue, used through nameof.
    /// </summary>
    public enum EtcValues { Devices }
}
