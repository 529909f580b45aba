/*
 * Names a unit of measure and its translations; GetCurrentTranslation takes a default translation
 * string.
 */
using ZalriLia.Lib.Models.Translations;
using System.Collections.Generic;

namespace ZalriLia.Lib.Models.MasterData
{
    public interface IUnitOfMeasure: IF2xp
    {
        string Name { get; }

        IEnumerable<ITranslation> Translations { get; }

        ITranslation GetCurrentTranslation(string defaultTranslation);
    }
}
