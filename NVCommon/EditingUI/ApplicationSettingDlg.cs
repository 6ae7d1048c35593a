/*
 * Builds a small settings dialog in code over the shared configuration from AppSolution. The
 * constructor copies the current values into the controls. Only Apply, run by OK, copies them back
 * into that same shared instance and saves it to disk, so Cancel or closing the window leaves both
 * the memory and the file as they were.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Shows and edits the settings the program reads; OK saves the configuration, Cancel changes
    /// nothing.
    /// </summary>
    public class ApplicationSettingDlg : Window
    {
        private readonly CheckBox _autoSave;
        private readonly TextBox _autoSaveInterval;
        private readonly CheckBox _autoLoad;
        private readonly CheckBox _recentProjects;
        private readonly ComboBox _dropZoneProjectType;

        public ApplicationSettingDlg()
        {
            // This is the shared instance, so if nothing has read the configuration before, it is
            // loaded from the file here.
            Configuration.ProjectsSection projects = AppSolution.Configuration.Projects;
            Title = Strings.SettingsTitle;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            MessageBox.SetOwner(this);

            _autoSave = new CheckBox { Content = Strings.SettingsAutoSave, IsChecked = projects.IsAutoSaveEnable };
            // The interval is shown as plain text and is checked only when OK is pressed.
            _autoSaveInterval = new TextBox { Text = projects.AutoSaveInterval.ToString(), Width = 60, HorizontalAlignment = HorizontalAlignment.Left };
            _autoLoad = new CheckBox { Content = Strings.SettingsAutoLoad, IsChecked = projects.IsAutoLoadEnable };
            _recentProjects = new CheckBox { Content = Strings.SettingsRecentProjects, IsChecked = projects.IsRecentProjectsVisible };
            // The items stand in the order of DropZoneProjectType: ask, editing, disc.
            _dropZoneProjectType = new ComboBox
            {
                ItemsSource = new[] { Strings.SettingsDropZoneAsk, Strings.SettingsDropZoneEditing, Strings.SettingsDropZoneAuthoring },
                SelectedIndex = (int)AppSolution.Configuration.DropZone.DropZoneProjectType
            };

            var ok = new Button { Content = Strings.DialogOK, IsDefault = true, MinWidth = 75, Margin = new Thickness(4) };
            ok.Click += (s, e) => Apply();
            // Cancel needs no handler, because IsCancel closes the window with a false
            // DialogResult.
            var cancel = new Button { Content = Strings.DialogCancel, IsCancel = true, MinWidth = 75, Margin = new Thickness(4) };

            Content = new StackPanel
            {
                Margin = new Thickness(12),
                Children =
                {
                    _autoSave,
                    new Label { Content = Strings.SettingsAutoSaveInterval },
                    _autoSaveInterval,
                    _autoLoad,
                    _recentProjects,
                    new Label { Content = Strings.SettingsDropZone },
                    _dropZoneProjectType,
                    new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { ok, cancel } }
                }
            };
        }

        /// <summary>
        /// Writes the settings and saves them; an interval that is not a whole number of minutes
        /// above 0 that the auto-save timer can take in milliseconds keeps the old one.
        /// </summary>
        private void Apply()
        {
            Configuration configuration = AppSolution.Configuration;
            // IsChecked is a nullable bool, so comparing it with true turns an unset box into
            // false.
            configuration.Projects.IsAutoSaveEnable = _autoSave.IsChecked == true;
            int minutes;
            // The bound is int.MaxValue / 60000 = 35791 minutes: 35791 × 60000 = 2,147,460,000
            // fits in an int, but 35792 would not. Text such as "0", "-5" or "abc" fails a test,
            // and the old value stays.
            if (int.TryParse(_autoSaveInterval.Text, out minutes) && minutes > 0 && minutes <= int.MaxValue / 60000)
            {
                configuration.Projects.AutoSaveInterval = minutes;
            }
            configuration.Projects.IsAutoLoadEnable = _autoLoad.IsChecked == true;
            configuration.Projects.IsRecentProjectsVisible = _recentProjects.IsChecked == true;
            // The index maps straight onto the enum because the items were added in its value
            // order: 0 Unset, 1 EditingProject, 2 AuthoringProject.
            configuration.DropZone.DropZoneProjectType = (DropZoneProjectType)_dropZoneProjectType.SelectedIndex;
            configuration.Save();
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
