namespace ZalriLia.Lib.Models.MasterData.AllowedDataDefault
{
    /// <summary>
    /// LibBaseSwitchesView
    /// </summary>
    public class LibBaseSwitchesView : LibBaseValuesCollection
    {
        /// <summary>
        /// Constructor empty
        /// </summary>
        public LibBaseSwitchesView()
        {
        }
        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="Name"></param>
        public LibBaseSwitchesView(string Name) : base(EnumAllowedValuesType.Switches)
        {
            this.Name = Name;
        }

        /// <summary>
        /// Add a swith item
        /// </summary>
        /// <param name="item"></param>
        public LibDataValue AddSwitch(SwitchItem item)
        {
            // The switch value is always its position, e.g. the third switch gets value 2; values
            // above 255 wrap around because of the byte cast.
            LibDataValue val_ = new LibDataValue(string.Format("{0}_{1}", Name, this.AllowedValues.Length), (byte)this.AllowedValues.Length, item.Translation, item.ToolTip);
            this.Add(val_);
            return val_;

        }
    }

    /// <summary>
    /// SwithItem data structure
    /// </summary>
    public class SwitchItem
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
        /// Constructor
        /// </summary>
        /// <param name="translation"></param>
        /// <param name="toolTip"></param>
        public SwitchItem(string translation, string toolTip = null)
        {
            Translation = translation;
            ToolTip = toolTip;
        }

    }
}
