using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace SelleVan.Common
{
    /// <summary>
    /// Application-wide services: the configuration, the events and the main window.
    /// </summary>
    public static class AppSolution
    {
        #region Fields

        private static readonly object _configurationLock = new object();
        private static Configuration _configuration;
        private static readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        #endregion

        #region Properties

        /// <summary>
        /// The configuration, read from its file on first use.
        /// </summary>
        public static Configuration Configuration
        {
            get
            {
                lock (_configurationLock)
                {
                    return _configuration ?? (_configuration = Configuration.Load());
                }
            }
        }

        public static Window MainWindow => Application.Current?.MainWindow;

        public static IntPtr MainWindowHandle => MainWindow == null ? IntPtr.Zero : new WindowInteropHelper(MainWindow).Handle;

        /// <summary>
        /// Memory, in megabytes, that the editing engine keeps free.
        /// </summary>
        public static long RemainMemory { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The one instance of an event type, made on first request.
        /// </summary>
        public static TEvent GetEvent<TEvent>() where TEvent : new()
        {
            lock (_events)
            {
                object instance;
                if (!_events.TryGetValue(typeof(TEvent), out instance))
                {
                    instance = new TEvent();
                    _events.Add(typeof(TEvent), instance);
                }
                return (TEvent)instance;
            }
        }

        public static void SetRemainMemory(long value)
        {
            RemainMemory = value;
        }

        #endregion
    }
}
