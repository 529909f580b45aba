namespace ZalriLia.Lib.Models.MasterData.AllowedDataDefault
{
    /// <summary>
    /// LibBaseAllowedData with existing name and custom values
    /// </summary>
    public class LibBaseComboChoice : LibBaseRadioChoice
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public LibBaseComboChoice() { }
        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="Name"></param>
        public LibBaseComboChoice(string Name) : base(Name)
        {
            // Starts out as a radio collection in the base constructor and is then switched to
            // Combo.
            this.CollectionType = EnumAllowedValuesType.Combo;

        }

    }
}
