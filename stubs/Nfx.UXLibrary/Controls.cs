// Stand-in for the maker's window controls (Nfx.UXLibrary): plain WPF versions of the tool window,
// the window header and the resize border, and the display monitor helper.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ellemex.Framework.UXLibrary.Controls
{
    /// <summary>
    /// A small dialog window owned by the main window.
    /// </summary>
    public class ToolWindow : Window
    {
        public ToolWindow()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
    }

    /// <summary>
    /// Title of its window with minimize, maximize/restore and close buttons acting on it.
    /// </summary>
    public class WindowHeader : DockPanel
    {
        public static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register(
            "IsMaximized", typeof(bool), typeof(WindowHeader),
            new PropertyMetadata(false, (d, e) => ((WindowHeader)d)._maximizeButton.Content = (bool)e.NewValue ? "Restore" : "Maximize"));

        private readonly Button _maximizeButton;

        public WindowHeader()
        {
            LastChildFill = true;
            AddButton("Close", window => window.Close());
            _maximizeButton = AddButton("Maximize", window => window.WindowState =
                window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized);
            AddButton("Minimize", window => window.WindowState = WindowState.Minimized);

            var title = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            Children.Add(title);
            Loaded += (s, e) => title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = Window.GetWindow(this) });
        }

        public bool IsMaximized
        {
            get { return (bool)GetValue(IsMaximizedProperty); }
            set { SetValue(IsMaximizedProperty, value); }
        }

        private Button AddButton(string caption, System.Action<Window> action)
        {
            var button = new Button { Content = caption, Margin = new Thickness(2) };
            button.Click += (s, e) => action(Window.GetWindow(this));
            SetDock(button, Dock.Right);
            Children.Add(button);
            return button;
        }
    }

    /// <summary>
    /// The frame around a borderless window; the resizing itself is done by the window's hit test.
    /// </summary>
    public class ResizeBorder : Border
    {
    }
}

namespace Ellemex.Framework.UXLibrary.Helpers
{
    public static class DisplayMonitor
    {
        /// <summary>
        /// This framework never changes the display settings, so there is nothing to restore.
        /// </summary>
        public static void RestoreToUserSetting()
        {
        }
    }
}
