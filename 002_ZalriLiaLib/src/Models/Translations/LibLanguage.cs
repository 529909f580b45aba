/*
 * Language entry with a byte id, a name and a code.
 */
namespace ZalriLia.Lib.Models.Translations
{
    public class LibLanguage
    {
        public byte LangId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }

        public LibLanguage()
        {

        }
    }
}
