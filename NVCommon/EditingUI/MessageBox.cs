/*
 * Builds modal dialogs in code in place of the system message box. MessageBox.Show wraps the
 * caller's content and a row of buttons in a new window, places it with SetOwner, and blocks in
 * ShowDialog until a button or the title bar closes it. ContinueQueryHelper uses Show to turn a
 * warning into a yes-or-no answer. SetOwner also places the program's other dialogs.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public enum MessageBoxButtons
    {
        OK,
        YesNo
    }

    /// <summary>
    /// A modal message over the main window.
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// Shows the content with the buttons; closing the window answers None.
        /// </summary>
        public static MessageBoxResult Show(UIElement content, string caption, MessageBoxButtons buttons, MessageBoxImage image)
        {
            // The click handlers capture this local and write to it before ShowDialog returns,
            // which is how the answer leaves the window.
            var result = MessageBoxResult.None;
            var window = new Window
            {
                Title = caption,
                MaxWidth = 480,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false
            };
            SetOwner(window);

            var buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var answers = buttons == MessageBoxButtons.YesNo
                ? new[] { MessageBoxResult.Yes, MessageBoxResult.No }
                : new[] { MessageBoxResult.OK };
            foreach (var answer in answers)
            {
                // Yes and OK are default buttons and answer Enter; No is not a default button.
                var button = new Button
                {
                    Content = answer == MessageBoxResult.Yes ? Strings.DialogYes : answer == MessageBoxResult.No ? Strings.DialogNo : Strings.DialogOK,
                    IsDefault = answer != MessageBoxResult.No,
                    MinWidth = 75,
                    Margin = new Thickness(4)
                };
                button.Click += (s, e) =>
                {
                    result = answer;
                    window.Close();
                };
                buttonPanel.Children.Add(button);
            }

            window.Content = new StackPanel { Margin = new Thickness(12), Children = { content, buttonPanel } };
            window.ShowDialog();
            return result;
        }

        /// <summary>
        /// Centres a dialog over the main window once that window is shown.
        /// </summary>
        public static void SetOwner(Window dialog)
        {
            Window owner = AppSolution.MainWindow;
            // The owner must already be shown and must not be the dialog itself, since a window
            // cannot own itself. Otherwise the dialog opens in the screen centre with no owner.
            if (owner != null && owner != dialog && owner.IsVisible)
            {
                dialog.Owner = owner;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }

    public enum QueryType
    {
        WarningForBattery,
        /// <summary>
        /// This alias has the same value 0, so it takes the battery path below as well.
        /// </summary>
        BatteryWarning = WarningForBattery,
        IgnoreLongVideoWarning,
        SelectionByElement
    }

    /// <summary>
    /// Warns before going on; the selection and long video exports ask whether to, as their
    /// callers act on the answer, and the battery warning answers true.
    /// </summary>
    public static class ContinueQueryHelper
    {
        public static bool GetQueryResult(QueryType type)
        {
            // Every type but the battery warning asks a question. For any value other than the
            // first two, the text falls through to the selection message.
            bool asks = type != QueryType.WarningForBattery;
            string text = type == QueryType.WarningForBattery ? Strings.QueryBatteryWarning
                : type == QueryType.IgnoreLongVideoWarning ? Strings.QueryLongVideoWarning
                : Strings.QuerySelectionByElement;
            var content = new StackPanel { Children = { new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap } } };
            MessageBoxResult result = MessageBox.Show(content, Strings.EditingUIDialogSelleVan, asks ? MessageBoxButtons.YesNo : MessageBoxButtons.OK, asks ? MessageBoxImage.Question : MessageBoxImage.Warning);
            // The battery warning returns true however its window is closed. A question returns
            // true only for Yes, so No or closing the window gives false.
            return !asks || result == MessageBoxResult.Yes;
        }
    }
}
