/*
 * Watches for USB device arrival and removal through Windows device-change notifications sent to a
 * WPF window. The constructor adds a message hook to the window and registers that window for USB
 * device-interface broadcasts. The hook reads each arrival or removal message, extracts the device
 * interface path and raises DeviceArrived or DeviceRemoved with it. Dispose unregisters the
 * notification and removes the hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Utilities.Win32;
using static Utilities.Win32.User32;

namespace Service.Android.Connection
{
	public class USBDeviceMonitor : IDisposable
	{
		public event Action<string> DeviceArrived;
		public event Action<string> DeviceRemoved;

		private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

		private HwndSource _source;

		public USBDeviceMonitor(IntPtr windowHandle)
		{
			_notificationHandle = IntPtr.Zero;
			RegisterDeviceNotifier(windowHandle);
		}

		private void RegisterDeviceNotifier(IntPtr handle)
		{
			_source = HwndSource.FromHwnd(handle);
			_source.AddHook(WndProc);

			DEV_BCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new DEV_BCAST_DEVICEINTERFACE();
			devBroadcastDeviceInterface.dbcc_size = Marshal.SizeOf(typeof(DEV_BCAST_DEVICEINTERFACE));
			devBroadcastDeviceInterface.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
			devBroadcastDeviceInterface.dbcc_classguid = User32.GUID_DEVINTERFACE_USB_DEVICE;

			// The filter structure lives in unmanaged memory only for the registration call and is
			// freed as soon as RegisterDeviceNotification returns.
			IntPtr devBroadcastDeviceInterfaceHandle = Marshal.AllocHGlobal(Marshal.SizeOf<DEV_BCAST_DEVICEINTERFACE>(devBroadcastDeviceInterface));
			Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceHandle, false);

			_notificationHandle = User32.RegisterDeviceNotification(handle, devBroadcastDeviceInterfaceHandle, User32.DEVICE_NOTIFY_WINDOW_HANDLE);
			Marshal.FreeHGlobal(devBroadcastDeviceInterfaceHandle);
		}

		// USB插拔事件监听，用来检查手机存在.
		private IntPtr _notificationHandle = IntPtr.Zero;

		public void Dispose()
		{
			if (_notificationHandle != IntPtr.Zero)
			{
				User32.UnregisterDeviceNotification(_notificationHandle);
				_notificationHandle = IntPtr.Zero;
			}

			if (_source != null)
			{
				_source.RemoveHook(WndProc);
			}
		}

		private IntPtr WndProc(
			IntPtr hwnd, int msg,
			IntPtr wParam, IntPtr lParam,
			ref bool handled)
		{
			// WM_DEVICECHANGE = 0x0219, DBT_DEVICEARRIVAL = 0x8000, DBT_DEVICEREMOVECOMPLETE = 0x8004
			if (msg == User32.WM_DEVICECHANGE)
			{
				// Only arrival and remove-complete events are handled; other device-change codes,
				// and broadcasts that are not device interfaces, raise nothing.
				int eventType = wParam.ToInt32();
				if (eventType == User32.DBT_DEVICEARRIVAL)
				{
					string deviceId = GetDeviceId(lParam);
					if (deviceId != null)
					{
						DeviceArrived?.Invoke(deviceId);
					}
				}
				else if (eventType == User32.DBT_DEVICEREMOVECOMPLETE)
				{
					string deviceId = GetDeviceId(lParam);
					if (deviceId != null)
					{
						DeviceRemoved?.Invoke(deviceId);
					}
				}
			}

			// The message is left unhandled with a zero result, so WPF and any other hooks still
			// process it.
			return IntPtr.Zero;
		}

		private string GetDeviceId(IntPtr lParam)
		{
			// The common header is read first because other broadcast types have a different
			// layout; the full interface structure is read only after the type is confirmed.
			DEV_BCAST_HDR hdr = Marshal.PtrToStructure<DEV_BCAST_HDR>(lParam);
			if (hdr.dbch_devicetype != DBT_DEVTYP_DEVICEINTERFACE)
				return null;

			DEV_BCAST_DEVICEINTERFACE devInterface = Marshal.PtrToStructure<DEV_BCAST_DEVICEINTERFACE>(lParam);

			// 将dbcc_name转为字符串
			return Marshal.PtrToStringAuto(lParam + (int)Marshal.OffsetOf<DEV_BCAST_DEVICEINTERFACE>("dbcc_name"));
		}

	}
}
