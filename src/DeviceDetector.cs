using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace SelleVan
{
	/// <summary>
	/// The param methods of device change event. 
	/// </summary>
	public class DeviceDetectorEventArgs : EventArgs
	{
		public DeviceDetectorEventArgs(string path)
		{
			this.Path = path;
		}

		/// <summary>
		/// Event source path.
		/// </summary>
		public string Path { get; private set; }
	}

	/// <summary>
	/// The method of device changed event.
	/// </summary>
	public delegate void DeviceDetectorEventHandler(object sender, DeviceDetectorEventArgs e);

	/// <summary>
	/// The device change detector class.
	/// </summary>
	public static class DeviceDetector
	{
		/// <summary>
		/// WParam for device attached.
		/// </summary>
		private const uint DBT_DEVICEARRIVAL = 0x8000;

		/// <summary>
		/// WParam for device removed.
		/// </summary>
		private const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;

		/// <summary>
		/// Device type for logical volumes.
		/// </summary>
		private const uint DBT_DEVTYP_VOLUME = 0x00000002;
		
		/// <summary>
		/// DEV_BROADCAST_HDR structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct DEV_BROADCAST_HDR
		{
			public uint dbch_Size;
			public uint dbch_DeviceType;
			public uint dbch_Reserved;
		}

		/// <summary>
		/// DEV_BROADCAST_VOLUME structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct DEV_BROADCAST_VOLUME
		{
			/// <summary>
			/// Size of the structure, in bytes.This member must be 
			/// set to sizeof (DEV_BROADCAST_VOLUME).
			/// </summary>
			public uint dbcv_size;

			/// <summary>
			/// Set to DBT_DEVTYP_VOLUME.
			/// </summary>
			public uint dbcv_devicetype;

			/// <summary>
			/// Reserved; do not use.
			/// </summary>
			public uint dbcv_reserved;

			/// <summary>
			/// Bit-map of logical drives.
			/// </summary>
			public uint dbcv_unitmask;

			/// <summary>
			/// Identifies the type of event.
			/// </summary>
			public ushort dbcv_flags;
		}

		/// <summary>
		/// Occurs when device attached.
		/// </summary>
		public static event DeviceDetectorEventHandler DeviceArrived = delegate { };

		/// <summary>
		/// Occurs when device removed.
		/// </summary>
		public static event DeviceDetectorEventHandler DeviceRemoved = delegate { };

		/// <summary>
		/// Window message processing handler.
		/// </summary>
		/// <param name="msg">Message.</param>
		/// <param name="wParam">First parameter of message.</param>
		/// <param name="lParam">Second parameter of message.</param>
		/// <remarks>
		/// For disk not mounted, DBT_DEVICEREMOVECOMPLETE is not send to window.
		/// So register for WM_DEVICECHANGE message to monitor device change.
		/// Ensure the device broadcast parameters have the same structure as Marshal.SizeOf(lParam).
		/// If dbcv_flags=0, the volume is being attached or removed for all users.
		/// If dbcv_flags=DBV_INFORMATION, identical user profile is loaded.
		/// 
		/// Refer https://msdn.microsoft.com/en-us/library/bb775565(VS.85).aspx
		/// In an application that must filter for only logical volumes, 
		/// treat the dbcv_devicetype and dbcv_unitmask members of the DEV_BROADCAST_VOLUME structure as invalid, 
		/// and take the volume device interface class GUID, WM_DEVICECHANGE, DBT_DEVICEARRIVAL, .
		/// and DBT_DEVICEREMOVECOMPLETE as reliable indicators of a volume arrival or removal.
		/// The device broadcasts are received for changes on all volume mounts.
		/// </remarks>
		public static void HandleMessage(int msg, IntPtr wParam, IntPtr lParam)
		{
			// Every message except WM_DEVICECHANGE returns at once, so any window hook can forward
			// all its messages here.
			if (msg != NativeMethods.WM_DEVICECHANGE)
			{
				return;
			}
			// Disks not mounted are not send DBT_DEVICEREMOVECOMPLETE.
			if ((wParam != (IntPtr)DBT_DEVICEARRIVAL) && (wParam != (IntPtr)DBT_DEVICEREMOVECOMPLETE))
			{
				return;
			}

			// Only arrivals and completed removals get this far. The header is read first because
			// lParam may point at a structure for another device type. Only volumes are read in
			// full.
			var dev = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
			if (dev.dbch_DeviceType != DBT_DEVTYP_VOLUME)
			{
				return;
			}

			// The volume layout is read only after the header reports a volume, since other device
			// types carry different structures.
			var vol = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));
			// Both events start with an empty delegate, so invoking one never hits null even with
			// no subscribers.
			DeviceDetectorEventHandler eventFired = (wParam == (IntPtr)DBT_DEVICEARRIVAL) ? DeviceArrived : DeviceRemoved;
			// Bit i of the unit mask stands for drive letter 'A'+i. The mask shifts right each
			// pass, so 32 passes cover every bit. Example: mask 0x14 (bits 2 and 4) raises the
			// event for C:\ and then E:\.
			for (int i = 0; i < 32; ++i)
			{
				if ((vol.dbcv_unitmask & 0x01) != 0)
				{
					// The event is raised once per set bit with a null sender and only the root
					// path, such as "D:\".
					eventFired(null, new DeviceDetectorEventArgs($"{(char)('A' + i)}:\\"));
				}
				vol.dbcv_unitmask >>= 1;
			}
		}
	}
}
