/*
 * Decides a device's status with a chain of handlers: each checks one condition and either returns
 * a status or passes the device to its successor through the base Handle. The chain must be linked
 * with SetNext before use, and the order of linking decides which condition wins when several
 * hold. A handler with no successor yields Unknown, except the mode handler, which always returns
 * a status itself and so ends any chain it sits in.
 */
namespace ZalriLia.Lib.Logic.DeviceStatus
{
    using API;
    using Models.Devices;
    using Models.MasterData;
    using System;

    internal abstract class AbstractDeviceStatusHandler : IDeviceStatusHandler
    {
        private IDeviceStatusHandler _nextHandler;

        /// <summary>
        /// Returns the handler passed in, so links can be chained as a.SetNext(b).SetNext(c).
        /// </summary>
        public IDeviceStatusHandler SetNext(IDeviceStatusHandler handler)
        {
            this._nextHandler = handler;
            return handler;
        }

        public virtual EnumDeviceStatus Handle(IDevice device)
        {
            if (this._nextHandler != null)
            {
                return this._nextHandler.Handle(device);
            }
            else
            {
                return EnumDeviceStatus.Unknown;
            }
        }
    }

    internal class DeviceAlarmHandler : AbstractDeviceStatusHandler
    {
        public override EnumDeviceStatus Handle(IDevice device)
        {
            //Alarm
            var alarm = device.GetRunData("alarm");

            if (alarm != null)
            {
                byte alarmValue = alarm.GetValue();
                // Any nonzero alarm value, such as 1, gives Alarm; zero or a missing record
                // defers.
                if (alarmValue > 0)
                {
                    return EnumDeviceStatus.Alarm;
                }
            }
            return base.Handle(device);
        }
    }

    internal class DeviceDisconnectedHandler : AbstractDeviceStatusHandler
    {
        public override EnumDeviceStatus Handle(IDevice device)
        {
            // disconnected
            if (!device.Connected)
            {
                return EnumDeviceStatus.Disconnected;
            }
            return base.Handle(device);
        }
    }

    internal class DeviceModeHandler : AbstractDeviceStatusHandler
    {
        public override EnumDeviceStatus Handle(IDevice device)
        {
            // Device mode
            var mode = device.GetRunData("state");
            if (mode != null)
            {
                return mode.GetValue();
            }

            return EnumDeviceStatus.Connected;
        }
    }

    internal class DeviceSubcriptionActiveHandler : AbstractDeviceStatusHandler
    {
        public override EnumDeviceStatus Handle(IDevice device)
        {
            // Subscription expiring
            if (device.ExpiringDate != new DateTime(1990, 01, 01) && device.ExpiringDate < DateTime.Today)
            {
                // 1 Jan 1990 counts as no expiry date; a date before today on a limited
                // subscription gives SubscriptionExpired.
                if (!device.UnlimitedSubscription)
                {
                    return EnumDeviceStatus.SubscriptionExpired;
                }
            }
            return base.Handle(device);
        }
    }
}
