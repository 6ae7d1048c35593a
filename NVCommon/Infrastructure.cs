using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace SelleVan.Common
{
    /// <summary>
    /// Base of a class with one instance, made through its private constructor on first use.
    /// </summary>
    public class SingletonObject<T> where T : class
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance => _instance.Value;
    }

    /// <summary>
    /// Base of a class written to XML: Version records the definition it was written with.
    /// </summary>
    public abstract class SerializableObject
    {
        public int Version { get; set; }

        [XmlIgnore]
        public abstract int DefinitionVersion { get; }
    }

    public static class NVTrace
    {
        public static void TraceOutput(string message)
        {
            Trace.TraceInformation(message);
        }

        public static void ErrorOutput(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }

        public static void ExceptionOutput(Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }

    /// <summary>
    /// An event that subscribers receive with its payload.
    /// </summary>
    public class EventBase<TPayload>
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscribers)
            {
                _subscribers.Add(action);
            }
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscribers)
            {
                _subscribers.Remove(action);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }
            foreach (var subscriber in subscribers)
            {
                subscriber(payload);
            }
        }
    }

    public class NotifySwitchPageEventArgs : EventArgs
    {
        public NotifySwitchPageEventArgs(int oldPage, int newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }

        public int OldPage { get; private set; }
        public int NewPage { get; private set; }
    }

    public class NotifySwitchPageEvent : EventBase<NotifySwitchPageEventArgs>
    {
    }

    public class NotifyCloseModelessDialogEvent : EventBase<EventArgs>
    {
    }

    /// <summary>
    /// When usage data was last collected, kept in the configuration.
    /// </summary>
    public static class UserDataConfig
    {
        public static Configuration.UserDataSection UserData => AppSolution.Configuration.UserData;

        /// <summary>
        /// Records this collection, so the next one is due a full interval later.
        /// </summary>
        public static void Reset()
        {
            UserData.LastDataCollectTime = DateTime.Now;
            AppSolution.Configuration.Save();
        }
    }
}

namespace SelleVan.Common.Local
{
    /// <summary>
    /// The program's folder under the user's local application data.
    /// </summary>
    public static class AppData
    {
        public static string AppDataFolder
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelleVan");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// Where the open project is auto-saved; its files are temporary.
        /// </summary>
        public static string AutoSaveFolder => Path.Combine(AppDataFolder, "AutoSave");

        /// <summary>
        /// Removes the temporary files the program keeps in its folder.
        /// </summary>
        public static void CleanAll()
        {
            if (Directory.Exists(AutoSaveFolder))
            {
                Directory.Delete(AutoSaveFolder, true);
            }
        }
    }
}
