/*
 * Exposes a process-wide singleton that forwards device-connection events from
 * DeviceConnection.Instance to its own subscribers and passes a few calls through.
 * MonitorConnection attaches the handlers once and then starts monitoring. From then on, each
 * event raised by the shared connection is re-raised here. The Apple helpers use the stored
 * connection, so they need MonitorConnection to have run first.
 */
using System;
using Core.Connection;
using Core.Connection.Android.Enums;
using Core.Connection.Android.Model;
namespace Service.Android.Connection
{


	public class AndroidConnect
	{

		private static AndroidConnect _androidConnect;

		public event Func<MonitorErrorType, bool> MonitorErrorEvent;
		public event Func<MobileDevice, bool> DeviceConnectingEvent;
		public event Action<ConnectMessageType, MobileDevice> DeviceConnectingMessageEvent;
		public event Action<MobileDevice> DeviceConnectedEvent;
		public event Func<ConnectErrorModel, bool> DeviceConnectFailedEvent;
		public event Action<MobileDevice> DeviceDisconnectedEvent;
		public event Action<bool> FirstCheckDevice;
		public event Action<string> AppleConnectTimeOutEvent;
		/// <summary>
		/// A public field rather than an event, so any caller can replace or clear the handlers
		/// assigned to it.
		/// </summary>
		public Action USBInsertEvent;

		public static AndroidConnect Instance
		{
			get
			{
				// Double-checked locking: the first check avoids taking the lock after creation,
				// and the second check inside the lock stops two racing threads from each building
				// an instance.
				if (_androidConnect == null)
				{
					lock (_lockInit)
					{
						if (_androidConnect == null)
						{
							_androidConnect = new AndroidConnect();
						}
					}
				}
				return _androidConnect;
			}
		}

		DeviceConnection connection;
		bool isRegisterEvent = false;

		AndroidConnect()
		{

		}


		public void MonitorConnection(IntPtr handle)
		{
			// The flag ensures the forwarding handlers are attached only once, so repeated calls
			// to MonitorConnection never raise events twice; monitoring is still restarted with
			// the new handle on each call.
			if (!isRegisterEvent)
			{
				isRegisterEvent = true;
				RegistEvent();
			}
			DeviceConnection.Instance.StartMonitor(handle);
		}

		public void CloseConnection()
		{
			DeviceConnection.Instance.CloseConnection();
		}

		void RegistEvent()
		{
			// The field stays null until this point, so RefreshApple and the Add/Remove helpers
			// below throw if called before MonitorConnection.
			connection = DeviceConnection.Instance;
			connection.USBInsertEvent += Connection_USBInsertEvent;
			connection.DeviceConnectingEvent += Connection_DeviceConnectingEvent;
			connection.DeviceConnectingMessageEvent += Connection_DeviceConnectingMessageEvent;
			connection.DeviceConnectFailedEvent += Connection_DeviceConnectFailedEvent;
			connection.DeviceConnectedEvent += Connection_DeviceConnectedEvent;
			connection.DeviceDisconnectedEvent += Connection_DeviceDisconnectedEvent;
			connection.FirstCheckDevice += OnNoDevice;
			connection.AppleConnectTimeOutEvent += Connection_AppleConnectTimeOutEvent;
		}

		void Connection_AppleConnectTimeOutEvent(string uuid)
		{
			AppleConnectTimeOutEvent?.Invoke(uuid);
		}

		void OnNoDevice(bool deviceAvailiable)
		{
			FirstCheckDevice?.Invoke(deviceAvailiable);
		}

		void Connection_USBInsertEvent()
		{
			USBInsertEvent?.Invoke();
		}

		bool Connection_DeviceConnectFailedEvent(ConnectErrorModel arg)
		{
			// With no subscriber, a failed connection reports false to the shared connection.
			if (null == DeviceConnectFailedEvent)
				return false;
			return DeviceConnectFailedEvent(arg);
		}

		public int CheckDeviceConnectStatus(string serialNumber, string vid)
		{
			// Goes straight to the shared connection service and needs no prior registration.
			return Core.Connection.DeviceConnection.Instance.connectService.CheckDeviceConnectStatus(serialNumber, vid);
		}

		bool Connection_DeviceConnectingEvent(MobileDevice arg)
		{
			// With no subscriber, a device is allowed to connect by returning true; with several
			// subscribers, the delegate call yields the last handler's result.
			if (null == DeviceConnectingEvent) return true;

			return DeviceConnectingEvent(arg);
		}

		void Connection_DeviceConnectingMessageEvent(ConnectMessageType arg1, MobileDevice arg2)
		{
			DeviceConnectingMessageEvent?.Invoke(arg1, arg2);
		}

		void Connection_DeviceConnectedEvent(MobileDevice obj)
		{
			DeviceConnectedEvent?.Invoke(obj);
		}

		void Connection_DeviceDisconnectedEvent(MobileDevice device)
		{
			DeviceDisconnectedEvent?.Invoke(device);
		}

		public void RefreshApple() => connection.RefreshApple();

		public void AddAppleConnecting(string uuid) => connection.AddAppleConnecting(uuid);
		public void RemoveAppleConnecting(string uuid) => connection.RemoveAppleConnecting(uuid);

		public void AddAppleConnected(string uuid) => connection.AddAppleConnected(uuid);
		public void RemoveAppleConnected(string uuid) => connection.RemoveAppleConnected(uuid);

		static object _lockInit = new object();

	}
}
