/*
 * A start-page user control that shows either its normal menu or a `PageInBetween` continue menu,
 * and keeps the recent-projects list trimmed to whole rows. The constructor subscribes to
 * page-switch events and creates the `PageStartViewModel` that every handler reads through
 * `DataContext`. When a switch targets this page, the current menu type is fetched from
 * `AMCMethods.PageHandler` and passed to `SelectPageContent`. Loading and unloading the control
 * pass 1 and then 0 to `AMCMethods.CommandHandler`, both deferred to `ContextIdle`. The list box
 * subscribes to the recent-projects collection while it is loaded, and any size or collection
 * change re-runs the row-visibility pass.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.Windows.Threading;
using Ellemex.License;
using SelleVan.Common;
using SelleVan.NVResources;


namespace SelleVan
{
	public partial class PageStart : UserControl
	{
        #region IPageControl
        public PageId PageId { get { return PageId.StartPage; } }
        #endregion

        public PageStart()
		{
			 this.InitializeComponent();

            // The subscription is made before `DataContext` is assigned on the next line.
            // `OnSwitchPage` casts `DataContext` to the view model, so it needs that assignment to
            // have happened.
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
            this.DataContext = new PageStartViewModel();
		}
	
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as PageStartViewModel).IsRecentProjectsVisible 
                = AppSolution.Configuration.Projects.IsRecentProjectsVisible;

            // `ContextIdle` queues the call behind higher-priority dispatcher work such as layout
            // and rendering. The command therefore runs after the control has finished loading,
            // not inside the `Loaded` event.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)
            (() =>
            {
                AMCMethods.CommandHandler(AMCCommandId.DragDrawEnable, (IntPtr)1, IntPtr.Zero);
            }
            ));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors the load handler: the same command is sent with 0 instead of 1, also
            // deferred to `ContextIdle`.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)
            (() =>
            {
                AMCMethods.CommandHandler(AMCCommandId.DragDrawEnable, (IntPtr)0, IntPtr.Zero);
            }
            ));
        }

        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            // `NewPage` is an int, so this page's `PageId` is cast for the comparison. Switches to
            // any other page are ignored.
            if (args.NewPage == (int)PageId)
            {
                // The int returned by `PageHandler` is cast straight to `StartPageType`. A value
                // with no named member falls through to the default branch of `SelectPageContent`.
                StartPageType type = (StartPageType)AMCMethods.PageHandler(AMCPageCmdId.GetCurrentMenuType, IntPtr.Zero, IntPtr.Zero);
                SelectPageContent(type);
                // Only the normal menu notifies the view model that the page was activated. The
                // continue menus just get their content selected.
                if (type == StartPageType.NormalMenu)
                {
                    (this.DataContext as PageStartViewModel).PageActived();
                }
            }
        }

        public void ResetStartMenu()
        {
            SelectPageContent(StartPageType.NormalMenu);
        }

        public void SetProjectName(string projectName)
        {
            (this.DataContext as PageStartViewModel).ProjectName = Strings.PreProjectName + " " + projectName;
            (this.DataContext as PageStartViewModel).UpdateMenuStatus();
        }

        private void SelectPageContent(StartPageType type)
        {
            // The normal menu is hidden first and shown again only in the normal or default case.
            NormalMenuContainer.Visibility = Visibility.Hidden;
            // Removing the child at index 1 clears a `PageInBetween` added by an earlier call, so
            // repeated switches don't stack them. Only one child is removed per call.
            if (MenuContainer.Children.Count > 1)
            {
                MenuContainer.Children.RemoveAt(1);
            }
            PageStartViewModel vm = this.DataContext as PageStartViewModel;
            // The menu state is set on the view model before any `PageInBetween` is created, and
            // that page shares the same view model.
            vm.SetMenuState(type);
            switch (type)
            {
                case StartPageType.CaptureToHardDiscContinueMenu:
                case StartPageType.EditContinueMenu:
                case StartPageType.BurnContinueMenu:
                case StartPageType.RecordToDiscContinueMenu:
                    this.MenuContainer.Children.Add(new PageInBetween { DataContext = vm });
                    break;

                case StartPageType.NormalMenu:
                // Any type not listed above falls back to the normal menu.
                default:
                    NormalMenuContainer.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void GetCompleteContentButton_Click(object sender, RoutedEventArgs e)
        {
            LicenseHelper.OpenWebLink(WebLinkId.Ndvsp_Getcompletecontent);
        }

        private void RecentProjectButton_Click(object sender, RoutedEventArgs e)
        {
            // The handler expects a `Control` sender whose `DataContext` is the list row's item. A
            // row without an `IRecentProject` does nothing.
            IRecentProject project = (sender as Control).DataContext as IRecentProject;
            if (project == null)
                return;
            SingletonObject<RecentProjectsManager>.Instance.OpenProject(project);
        }

        private void RemoveProjectButton_Click(object sender, RoutedEventArgs e)
        {
            IRecentProject project = (sender as Control).DataContext as IRecentProject;
            if (project == null)
                return;
            SingletonObject<RecentProjectsManager>.Instance.RemoveProject(project);
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering a button clears the list selection, so the selected row doesn't stay
            // highlighted while a button is used.
            RecentProjectListBox.UnselectAll();
        }

        private void Page_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((this.DataContext as PageStartViewModel).IsRecentProjectsVisible)
            {
                this.RecentProjectListBox.UnselectAll();
            }
        }

        private void RecentProjectListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            InvalidateRecentProjectListBox();
        }

        void Projects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateRecentProjectListBox();
        }

        private void InvalidateRecentProjectListBox()
        {
            // Deferred so that `ActualHeight` and the item containers reflect the latest layout
            // before they are measured.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)
            (() =>
                {
                    double height = RecentProjectListBox.ActualHeight;

                    int count = RecentProjectListBox.Items.Count;
                    // Each row's height times its position is compared with the list height,
                    // assuming rows of equal height. With a height of 100 and rows of 30, rows 0
                    // to 2 (30, 60, 90) stay visible and row 3 (120) is hidden. The loop then
                    // stops, so rows after the first overflowing one keep whatever visibility they
                    // had. Rows with no generated container are skipped.
                    for (int i = 0; i < count; ++i)
                    {
                        ListBoxItem container = RecentProjectListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        if (container != null)
                        {
                            if ((i + 1) * container.ActualHeight > height)
                            {
                                container.Visibility = Visibility.Hidden;
                                break;
                            }
                            else
                            {
                                container.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            ));
        }

        private void RecentProjectListBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The collection subscription lives only while the list box is loaded and is removed
            // in the `Unloaded` handler.
            SingletonObject<RecentProjectsManager>.Instance.Projects.CollectionChanged += Projects_CollectionChanged;
            InvalidateRecentProjectListBox();
        }

        private void RecentProjectListBox_Unloaded(object sender, RoutedEventArgs e)
        {
            SingletonObject<RecentProjectsManager>.Instance.Projects.CollectionChanged -= Projects_CollectionChanged;
        }
    }
}
