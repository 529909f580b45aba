/*
 * Local notification contract: initialize, send now or at an optional time, receive, and observe
 * through NotificationReceived.
 */
using System;

namespace ZalriLia.App.LocalNotifications
{
	public interface INotificationManager
	{
		event EventHandler NotificationReceived;

		void Initialize();
		void SendNotification(string title, string message, int serial, DateTime? notifyTime = null);
		void ReceiveNotification(string title, string message, int serial);
	}
}
