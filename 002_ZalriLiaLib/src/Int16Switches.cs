/*
 * Splits a 16-bit value into a 16-element bool array, lowest bit first, and keeps the value in
 * Number.
 */
using System;
using System.Collections.Generic;

namespace ZalriLia.Lib
{
    public struct Int16Switches
    {
        public bool[] Data { get; private set; }
        public short Number { get; private set; }

        public static Int16Switches GetSwitches(short val)
        {
            List<bool> switches;

            try
            {
                switches = new List<bool>();
                // Convert.ToString writes a negative value as 16 two's-complement digits, and
                // PadLeft fills smaller values to 16. For 5, "0000000000000101" reversed gives
                // true at Data[0] and Data[2].
                char[] chrArray = Convert.ToString(val, 2).PadLeft(16, '0').ToCharArray();
                Array.Reverse(chrArray);

                foreach (char c in chrArray)
                {
                    switch (c)
                    {
                        case '0':
                            switches.Add(false);
                            break;
                        case '1':
                            switches.Add(true);
                            break;
                    }
                }

                return new Int16Switches() { Data = switches.ToArray(), Number = val };
            }
            catch
            {
                // On any exception the result is 16 false switches with Number 0.
                return new Int16Switches() { Data = new bool[16], Number = 0 };
            }
        }
    }
}
