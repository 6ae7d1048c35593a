using System;
using SelleVan.Common;
using SelleVan;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Ellemex.License;
using SelleVan.EditingUI;
using System.Threading;

namespace SelleVan.Common
{
	/// <summary>
	/// SelleVan user data helper.
	/// </summary>
	public class UserDataHelper
	{
		#region Constructor

		static UserDataHelper()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserDataHelper"/> class.
		/// </summary>
		public UserDataHelper()
		{
		}

		/// <summary>
		/// Gets the Singleton UserDataHelper.
		/// </summary>
		public static UserDataHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UserDataHelper();
				}
				return instance;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Start data collection.
		/// </summary>
		public void StartCollection()
		{
			try
			{
				if (!GAnalyticsHelper.Instance.CanCollectData)
				{
					return;
				}

				// Check collect time interval.
				try
				{
					// Reading the stored time works as a validity check. If it throws, the time is
					// reset to DateTime.MinValue, which makes collection due at once.
					Trace.TraceInformation(UserDataConfig.UserData.LastDataCollectTime.ToShortDateString());
				}
				catch (Exception)
				{
					UserDataConfig.UserData.LastDataCollectTime = DateTime.MinValue;
				}
				// Collection runs at most once per 30 days. Example: a last collection 10 days ago
				// returns here without starting anything.
				if (DateTime.Now - TimeSpan.FromDays(30) < UserDataConfig.UserData.LastDataCollectTime)
				{
					return;
				}

				// Delay-1-time by Timer.
				if (Interlocked.Increment(ref refStartup) == 1)
				{
					// refStartup lets only the first call on this instance create the timer. Later
					// calls, even after StopCollection, never start it again. The work begins 10
					// seconds later at background priority and needs Application.Current.
					_timer = new DispatcherTimer(TimeSpan.FromSeconds(10), DispatcherPriority.Background, Timer_Callback, Application.Current.Dispatcher);
					_timer.Start();
				}
			}
			catch (Exception err)
			{
				NVTrace.ExceptionOutput(err);
			}
		}

		/// <summary>
		/// Stop data collection.
		/// </summary>
		public void StopCollection()
		{
			if (_timer != null)
			{
				_timer.Stop();
				_timer = null;
			}

			if (_thread != null)
			{
				_thread.Abort();
				_thread = null;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Collection thread Callback.
		/// </summary>
		private void DataCollectionThread()
		{
			// Runs on a worker thread. UserDataConfig.Reset at the end is reached whether or not
			// the license check or tracking throws.
			IApplicationLicense license = null;
			try
			{
				license = Global.CheckAndInitLicense(App.EllemexAppId);
				if (license != null)
				{
					var prod = license.GetProductName();
					GAnalyticsHelper.Instance.TrackCustomData(prod);
				}
			}
			catch (Exception err)
			{
				if (license != null)
				{
					license.Dispose();
					license = null;
				}
				NVTrace.ExceptionOutput(err);
			}

			// Reset data-collecting control.
			UserDataConfig.Reset();
		}

		/// <summary>
		/// Timer Callback.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event args.</param>
		private void Timer_Callback(object sender, EventArgs e)
		{
			if (_timer != null)
			{
				_timer.Stop();
				_timer = null;
			}
			
			if (_thread == null)
			{
				// The collection moves off the dispatcher thread so the license check and tracking
				// do not block the UI.
				_thread = new Thread(DataCollectionThread);
				_thread.Start();
			}
		}

		#endregion

		#region Private Fields

		private static UserDataHelper instance;
		private Thread _thread;
		private DispatcherTimer _timer;
		private long refStartup;

		#endregion
	}
}
