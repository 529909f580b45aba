/*
 * Holds a one-byte command code, cast from EnumCMDIndex, that LibID4Header.SetHeaderData places in
 * header byte 4 of a frame with no body.
 */
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.Lib.API
{
    public class LibMqttDataCommand : LibF2xp
    {
        public LibMqttDataCommand():base() {  }
        public byte Command { get; set; }
        public byte ClientId { get; set; }

        public LibMqttDataCommand(EnumCMDIndex command) : this()
        {
            Command = (byte)command;
        }


    }
}
