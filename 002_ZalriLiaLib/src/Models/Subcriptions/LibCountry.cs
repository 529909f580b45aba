/*
 * Country entry pairing a code with a display name.
 */
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.Lib.Models.Subcriptions
{
    public class LibCountry : LibF2xp
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
