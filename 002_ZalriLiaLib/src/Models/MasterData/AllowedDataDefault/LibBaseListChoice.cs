using System.Collections.Generic;

namespace ZalriLia.Lib.Models.MasterData.AllowedDataDefault
{
    /// <summary>
    /// LibBaseListChoice
    /// </summary>
    public class LibBaseListChoice : LibBaseRadioChoice
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public LibBaseListChoice() { }
        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="Name"></param>
        public LibBaseListChoice(string Name) : base(Name)
        {
            // Starts out as a radio collection in the base constructor and is then switched to
            // List.
            this.CollectionType = EnumAllowedValuesType.List;
        }

    }


}
