namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// This is a structure sent to a device, carrying its own topic.
    /// </summary>
    public interface IMqttDataToDevice : ZalriLia.Lib.Models.MasterData.IDynamicStructure, IF2xp
    {
        /// <summary>
        /// Return it when the message hurries two topics
        /// </summary>
        /// <returns></returns>
        string GetTopic();
    }
}
