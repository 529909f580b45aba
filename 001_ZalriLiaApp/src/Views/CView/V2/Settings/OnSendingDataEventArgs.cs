/*
 * Carries the data for sending to a device: the target structure, the parameter's data type, a
 * byte buffer and the new value in bytes.
 */
using System;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.Views.CView.V2.Settings
{
    public class OnSendingDataEventArgs : EventArgs
    {
        public LibMqttDataFromDevice Structure { get; set; }
        public LibDataType DataType { get; set; }

        public byte[] Buffer { get; set; }

        public byte[] NewValue { get; set; }
    }
}
