namespace ZalriLia.Lib.Models.MasterData.AllowedDataDefault
{
    /// <summary>
    /// LibBaseAllowedData with existing name and custom values
    /// </summary>
    public class LibBaseRadioChoice : LibBaseValuesCollection
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public LibBaseRadioChoice() { }
        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="Name"></param>
        public LibBaseRadioChoice(string Name) : base(EnumAllowedValuesType.Radio)
        {
            this.Name = Name;


        }

        /// <summary>
        /// Add a radio item choice
        /// </summary>
        /// <param name="item"></param>
        public LibDataValue AddChoice(ChoiceStructure item)
        {
            // Names are numbered by position, e.g. "Mode_0", "Mode_1"; with no explicit value, the
            // position itself becomes the value.
            LibDataValue val_ = new LibDataValue(string.Format("{0}_{1}", this.Name, this.AllowedValues.Length), item.Value ?? (byte)(this.AllowedValues.Length),
                item.Translation, item.ToolTip);
            this.Add(val_);
            return val_;

        }

    }

    /// <summary>
    /// Used to handle a list radio choices
    /// </summary>
    public class ChoiceStructure
    {
        /// <summary>
        /// Item merning
        /// </summary>
        public string Translation { get; set; }
        /// <summary>
        /// Item tooptip
        /// </summary>
        public string ToolTip { get; set; }
        /// <summary>
        /// Item State
        /// </summary>
        public byte? Value { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="translation"></param>
        /// <param name="toolTip"></param>
        /// <param name="value"></param>
        public ChoiceStructure(string translation, string toolTip = null, byte? value = null)
        {
            // A null value means the choice is numbered by its position when it is added.
            Translation = translation;
            ToolTip = toolTip;
            Value = value;

        }

    }
}
