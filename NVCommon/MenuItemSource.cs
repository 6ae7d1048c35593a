using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// Base of an item in a tree of view models.
    /// </summary>
    public class TreeViewItemViewModel : DependencyObject, INotifyPropertyChanged
    {
        public TreeViewItemViewModel(TreeViewItemViewModel parent)
        {
            Parent = parent;
        }

        public TreeViewItemViewModel Parent { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// An entry of the start page's menus: its text, command, child entries and upgrade flag.
    /// </summary>
    public class MenuItemSource : TreeViewItemViewModel
    {
        private ICommand _command;
        private bool _isEnabled = true;

        public MenuItemSource(string header, ICommand command, bool isShowUpgradeIcon)
            : this(header, command, null, MenuItemID.None, isShowUpgradeIcon)
        {
        }

        public MenuItemSource(string header, ICommand command, MenuItemID id, bool isShowUpgradeIcon)
            : this(header, command, null, id, isShowUpgradeIcon)
        {
        }

        public MenuItemSource(string header, ICommand command, object commandParameter, bool isShowUpgradeIcon)
            : this(header, command, commandParameter, MenuItemID.None, isShowUpgradeIcon)
        {
        }

        public MenuItemSource(string header, ICommand command, object commandParameter, MenuItemID id)
            : this(header, command, commandParameter, id, false)
        {
        }

        private MenuItemSource(string header, ICommand command, object commandParameter, MenuItemID id, bool isShowUpgradeIcon)
            : base(null)
        {
            Header = header;
            _command = command;
            CommandParameter = commandParameter;
            ID = id;
            IsShowUpgradeIcon = isShowUpgradeIcon;
        }

        public string Header { get; private set; }
        public object CommandParameter { get; private set; }
        public MenuItemID ID { get; private set; }
        public bool IsShowUpgradeIcon { get; private set; }
        public ObservableCollection<MenuItemSource> Items { get; } = new ObservableCollection<MenuItemSource>();

        public ICommand Command
        {
            get { return _command; }
            set
            {
                _command = value;
                OnPropertyChanged("Command");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
    }
}
