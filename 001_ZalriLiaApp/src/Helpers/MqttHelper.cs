/*
 * Keeps one shared MQTT connection for the app and routes incoming device messages into the
 * session's device models. MqttInit must run first to set the broker and resolve the notification
 * manager. StartAsync then creates the client and wires the connected, disconnected and message
 * handlers. On connect, the run, connection, GPS and response topics of each session device are
 * subscribed, plus the setup topics of the device open in the detail page. Disconnects mark every
 * device offline and drive both a 5 second reconnect and a 60 second timer check, which share the
 * timerIsStarted and IsSleeping flags.
 */
using System;
using System.Buffers;
using System.Threading.Tasks;
using ZalriLia.App.Interfaces;
using ZalriLia.App.LocalNotifications;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.App.Views.Popup;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using MQTTnet;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalriLia.App.Helpers
{
    public static class MqttHelper
    {   
        /// <summary>
        /// Resolved in MqttInit; the run-message path uses it to send alarm notifications.
        /// </summary>
        private static INotificationManager notificationManager;

        /// <summary>
        /// Return the connection status to Mqtt broker
        /// </summary>
        internal static bool IsConnected
        {
            get
            {
                // False before StartAsync has created a client, and false while that client is
                // disconnected.
                return
                    MqttClient != null
                    && MqttClient.IsConnected;
            }
        }

        /// <summary>
        /// Host name set by MqttInit and read by StartAsync, together with ConstantHelper.MqttPort.
        /// </summary>
        public static string Broker { get; private set; }

        /// <summary>
        /// Together with AwaitingFromSerial and UserId, decides whether a DVC response is stored in
        /// DeviceResponse; all of them must match in MessageReceivedHandler.
        /// </summary>
        internal static bool IsBusy { get; set; }
        internal static string AwaitingFromSerial { get; set; }
        internal static EnumDeviceResponse? DeviceResponse { get; set; }
        /// <summary>
        /// Client id expected in a response header. It is reset to null once a matching response is
        /// stored, so later responses are ignored until SetUserId runs again.
        /// </summary>
        internal static byte?              UserId         {  get; set;  }

        internal static void SetUserId()
        {
            // Next(160, 256) yields 160 to 255, which fits in a byte. The seed is the current
            // millisecond (0 to 999), so two calls in the same millisecond give the same id.
            UserId = (byte) new Random(DateTime.Now.Millisecond).Next(160, 256);
        }

        public static IMqttClient MqttClient { get; private set; }

        internal static EventHandler OnResuming;

        public static async Task StartAsync()
        {
            // A fresh GUID gives each session a distinct client id, and a clean session means the
            // broker keeps no subscriptions from earlier sessions, so connected must subscribe
            // again every time.
            var options = new MqttClientOptionsBuilder()
                    .WithClientId("AppSession-" + Guid.NewGuid().ToString())
                    .WithTcpServer(Broker, ConstantHelper.MqttPort)
                    .WithCleanSession(true)
                    .Build();

            // The local copy is captured by the disconnected handler, so its delayed reconnect
            // only runs while this client is still the current MqttClient. A later StartAsync
            // stops the old client's retries.
            var client = MqttClient = new MqttClientFactory().CreateMqttClient();
            MqttClient.ApplicationMessageReceivedAsync += MessageReceivedHandler;
            MqttClient.DisconnectedAsync += arg => disconnected(arg, client);
            MqttClient.ConnectedAsync += connected;
            try
            {
                await MqttClient.ConnectAsync(options);
            }
            catch
            {
                // A broker that cannot be reached raises the disconnected handler, which retries.
            }
        }

        /// <summary>
        /// Return if mqtt connection is on hold, to allow a temporarily disconnection
        /// not visibile to various viewports
        /// </summary>
        public static bool IsSleeping { get; set;}

        /// <summary>
        /// Allows to disconnect from the server without notifyng to the
        ///  viewport of disconnection.
        /// Used when some notification ipen routed view detail page. 
        /// </summary>
        public static void Sleep()
        {
            try
            {
                // The disconnected handler checks IsSleeping and skips the connection check while
                // it is true. Clearing timerIsStarted lets a later CheckConnection arm the timer
                // again.
                IsSleeping = true;
                timerIsStarted = false;
            }
            catch (Exception ex)
            {
                var s = ex.Message;
            }
        }

        public static void Resume()
        {
        }
       
        public static void  MqttInit(string broker) 
        {
            // Must run before StartAsync, because Broker is read when the client options are
            // built.
            Broker              = broker;
            notificationManager = DependencyService.Get<INotificationManager>();
        }
       

        public static async void UnsubscribeDetails(string serial)
        {
            try
            {
                if (MqttClient != null && MqttClient.IsConnected)
                {
                    // The # wildcard covers every setup subtopic of this device, for example
                    // APP/1234/STP/anything.
                    await  MqttClient.UnsubscribeAsync($"APP/{serial}/STP/#");
                }
            }
            catch (Exception ex)
            {
                var s = ex.Message;
            }
        }

        public static async Task SubscribeDetails(string serial)
        {
            try
            {
                if (MqttClient != null && MqttClient.IsConnected)
                {
                    await MqttClient.SubscribeAsync($"APP/{serial}/STP/#");
                }
            }
            catch (Exception ex)
            {
                var s = ex.Message;
            }
        }

        /// <summary>
        /// Returns true even when the client is disconnected and nothing was subscribed. It returns
        /// false only when a subscribe throws, and devices handled before that stay subscribed.
        /// </summary>
        public static async Task<bool> Subscribe()
        {
            try
            {
                if (IsConnected)
                {
                    foreach (var device in ID4Session.Devices)
                    {
                        await MqttClient.SubscribeAsync($"APP/{device.Serial}/RUN");
                        await MqttClient.SubscribeAsync($"APP/CON/{device.Serial}");
                        await MqttClient.SubscribeAsync($"APP/GPS/{device.Serial}");
                        // Adds DVC/{serial}/RES, the topic that carries command responses.
                        await SubscribeResponseAsync(device.Serial);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                var s = ex.Message;
                return false;
            }
        }

        public static async void UnSubscribe()
        {
            try
            {
                // Does nothing unless the client exists, is connected and the session has a device
                // list.
                if (MqttClient != null && MqttClient.IsConnected &&
                    ID4Session.Devices != null && IsConnected)
                {
                    foreach (var device in ID4Session.Devices)
                    {
                        // Drops GPS updates for every device. The response topic is subscribed
                        // again only for devices other than the one open in the detail page, and
                        // only while a detail page is open.
                        await MqttClient.UnsubscribeAsync($"APP/GPS/{device.Serial}");
                        if (DeviceDetailPage.CurrentDevice != null &&
                            DeviceDetailPage.CurrentDevice.Serial != device.Serial)
                        {
                            await SubscribeResponseAsync(device.Serial);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var s = ex.Message;
            }
        }

        private static async Task connected(MqttClientConnectedEventArgs arg)
        {
            // Runs on the UI thread and waits for the device loop, so the open detail device gets
            // its setup topics after the general ones.
            await Device.InvokeOnMainThreadAsync(() => Subscribe());
           
            if (DeviceDetailPage.CurrentDevice != null)
                await Device.InvokeOnMainThreadAsync(() => SubscribeDetails(DeviceDetailPage.CurrentDevice.Serial));

        }

        /// <summary>
        /// Serves as the immediate check and as the 60 second timer callback; the timer keeps
        /// repeating while this returns true. When connected, it clears the flag and returns false,
        /// which stops the timer. When disconnected with internet access, it queues StartAsync, but
        /// only if no client exists yet. It returns true only while a client exists and is still
        /// disconnected; with no client it returns false.
        /// </summary>
        private static bool _Resume()
        {
            var net = Connectivity.NetworkAccess;
            if(MqttClient?.IsConnected == true)
            {
                timerIsStarted = false;
            }
            else
            {
                if (net == NetworkAccess.Internet)
                {
                    Device.InvokeOnMainThreadAsync(async() =>
                    {
                        if (MqttClient == null)
                            await StartAsync();
                    });
                }

                // Connecting an existing client is left to the disconnected handler's retry; this
                // only decides whether the timer keeps running.
                timerIsStarted = MqttClient != null && (!MqttClient.IsConnected);
            }

            return timerIsStarted;
        }

        static void CheckConnection()
        {
            // Acts only when disconnected and no check is already running. The flag is set first
            // so re-entry from another disconnect is blocked.
            if (!IsConnected && !timerIsStarted)
            {
                timerIsStarted = true;

                // A 60 second timer starts only when the immediate attempt returns false.
                if (!_Resume())
                    Device.StartTimer(
                        TimeSpan.FromSeconds(60),
                        _Resume);
            }
        }



        public static bool CheckPayloads { get; internal set; }

        private static bool timerIsStarted;

        private static async Task disconnected(MqttClientDisconnectedEventArgs arg, IMqttClient client)
        {
            try
            {
                // Device flags are changed on the UI thread because view models bound to them are
                // updated.
                await Device.InvokeOnMainThreadAsync(() =>
                    {
                        
                        foreach (var device in ID4Session.Devices)
                        {
                            device.Connected = false;
                            // Status is recomputed after Connected is cleared, so it reflects the
                            // offline state.
                            device.Status    = APIHelper.GetStatus(device);
                        }

                        // A sleeping connection or a running check suppresses the new connection
                        // check.
                        if (!IsSleeping && !timerIsStarted)
                        {
                            CheckConnection();
                        }
                    });
            }
            catch { }

            // A failed retry raises this handler again, so the newest client tries the broker every
            // 5 seconds.
            await Task.Delay(TimeSpan.FromSeconds(5));
            // If StartAsync has since replaced MqttClient, the old client stops retrying here.
            // When the reconnect fails, this handler fires again, giving a retry about every 5
            // seconds.
            if (client == MqttClient)
            {
                try
                {
                    await client.ConnectAsync(client.Options);
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns false only when subscribing throws; when disconnected it subscribes nothing and
        /// still returns true.
        /// </summary>
        public static async Task<bool> SubscribeResponseAsync(string serial)
        {
            try
            {
                if (IsConnected)
                    await MqttClient.SubscribeAsync($"DVC/{serial}/RES");
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static async void UnsubscribeDevice(string serial)
        {
            if (MqttClient != null && MqttClient.IsConnected)
            {
                // The APP/{serial}/# wildcard also covers the RUN and STP topics of this device.
                await MqttClient.UnsubscribeAsync($"{serial}");
                await MqttClient.UnsubscribeAsync($"APP/{serial}/#");
                await MqttClient.UnsubscribeAsync($"APP/CON/{serial}");
                await MqttClient.UnsubscribeAsync($"APP/GPS/{serial}");
            }
        }

        static async Task MessageReceivedHandler(MqttApplicationMessageReceivedEventArgs arg)
        {
            // Declared outside the try so the catch can unsubscribe by it. It is still empty if
            // the failure happens before a case assigns it.
            var serial = string.Empty;
            try
            {
                var topic = arg.ApplicationMessage.Topic;
                var payload = arg.ApplicationMessage.Payload.ToArray();
                // ConnectionState is the fallback, so any topic matching none of the tests below
                // is parsed as a connection status.
                TopicType topicType =  TopicType.ConnectionState;
              
                if (topic.StartsWith("DVC") && topic.EndsWith("RES"))
                {
                    topicType = TopicType.Response;
                }
 


                // Later tests override earlier ones. APP/GPS/1234 ends as GpsData and APP/CON/1234
                // as ConnectionState, even if earlier substrings matched.
                if (topic.StartsWith("APP"))
                {
                    if (topic.Contains("STP")) topicType = TopicType.DetailSetup;
       
                    if (topic.Contains("RUN")) topicType = TopicType.DetailRun;
  
                    if (topic.Contains("EVT")) topicType = TopicType.EventData;

                    if (topic.EndsWith("DVC")) topicType = TopicType.DeviceData;

                    if (topic.Contains("FRW")) topicType = TopicType.FirmwareState;

                    if (topic.StartsWith("APP/GPS")) topicType = TopicType.GpsData;

                    if (topic.StartsWith("APP/CON")) topicType = TopicType.ConnectionState;
                }

                // For APP/1234/RUN the serial is split[1], "1234"; for APP/CON/1234 or
                // APP/GPS/1234 it is split[2].
                var split = topic.Split('/');

                ID4Device device = null;

                LibID4Header header =  new LibID4Header(serial);

                switch(topicType)
                {
                    case TopicType.Response:

                        serial = split[1];
                        header = LibID4Header.GetHeader(serial, payload);

                        // The response is stored only for the awaited serial, the client id set by
                        // SetUserId, while IsBusy is true, and only when it is not a plain
                        // Acknowledge. Clearing UserId makes the first such response the one that
                        // counts.
                        if (serial == AwaitingFromSerial)
                        {
                            if (UserId != null && IsBusy)
                            {
                                if (header.ClientId == UserId && 
                                    header.DeviceResponse != EnumDeviceResponse.Acknowledge)
                                {
                                    DeviceResponse  = header.DeviceResponse;
                                    UserId          = null;
                                }
                            }
                        }
                        break;

                    case TopicType.DetailRun:

                        serial = split[1];

                        // The full device model is updated only for the device open in the detail
                        // page. The lightweight list view model below is updated for any serial it
                        // holds.
                        if (DeviceDetailPage.CurrentDevice?.Serial == serial)
                        {
                            device = ID4Session.Devices[serial];

                            await device.HandlePayloadAsync(EnumMqttDefaultTopics.Run, payload);
                            if (device != null)
                            {
                                if (device.Status == EnumDeviceStatus.StatusAlarm)
                                {
                                    if (DeviceDetailPage.CurrentDevice?.Serial != serial)
                                    {
                                        var title = AppResources.lblAlarm + "! " + device.DeviceName;
                                        var description = device.GetAlarm() ?? "";
                                        notificationManager.SendNotification(title, description, Convert.ToInt32(serial));
                                    }
                                }
                            }


                        }

                        ID4Session.LightDevices.TryGetValue(serial, out ID4LightDeviceViewModel lightVM);
                        if (lightVM != null)
                        {
                            lightVM.SetPayload(payload);
                        }

                        break;
                    case TopicType.DetailSetup:
                        serial = split[1];

                        device = ID4Session.Devices[serial];

                        header = LibID4Header.GetHeader(serial, payload);
                        // The payload is passed on only when the header parses without errors,
                        // routed by the server index the header carries.
                        if (!header.HasErrors)
                            await device.HandlePayloadAsync(header.GetServerIdx(), header.Message);

                        // Group rows are recoloured after every setup message, whether or not the
                        // header had errors.
                        if (ID4Session.GroupsToRefresh != null)
                        {
                            foreach(var group in ID4Session.GroupsToRefresh)
                            {
                                group.RefreshRowBackgroundColor();
                            }
                        }

                        break;
                    // These three cases only look the device up; the payload itself is not
                    // applied.
                    case TopicType.DeviceData:
                        serial = split[1];
                        device = ID4Session.Devices[serial];

                        header = LibID4Header.GetHeader(serial, payload);


                        break;
                    case TopicType.EventData:

                        serial = split[1];
                        device = ID4Session.Devices[serial];

                        break;
                    case TopicType.FirmwareState:

                        serial = split[1];
                        device = ID4Session.Devices[serial];

                        break;

                    case TopicType.ConnectionState:

                        serial = split[2];

                        LibDVCStatus status = new LibDVCStatus();
                        // The connection, warning count and status all come from this parsed
                        // payload; Warnings becomes true for any count above zero.
                        status.SetIncomingBuffer(payload);

                        if (DeviceDetailPage.CurrentDevice?.Serial == serial)
                        {
                            device                  = ID4Session.Devices[serial];
                            device.Connected        = status.Connected;
                            device.WarningsCount    = status.Warnings;
                            device.Warnings         = (status.Warnings) > 0;
                            device.Status           = status.Status;

                        }

                        ID4Session.LightDevices.TryGetValue(serial, out ID4LightDeviceViewModel lvm);
                        if (lvm != null)
                        {
                            lvm.Connected = status.Connected;
                            lvm.WarningsCount = status.Warnings;
                            lvm.Warnings = (status.Warnings) > 0;
                            lvm.Status = status.Status;
                        }
                        break;

                    case TopicType.GpsData:

                        serial = split[2];
                        device = ID4Session.Devices[serial];
                        // A GPS payload must be exactly 16 bytes: two doubles in platform byte
                        // order, latitude at offset 0 and longitude at offset 8. Any other length
                        // is ignored.
                        if (payload.Length == 16)
                        {
                            var latitude = BitConverter.ToDouble(payload, 0);
                            var longitude = BitConverter.ToDouble(payload, 8);
                            device.Latitude = latitude;
                            device.Longitude = longitude;
                            device.GPSRefreshed();
                        }

                        break;
                  }
              
            }
            catch (Exception te)
            {
                // A NullReferenceException drops every detail and device subscription for that
                // serial, so its messages stop arriving. Other exceptions are swallowed.
                if (te is NullReferenceException)
                {
                    UnsubscribeDetails(serial);
                    UnsubscribeDevice(serial);
                }
                serial = null;
            }
            await Task.CompletedTask;
        }

    }

    /// <summary>
    /// Message kind chosen per topic in MessageReceivedHandler; it selects how the payload is
    /// parsed and which serial segment is read.
    /// </summary>
    enum TopicType
    {
        Response,
        DetailRun,
        DetailSetup,
        ConnectionState,
        GpsData,
        FirmwareState,
        DeviceData,
        EventData
    }
}
