/*
 * Chainable status handlers: SetNext returns a handler so calls can be linked, and Handle yields
 * the device's EnumDeviceStatus.
 */
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.Lib.Logic.DeviceStatus
{
    public interface IDeviceStatusHandler
    {
        
        IDeviceStatusHandler SetNext(IDeviceStatusHandler handler);
        EnumDeviceStatus Handle(IDevice request);
    }
}
