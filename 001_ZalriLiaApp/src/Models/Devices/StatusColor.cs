/*
 * Pairs a byte status value with a Xamarin.Forms color for SetStatusColor; the constructor leaves
 * ImageName null.
 */
using Xamarin.Forms;

namespace ZalriLia.App.Models.Devices
{
    public struct StatusColor
    {
        public StatusColor(byte value, Color statusColor)
        {
            Value = value;
            Color = statusColor;
            ImageName = null;
        }

        public byte Value { get; set; }

        public Color Color { get; set; }

        public string ImageName { get; set; }
    }
}
