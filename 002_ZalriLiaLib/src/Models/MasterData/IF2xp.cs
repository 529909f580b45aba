/*
 * Single Guid identifier shared by the topic, data and measure interfaces.
 */
using System;

namespace ZalriLia.Lib.Models.MasterData
{
    public interface IF2xp
    {
        Guid F2XpOid { get; }
    }
}
