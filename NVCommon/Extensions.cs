using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace SelleVan.Common
{
    public static class Extensions
    {
        public static void TryInvoke(this Dispatcher dispatcher, Action action)
        {
            TryInvoke(dispatcher, DispatcherPriority.Send, action);
        }

        /// <summary>
        /// Runs the action on the dispatcher's thread and waits for it, unless the dispatcher is
        /// shutting down.
        /// </summary>
        public static void TryInvoke(this Dispatcher dispatcher, DispatcherPriority priority, Action action)
        {
            if (!dispatcher.HasShutdownStarted)
            {
                dispatcher.Invoke(action, priority);
            }
        }

        /// <summary>
        /// The first visual descendant of the given type, or null.
        /// </summary>
        public static DependencyObject FindChildByType(this DependencyObject parent, Type type)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                DependencyObject found = type.IsInstanceOfType(child) ? child : child.FindChildByType(type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The object itself or its nearest ancestor of type T, or null.
        /// </summary>
        public static T TryFindSelfOrAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as T;
        }
    }
}
