/*
 * Hosts the editing page. Its editing view is built into ControlHostElement by the editing view
 * manager, not through an AMCMethods SwitchToPage command. Construction preloads effects and the
 * remaining-memory setting, and starts category initialization in the background. A switch into
 * the page loads the current title info and the edit UI. A switch out pauses playback, cancels
 * asset adding, closes modeless dialogs and unloads the UI. The following Loaded event subscribes
 * the undo/redo and movie-loaded handlers that keep toolbar states current, and the following
 * Unloaded event unsubscribes them. Save, export and Next first write the edit state back into the
 * title through SyncToTitle.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Editing.Interface;
using SelleVan.EditingUI;
using SelleVan.Utilities.UndoRedo;
using System;
using System.Windows;
using System.Windows.Input;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageEditing.xaml
    /// </summary>
    public partial class PageEditing : IToolBarHelper
    {
        #region Fields

        /// <summary>
        /// Set on every switch into or out of this page. Loaded and Unloaded subscribe or
        /// unsubscribe the editing events only while it is set, then clear it.
        /// </summary>
        private bool _isLoad;

        #endregion Fields

        #region Properties

        public PageId PageId
        {
            get { return PageId.EditingPage; }
        }

        #endregion Properties

        #region Constructors

        public PageEditing()
        {
            // Preload runs before InitializeComponent, so effects and the memory setting are
            // configured before the XAML content is created.
            this.Preload();
            InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The heavy work happens at switch time, and the Loaded handler later only wires events.
        /// The wait cursor set here is restored to an arrow by the deferred action in
        /// UserControl_Loaded.
        /// </summary>
        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            if (args.NewPage == (int)PageId)
            {
                _isLoad = true;
        
                Mouse.SetCursor(Cursors.Wait);
                var titleInfo = AMCMethods.ExpressFunc.GetTitleInfo();
                // Title info from AMCMethods is handed to the loader before LoadEditUI builds the
                // view into the host element.
                EditingSolution.Manager.Loader.PreLoad(titleInfo);
                this.LoadEditUI();
            }
            else if (args.OldPage == (int)PageId)
            {
                _isLoad = true;
         
                // On leaving, playback is paused and any in-progress asset adding is cancelled
                // before the view is torn down.
                EditingMethods.Instance.Pause();
                if (AssetsManager.MediaAssetManager.Instant.IsAddingFiles())
                {
                    AssetsManager.MediaAssetManager.Instant.CancelAsync();
                }
                // Modeless dialogs are closed through a published event before the editing view is
                // unloaded.
                AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
                this.UnloadEditUI();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoad == true)
            {
                _isLoad = false;
                // These subscriptions last from this Loaded to the matching Unloaded.
                // EditingLoadedEvent gives the toolbar its first refresh once the movie has
                // loaded.
                EditingSolution.GetEvent<UndoRedoChangedEvent>().Subscribe(OnUndoRedoChanged);
                EditingSolution.GetEvent<EditingLoadedEvent>().Subscribe(this.OnMovieLoaded);
                EditingViewSolution.Manager.StartMovieLoad();

                // Queued at ContextIdle priority, so moving the timeline to the top and resetting
                // the cursor run after higher-priority dispatcher work such as layout and
                // rendering.
                Application.Current.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(()=>
                    {
                        AMCMethods.CommandHandler(AMCCommandId.ChangeMainTimelineLocation,
                        new IntPtr((int)PageTimelineLocation.TimelineTop), IntPtr.Zero);
                        Mouse.SetCursor(Cursors.Arrow);
                    }));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_isLoad == true)
            {
                _isLoad = false;
                EditingSolution.GetEvent<UndoRedoChangedEvent>().Unsubscribe(OnUndoRedoChanged);
                EditingSolution.GetEvent<EditingLoadedEvent>().Unsubscribe(this.OnMovieLoaded);
            }

            // Unlike the unsubscription above, this restores the timeline to Normal on every
            // Unloaded event, whether or not _isLoad was set.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(() =>
                    AMCMethods.CommandHandler(AMCCommandId.ChangeMainTimelineLocation,
                              new IntPtr((int)PageTimelineLocation.Normal), IntPtr.Zero)));
        }

        /// <summary>
        /// Undo, Redo, Save and Export start shown but disabled, and SaveAs and Next start shown
        /// and enabled. MultiExport and all other buttons start hidden until OnUndoRedoChanged
        /// updates them.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Undo:
                case ToolBarButtonId.Redo:
                case ToolBarButtonId.Save:
                case ToolBarButtonId.Export:
                    isShow = true;
                    isEnable = false;
                    break;
                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true;
                    break;
                case ToolBarButtonId.Next:
                    isShow = true;
                    isEnable = true;
                    break;
                default:
                    isShow = false;
                    isEnable = false;
                    break;
            }
        }

        /// <summary>
        /// Export, MultiExport, Save, SaveAs and Next all call SyncToTitle first, so AMCMethods
        /// works on a title that matches the current edits.
        /// </summary>
        public void DoButtonClick(ToolBarButtonId buttonId)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Export:
                    SyncToTitle();
                    AMCMethods.CommandHandler(AMCCommandId.Export, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.MultiExport:
                    // When other items exist, the user is asked whether to continue. Declining
                    // returns before anything is synced. If the user continues, SyncToTitle(true)
                    // saves with the selection flag set.
                    if (EditingMethods.Instance.HasOtherItems() && !ContinueQueryHelper.GetQueryResult(QueryType.SelectionByElement))
                        return;
                    SyncToTitle(true);
                    AMCMethods.ExpressFunc.GetTitleInfo();
                    AMCMethods.CommandHandler(AMCCommandId.Export, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.Save:
                    SyncToTitle();
                    if (!AMCMethods.CommandHandler(AMCCommandId.SaveFile, IntPtr.Zero, IntPtr.Zero))
                        return;
                    // After a successful save, the Save button is re-evaluated and stays enabled
                    // only if the movie is non-empty and still reports changes. A failed command
                    // leaves the toolbar unchanged.
                    PageToolBar.UpdateToolBarButton(ToolBarButtonId.Save, true,
                        !EditingMethods.Instance.IsEmpty && EditingMethods.Instance.IsChanged());
                    break;

                case ToolBarButtonId.SaveAs:
                    SyncToTitle();
                    if (!AMCMethods.CommandHandler(AMCCommandId.SaveAsFile, IntPtr.Zero, IntPtr.Zero))
                        return;
                    PageToolBar.UpdateToolBarButton(ToolBarButtonId.Save, true,
                        !EditingMethods.Instance.IsEmpty && EditingMethods.Instance.IsChanged());
                    break;
                case ToolBarButtonId.Undo:
                    // Without a current view or its history, the click does nothing.
                    if (EditingViewSolution.Current == null || EditingViewSolution.Current.History == null)
                        return;
                    EditingViewSolution.Current.History.Undo();
                    break;

                case ToolBarButtonId.Redo:
                    if (EditingViewSolution.Current == null || EditingViewSolution.Current.History == null)
                        return;
                    EditingViewSolution.Current.History.Redo();
                    break;
                case ToolBarButtonId.Next:
                    // An empty movie shows the fail message box and stays on this page.
                    if (EditingMethods.Instance.IsEmpty)
                    {
                        AMCMethods.DialogHandler(AMCDialogId.FailMessageBox, IntPtr.Zero,
                                                     IntPtr.Zero);
                        return;
                    }
                    SyncToTitle();
                    MainWindow.NextPage();
                    break;
            }
        }

        private void OnMovieLoaded(EditingLoadedEventArgs args)
        {
            // A newly loaded movie refreshes the toolbar exactly as an undo/redo change does.
            this.OnUndoRedoChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Runs the timeline check, then sets every history-dependent button. With no history, all
        /// of them are disabled and MultiExport is hidden. Otherwise Undo and Redo follow CanUndo
        /// and CanRedo, Save needs a non-empty changed movie, and Export needs a non-empty one.
        /// MultiExport is shown only in SmartClip mode and enabled only for a non-empty movie with
        /// a main video item. Example: a non-empty, unchanged movie outside SmartClip gives Save
        /// disabled, Export enabled and MultiExport hidden.
        /// </summary>
        public void OnUndoRedoChanged(EventArgs args)
        {
            EditingViewSolution.EditViewModel.CheckTimelineSetting();
            if (EditingViewSolution.Current == null || EditingViewSolution.Current.History == null)
            {
                PageToolBar.UpdateToolBarButton(ToolBarButtonId.Undo, true, false);
                PageToolBar.UpdateToolBarButton(ToolBarButtonId.Redo, true, false);
                PageToolBar.UpdateToolBarButton(ToolBarButtonId.Save, true, false);
                PageToolBar.UpdateToolBarButton(ToolBarButtonId.Export, true, false);
                PageToolBar.UpdateToolBarButton(ToolBarButtonId.MultiExport, false, false);
                return;
            }

            PageToolBar.UpdateToolBarButton(ToolBarButtonId.Undo, true, EditingViewSolution.Current.History.CanUndo);
            PageToolBar.UpdateToolBarButton(ToolBarButtonId.Redo, true, EditingViewSolution.Current.History.CanRedo);
            PageToolBar.UpdateToolBarButton(ToolBarButtonId.Save, true, 
                !EditingMethods.Instance.IsEmpty && EditingMethods.Instance.IsChanged());
            PageToolBar.UpdateToolBarButton(ToolBarButtonId.Export, true, !EditingMethods.Instance.IsEmpty);
            PageToolBar.UpdateToolBarButton(ToolBarButtonId.MultiExport, EditingSolution.Manager.CurrentTitle.ActiveMode == Movie.Interface.MovieMode.SmartClip,
                !EditingMethods.Instance.IsEmpty && EditingMethods.Instance.HasMainVideoItem());
        }

        /// <summary>
        /// Closes modeless dialogs first. The saver then fills a fresh TitleLoadInfo for the
        /// current title id, passing the selection flag through, and the result becomes AMCMethods'
        /// title info.
        /// </summary>
        public void SyncToTitle(bool selection = false)
        {
            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
            TitleLoadInfo titleInfo = new TitleLoadInfo();
            EditingSolution.Manager.Saver.SaveTitle(EditingSolution.Manager.CurrentTitleId, ref titleInfo, selection);
            AMCMethods.ExpressFunc.SetTitleInfo(titleInfo);
        }

        private void Preload()
        {
            EditingSolution.Manager.InitEffect();

            SelleVan.Common.AppSolution.SetRemainMemory(EditingSolution.Configuration.Editing.NEEOOPRemainMemory);

            // Category initialization runs on a thread-pool thread, so the constructor does not
            // wait for it to finish.
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
            {
                var finder = NVResources.Strings.Unknown;
                AssetsManager.CategoryManager.Instance.Initialize();
            });
        }

        private void LoadEditUI()
        {
            NVTrace.TraceOutput("Enter Editing Page.");
            EditingViewSolution.Manager.LoadEditingView(this.ControlHostElement);
        }

        private void UnloadEditUI()
        {
            // Playback is paused before the editing view manager unloads the view.
            EditingViewSolution.PreivewView.MainPlayback.Pause();
            EditingViewSolution.Manager.UnloadEditingView();

            NVTrace.TraceOutput("Exit Editing Page.");
        }

        #endregion Methods
    }
}
