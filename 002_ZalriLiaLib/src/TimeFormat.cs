/*
 * Splits a minute count into whole hours T1 and remaining minutes T2 with integer division, so 125
 * gives 2 and 5, and GetValue joins them back to 125.
 */
namespace ZalriLia.Lib
{
    public struct TimeFormat
    {
        public static ushort MaxValue
        {
            get
            {
                // 1092 minutes splits into T1 18 and T2 12.
                return 1092;//18.12
            }
        }
        public double T1 { get; set; }
        public double T2 { get; set; }

        public TimeFormat(ushort minutes)
        {
            this.T1 = 0;
            this.T2 = 0;
            if (minutes > 0)
            {
                this.T1 = minutes / 60;
                this.T2 = minutes % 60;
            }
        }

        public ushort GetValue()
        {
            return (ushort)(T1 * 60 + T2);
        }
    }
}
