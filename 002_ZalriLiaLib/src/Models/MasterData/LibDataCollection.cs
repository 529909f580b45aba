/*
 * Values collection whose CollectionType is fixed to EnumAllowedValuesType.Default.
 */
namespace ZalriLia.Lib.Models.MasterData
{
    public class LibDataCollection : LibBaseValuesCollection
    {
        public LibDataCollection() : base(EnumAllowedValuesType.Default)
        {

        }
    }
}
