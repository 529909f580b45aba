/*
 * Contract for a disposable settings input view, exposing its parameter name, device structure,
 * firmware byte and the IBaseInputModel behind it.
 */
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.Lib.API;
using System;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public interface IBaseInputView: IDisposable
    {
        string Parameter { get; }

        LibMqttDataFromDevice Structure { get; }

        byte Firmware { get; }

        IBaseInputModel BaseModel { get; }
    }
}
