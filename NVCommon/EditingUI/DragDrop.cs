using System.IO;
using System.Linq;
using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Handles the drag events of the element it is attached to.
    /// </summary>
    public interface IDragDropHandler
    {
        void OnDragEnter(object sender, DragEventArgs e);
        void OnDragOver(object sender, DragEventArgs e);
        void OnDragLeave(object sender, DragEventArgs e);
        void OnDrop(object sender, DragEventArgs e);
        void OnCancelDragLeave(DragEventArgs e);
    }

    public static class DragDropHelper
    {
        /// <summary>
        /// Attached to an element, makes it a drop target whose drag events go to the handler.
        /// </summary>
        public static readonly DependencyProperty DragDropHandlerProperty = DependencyProperty.RegisterAttached(
            "DragDropHandler", typeof(IDragDropHandler), typeof(DragDropHelper), new PropertyMetadata(null, OnDragDropHandlerChanged));

        public static IDragDropHandler GetDragDropHandler(DependencyObject element)
        {
            return (IDragDropHandler)element.GetValue(DragDropHandlerProperty);
        }

        public static void SetDragDropHandler(DependencyObject element, IDragDropHandler value)
        {
            element.SetValue(DragDropHandlerProperty, value);
        }

        private static void OnDragDropHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = e.NewValue != null;
            element.DragEnter -= DragEnter;
            element.DragEnter += DragEnter;
            element.DragOver -= DragOver;
            element.DragOver += DragOver;
            element.DragLeave -= DragLeave;
            element.DragLeave += DragLeave;
            element.Drop -= Drop;
            element.Drop += Drop;
        }

        private static void DragEnter(object sender, DragEventArgs e) => GetDragDropHandler((DependencyObject)sender)?.OnDragEnter(sender, e);
        private static void DragOver(object sender, DragEventArgs e) => GetDragDropHandler((DependencyObject)sender)?.OnDragOver(sender, e);
        private static void DragLeave(object sender, DragEventArgs e) => GetDragDropHandler((DependencyObject)sender)?.OnDragLeave(sender, e);
        private static void Drop(object sender, DragEventArgs e) => GetDragDropHandler((DependencyObject)sender)?.OnDrop(sender, e);

        /// <summary>
        /// Whether the drag carries file names, as one from Windows Explorer does.
        /// </summary>
        public static bool IsFromWindowsExplorer(DragEventArgs e)
        {
            return e.Data.GetDataPresent(DataFormats.FileDrop);
        }

        /// <summary>
        /// The dropped paths; with expandFolders, a folder stands for all the files under it.
        /// </summary>
        public static string[] GetDragFiles(DragEventArgs e, bool expandFolders)
        {
            var paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (paths == null || !expandFolders)
            {
                return paths;
            }
            return paths.SelectMany(path => Directory.Exists(path) ? Directory.GetFiles(path, "*", SearchOption.AllDirectories) : new[] { path }).ToArray();
        }
    }
}
