/*
 * Shows progress in a modal window whose controls bind by name to a ProgressEventViewModel set as
 * DataContext. The worker updates the model's properties, and PropertyChanged carries the changes
 * to the bar and the cancel button. The caller sets IsFinished before closing the window, since
 * OnClosing refuses every close until then, whether it comes from the title bar or from code.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A modal progress window bound to a ProgressEventViewModel; the user can't close it until
    /// IsFinished is set.
    /// </summary>
    public class ProgressDlg : Window
    {
        public ProgressDlg()
        {
            Title = Strings.EditingUIDialogSelleVan;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            MessageBox.SetOwner(this);

            var bar = new ProgressBar { Height = 18, Margin = new Thickness(12) };
            // These paths resolve against DataContext, so nothing shows until the caller sets a
            // view model there.
            bar.SetBinding(RangeBase.MinimumProperty, "Minimum");
            bar.SetBinding(RangeBase.MaximumProperty, "Maximum");
            bar.SetBinding(RangeBase.ValueProperty, "Value");
            bar.SetBinding(ProgressBar.IsIndeterminateProperty, "IsIndeterminate");

            var cancel = new Button { Content = Strings.DialogCancel, MinWidth = 75, Margin = new Thickness(12, 0, 12, 12), HorizontalAlignment = HorizontalAlignment.Right };
            cancel.SetBinding(ButtonBase.CommandProperty, "CancelCommand");
            // BooleanToVisibilityConverter maps false to Collapsed, so while cancel is disabled
            // the button takes no space.
            cancel.SetBinding(VisibilityProperty, new Binding("IsCancelEnabled") { Converter = new BooleanToVisibilityConverter() });

            Content = new StackPanel { Children = { bar, cancel } };
        }

        public bool IsFinished { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            // IsFinished is read at each close attempt, so it can be set to true at any time
            // before the final Close.
            e.Cancel = !IsFinished;
            base.OnClosing(e);
        }
    }

    /// <summary>
    /// The state a ProgressDlg shows.
    /// </summary>
    public class ProgressEventViewModel<T> : INotifyPropertyChanged
    {
        private T _value;
        private bool _isIndeterminate;
        private bool _isCancelEnabled;
        private ICommand _cancelCommand;

        public ProgressEventViewModel(T minimum, T maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These are fixed in the constructor and never announced through PropertyChanged, so the
        /// bar reads them once when it binds.
        /// </summary>
        public T Minimum { get; private set; }
        public T Maximum { get; private set; }

        public T Value
        {
            get { return _value; }
            // Each setter raises PropertyChanged even when the new value equals the old one.
            set { _value = value; OnPropertyChanged("Value"); }
        }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set { _isIndeterminate = value; OnPropertyChanged("IsIndeterminate"); }
        }

        public bool IsCancelEnabled
        {
            get { return _isCancelEnabled; }
            set { _isCancelEnabled = value; OnPropertyChanged("IsCancelEnabled"); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
            set { _cancelCommand = value; OnPropertyChanged("CancelCommand"); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
