/*
 * Translation entry with a name, text, tooltip, byte id and an optional firmware byte. The copy
 * constructor passes this and the source to APIHelper.CloneAny to fill it.
 */
namespace ZalriLia.Lib.Models.Translations
{
    public class LibTranslation : ITranslation
    {
        #region Constructors

        public LibTranslation()
        {

        }

        public LibTranslation(ITranslation other)
        {
            APIHelper.CloneAny(this, other);
        }

        #endregion Constructors

        #region Public Properties

        public string Name { get; set; }


        public string TranslationText { get; set; }

        public byte TranslationId { get; set; }
        public string ToolTip { get; set; }
        public byte? Firmware { get; set; }

        #endregion Public Properties
    }
}
