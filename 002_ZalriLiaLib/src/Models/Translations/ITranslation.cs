namespace ZalriLia.Lib.Models.Translations
{
    public interface ITranslation
    {
        string Name { get; set; }

        string TranslationText { get; set; }

        /// <summary>
        /// TranslationId is a byte, so up to 256 ids.
        /// </summary>
        byte TranslationId { get; set; }

        string ToolTip { get; set; }

        /// <summary>
        /// Firmware riferimento per la visualizzazione della traduzione in base alla versione del fw
        /// </summary>
        byte? Firmware { get; set; }
    }
}
