using System.Text;

namespace ZalriLia.Lib.Models.MasterData.AllowedDataDefault
{
    /// <summary>
    /// LibBaseAllowedData with MIN/MAX
    /// </summary>
    public class LibBaseMinMaxChoice : LibBaseValuesCollection
    {

        /// <summary>
        /// Step for the MIN/MAX Collection
        /// </summary>
        public byte[] Step { get; set; }

        /// <summary>
        /// Constructor 1
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="step"></param>
        public LibBaseMinMaxChoice(string Name, object min, object max, object step) : base(EnumAllowedValuesType.MinMax)
        {
            // Step is stored as raw bytes, while min and max become two named values, e.g.
            // "Flow_min" and "Flow_max".
            this.Step = APIHelper.GetBytes(step);
            this.Add(new LibDataValue(string.Format("{0}_min", Name), min, "Min"));
            this.Add(new LibDataValue(string.Format("{0}_max", Name), max, "Max"));
        }
    }
}
