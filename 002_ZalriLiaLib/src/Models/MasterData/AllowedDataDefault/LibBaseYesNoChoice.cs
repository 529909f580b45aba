/*
 * Builds a two-item radio collection for a yes/no setting, naming each item after the given name.
 */
namespace ZalriLia.Lib.Models.MasterData.AllowedDataDefault
{
    /// <summary>
    /// LibBaseAllowedData with Yes/No Collection
    /// </summary>
    public class LibBaseYesNoChoice : LibBaseValuesCollection
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Name"></param>

        public LibBaseYesNoChoice(string Name) : base(EnumAllowedValuesType.Radio)
        {
            // Yes is added first with byte 1 and No second with byte 0. With Name "pump" the items
            // are "pump_yes" and "pump_no".
            this.Add(new LibDataValue(string.Format("{0}_yes", Name), (byte)1, "Si"));
            this.Add(new LibDataValue(string.Format("{0}_no", Name), (byte)0, "No"));


        }
    }
}
