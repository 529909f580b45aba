/*
 * Unit of measure with a code name and a translation array, exposed both as a concrete
 * LibTranslation array and through IUnitOfMeasure. SetTranslation rebuilds the array by copying
 * each interface translation into a new LibTranslation. The interface lookup returns the first
 * entry, or a new empty LibTranslation when there is none. The IF2xp identifier is always
 * Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;
using ZalriLia.Lib.Models.Translations;

namespace ZalriLia.Lib.Models.MasterData
{
    /// <summary>
    /// Unit of measure
    /// </summary>
    public class LibUnitOfMeasure : IUnitOfMeasure
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public LibUnitOfMeasure()
        {

        }
        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="name"></param>
        /// <param name="translation"></param>
        /// <param name="toolTip"></param>
        /// <param name="translationId"></param>
        public LibUnitOfMeasure(string name, string translation, string toolTip = null, byte translationId = 0)
        {
            this.Name = name;
            // Seeds exactly one translation whose Name matches the unit name. Its TranslationId
            // defaults to 0.
            this.Translations = new LibTranslation[] { new LibTranslation() { Name = name, TranslationId = translationId, ToolTip = toolTip, TranslationText = translation } };
        }
        /// <summary>
        /// Codename
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// F2xp Oid
        /// </summary>
        Guid IF2xp.F2XpOid { get => Guid.Empty; }



        /// <summary>
        ///Set Translation from interface
        /// </summary>
        /// <param name="translations"></param>
        public void SetTranslation(IEnumerable<ITranslation> translations)
        {
            // The old array is replaced, not merged. An empty input leaves Translations empty, and
            // a null input throws from the foreach.
            List<LibTranslation> transList = new List<LibTranslation>();
            foreach (var item in translations)
            {
                LibTranslation tLib = new LibTranslation();
                APIHelper.CloneAny(tLib, item);
                transList.Add(tLib);

            }
            Translations = transList.ToArray();
        }

        IEnumerable<ITranslation> IUnitOfMeasure.Translations
        {
            get
            {
                // Translations has a public setter and can be null, so the iterator then yields
                // nothing instead of failing.
                if (Translations != null)
                    foreach (var item in Translations)
                        yield return item;
                yield break;
            }
        }
        /// <summary>
        /// Translations
        /// </summary>
        public LibTranslation[] Translations { get; set; } = new LibTranslation[] { };


        /// <summary>
        /// Default Translation
        /// </summary>
        /// <param name="defaultTranslation"></param>
        /// <returns></returns>
        ITranslation IUnitOfMeasure.GetCurrentTranslation(string defaultTranslation)
        {
            // Selection takes index 0 whatever language that entry holds. A null or empty array
            // yields a fresh empty LibTranslation.
            if (Translations != null)
            {
                var transColl = new List<ITranslation>(Translations);
                if (transColl.Count > 0)
                {
                    return transColl[0];
                }
                else
                    return new LibTranslation();
            }
            else
                return new LibTranslation();
        }
    }
}
