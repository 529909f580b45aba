namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// This is a structure received from a device, carrying its own topic.
    /// </summary>
    public interface IMqttDataFromDevice : ZalriLia.Lib.Models.MasterData.IDynamicStructure
    {
    }
}
