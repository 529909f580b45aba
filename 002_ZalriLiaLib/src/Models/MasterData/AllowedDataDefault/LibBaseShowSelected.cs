using ZalriLia.Lib.Models.Translations;
using System.Text;

namespace ZalriLia.Lib.Models.MasterData.AllowedDataDefault
{
    /// <summary>
    /// LibBaseAllowedData withouth existing name and custom values
    /// </summary>
    public class LibBaseShowSelected : LibBaseValuesCollection
    {

        /// <summary>
        /// Default constructor
        /// </summary>
        public LibBaseShowSelected() { }
        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="Name"></param>
        public LibBaseShowSelected(string Name) : base(EnumAllowedValuesType.SelectedValue)
        {
            this.Name = Name;

        }

        /// <summary>
        /// Add an item
        /// </summary>
        /// <param name="item"></param>
        public LibDataValue AddItem(ItemValue item)
        {
            LibDataValue val_ = null;
            // Translations for several languages take precedence; Translation and ToolTip are then
            // ignored.
            if (item.Translations != null)
                val_ = new LibDataValue(string.Format("{0}_{1}", Name, this.AllowedValues.Length), item.Value, item.Translations, state: item.State, imageName: item.ImageName);
            else
                val_ = new LibDataValue(string.Format("{0}_{1}", Name, this.AllowedValues.Length), item.Value, item.Translation, item.ToolTip, state: item.State, imageName: item.ImageName);
            this.Add(val_);
            return val_;

        }
    }

    /// <summary>
    /// Helper class to create an item
    /// </summary>
    public class ItemValue
    {
        /// <summary>
        ///  Translation
        /// </summary>
        public string Translation { get; set; }
        /// <summary>
        /// Translation in multiple languages
        /// </summary>
        public TranslationData[] Translations { get; set; }
        /// <summary>
        /// Tooltip
        /// </summary>
        public string ToolTip { get; set; }
        /// <summary>
        /// Value
        /// </summary>
        public byte[] Value { get; set; }
        /// <summary>
        /// Image Name
        /// </summary>
        public string ImageName { get; set; }
        /// <summary>
        /// State
        /// </summary>
        public EnumDeviceStatus? State { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="translation"></param>
        /// <param name="value"></param>
        /// <param name="toolTip"></param>
        /// <param name="state"></param>
        /// <param name="image"></param>
        public ItemValue(string translation, object value, string toolTip = null, EnumDeviceStatus? state = null, string image = null)
        {
            this.Translation = translation;
            // The value is converted to bytes once, when the item is created.
            this.Value = APIHelper.GetBytes(value);
            this.State = state;
            this.ImageName = image;
            this.ToolTip = toolTip;
        }

        /// <summary>
        /// Create ItemValue with a multilanguage translations
        /// </summary>
        /// <param name="translations"></param>
        /// <param name="value"></param>
        /// <param name="toolTip"></param>
        /// <param name="state"></param>
        /// <param name="image"></param>
        public ItemValue(TranslationData[] translations, object value, string toolTip = null, EnumDeviceStatus? state = null, string image = null)
        {
            // Translation stays null in this form, which makes AddItem use the multi-language
            // path.
            this.Translations = translations;
            this.Value = APIHelper.GetBytes(value);
            this.State = state;
            this.ToolTip = toolTip;
            this.ImageName = image;
        }


    }
}
