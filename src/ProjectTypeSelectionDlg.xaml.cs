using System.Windows;

using Ellemex.Framework.UXLibrary.Helpers;
using SelleVan.Common;
using SelleVan.Common.Local;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for ProjectTypeSelectionDlg.xaml
    /// </summary>
    public partial class ProjectTypeSelectionDlg 
    {
        /// <summary>
        /// initializes the class ProjectTypeSelectionDlg 
        /// </summary>
        public ProjectTypeSelectionDlg()
        {
            InitializeComponent();
            // Owning the dialog ties it to the main window, so it stays above that window and
            // closes with it.
            Owner = AppSolution.MainWindow;
        }

        /// <summary>
        /// Event that occurs every time the dialog is loaded
        /// </summary>
        /// <param name="sender">Object that triggered the event</param>
        /// <param name="e">Contains the arguments of the event</param>
        private void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// The selected drop zone project type
        /// </summary>
        public DropZoneProjectType DropZoneProjectType { get; set; }

        /// <summary>
        /// on the editing's button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditingSelection_Click(object sender, RoutedEventArgs e)
        {
            DropZoneProjectType = DropZoneProjectType.EditingProject;
            CloseDialog();
        }

        /// <summary>
        /// on the Authoring's button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AuthoringSelection_Click(object sender, RoutedEventArgs e)
        {
            DropZoneProjectType = DropZoneProjectType.AuthoringProject;
            CloseDialog();
        }

        /// <summary>
        /// close this dialog
        /// </summary>
        private void CloseDialog()
        {
            // IsChecked is a bool?, so comparing to true treats both unchecked and indeterminate
            // as "don't remember".
            if (RememberMySelection.IsChecked == true)
            {
                // The choice is written to the configuration and saved before the native engine is
                // told to save its config.
                AppSolution.Configuration.DropZone.DropZoneProjectType = DropZoneProjectType;
                AppSolution.Configuration.Save();
                AMCMethods.CommandHandler(AMCCommandId.SAVE_CONFIG, System.IntPtr.Zero, System.IntPtr.Zero);
            }
            // Only a project-type button returns true. The Cancel button (IsCancel) returns false,
            // so callers should check the result before reading DropZoneProjectType.
            DialogResult = true;
            this.Close();
        }
    }
}
