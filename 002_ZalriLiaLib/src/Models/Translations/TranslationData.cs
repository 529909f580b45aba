/*
 * Value type with a translation text, a tooltip and a required firmware byte. The two-argument
 * constructor sets ToolTip to an empty string, while default(TranslationData) leaves both strings
 * null.
 */
namespace ZalriLia.Lib.Models.Translations
{
    public struct TranslationData
    {
        public string ToolTip { get; set; }
        public string TranslationText { get; set; }
        public byte Firmware { get; set; }

        public TranslationData(string translation, byte firmware)
        {
            TranslationText = translation;
            Firmware = firmware;
            ToolTip = string.Empty;
        }
        public TranslationData(string translation, string tooltip, byte firmware)
        {
            TranslationText = translation;
            Firmware = firmware;
            ToolTip = tooltip;
        }
    }
}
