using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using SelleVan.EditingUI;

namespace SelleVan.Common
{
	/// <summary>
	/// SelleVan Power Manager.
	/// </summary>
	/// <remarks>
	/// Prompts a warning dialog when the system runs on battery power.
	/// The warning dialog will show once when receiving power status change notification.
	/// </remarks>
	public class PowerManager : SingletonObject<PowerManager>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PowerManager"/> class.
		/// Private constructor.
		/// </summary>
		private PowerManager()
        {
        }

		#endregion

		#region Private Fields

		/// <summary>
		/// WParam for power status change.
		/// </summary>
		private const int PBT_APMPOWERSTATUSCHANGE = 0x000A;

		/// <summary>
		/// WndProc checks this flag before querying the power status. It is set only when battery
		/// power is found and is never cleared here.
		/// </summary>
		private bool _batteryMsgReported;
		private HwndSource _hwndSource;

		#endregion

		#region Public Methods

		/// <summary>
		/// Register Power Events.
		/// </summary>
		/// <param name="hwndSource">Window HwndSource.</param>
		public void RegisterWindowHook(HwndSource hwndSource)
		{
			if (hwndSource == null)
			{
				return;
			}
			_hwndSource = hwndSource;
			// Only the last source passed is remembered, and RemoveWindowHook detaches from that
			// one alone.
			_hwndSource.AddHook(WndProc);
		}

		/// <summary>
		/// Remove Window Hook.
		/// </summary>
		public void RemoveWindowHook()
		{
			if (_hwndSource == null)
			{
				return;
			}
			_hwndSource.RemoveHook(WndProc);
		}

		/// <summary>
		/// Check Power Status.
		/// </summary>
		/// <returns>Power Status. True if running on battery.</returns>
		/// <remarks>
		/// We query the system power status now.
		/// ACLineStatus:
		/// 0 Offline
		/// 1 AC power is connected
		/// 255 Unknown
		/// </remarks>
		public bool CheckACPowerStatus()
		{
			var status = new NativeMethods.SystemPowerStatus();
			// If the status query fails, battery use counts as not detected and false is returned.
			if (NativeMethods.GetSystemPowerStatus(ref status))
			{
				// Only 0 counts as battery; 1 (AC) and 255 (unknown) both return false.
				if (status.ACLineStatus == 0)
				{
					// The flag is set before the warning query, so power messages arriving while
					// it is open do not start a second warning.
					_batteryMsgReported = true;
					ContinueQueryHelper.GetQueryResult(QueryType.WarningForBattery);
                    return true;
				}
			}
			return false;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Window message processing handler.
		/// </summary>
		/// <param name="hwnd">Window.</param>
		/// <param name="msg">Message.</param>
		/// <param name="wParam">First parameter of message.</param>
		/// <param name="lParam">Second parameter of message.</param>
		/// <param name="handled">
		///	If null, the return value will be sent to the window hwnd.
		///	If the message has been handled, this parameter should be set to true.
		///	Otherwise it is false.
		///	</param>
		/// <returns>
		///	The value returned to the calling window hwnd.
		///	Valid only if handled is set to true.
		///	</returns>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == NativeMethods.WM_POWERBROADCAST && wParam == (IntPtr)PBT_APMPOWERSTATUSCHANGE)
			{
				if (!_batteryMsgReported)
				{
					CheckACPowerStatus();
					// The message is marked handled only until the warning has been triggered.
					// Later power messages pass on untouched.
					handled = true;
				}
			}

			return IntPtr.Zero;
		}

		#endregion
	}
}
