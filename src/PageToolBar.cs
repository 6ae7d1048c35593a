/*
 * Routes toolbar actions to whichever page the main window currently shows, and keeps the toolbar
 * buttons in step with that page. Button clicks and the four shared CompositeCommand objects all
 * end in DoButtonClick on the current page, if that page implements IToolBarHelper. State flows
 * the other way through UpdateButton, reached from Win32 messages via HandleMessage or from WPF
 * code via the static UpdateToolBarButton. ResetButtons pulls each button's default from the page.
 * Whenever the set of visible edit/export buttons changes or a relevant size changes,
 * AdjustToolBarButtonSize recomputes one shared width for those buttons from their measured text
 * and the space available.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using SelleVan.Common;
namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageToolBar.xaml
    /// </summary>
    public partial class PageToolBar : UserControl
    {
        public PageToolBar()
        {
            InitializeComponent();
            // Command handlers are attached in Loaded rather than in the constructor, and each is
            // registered under this instance's hash code as its key.
            Loaded += PageToolBar_Loaded;
        }

        void PageToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Each delegate calls the matching click handler with null sender and args, which is
            // harmless because the handlers read neither. CanExecute always returns true, so the
            // command can run even while the button is disabled or collapsed.
            PageToolBarCommands.SaveCommand.RegisterOnlyCommand(GetHashCode(),
                new DelegateCommand<Object>((Object param) =>
                {
                    SaveButton_Click(null, null);
                }, (Object param) =>
                {
                    return true;
                })
                );
            PageToolBarCommands.SaveAsCommand.RegisterOnlyCommand(GetHashCode(),
                new DelegateCommand<Object>((Object param) =>
                {
                    SaveAsButton_Click(null, null);
                }, (Object param) =>
                {
                    return true;
                })
                );
            PageToolBarCommands.UndoCommand.RegisterOnlyCommand(GetHashCode(),
                new DelegateCommand<Object>((Object param) =>
                {
                    UndoButton_Click(null, null);
                }, (Object param) =>
                {
                    return true;
                })
                );
            PageToolBarCommands.RedoCommand.RegisterOnlyCommand(GetHashCode(),
                new DelegateCommand<Object>((Object param) =>
                {
                    RedoButton_Click(null, null);
                }, (Object param) =>
                {
                    return true;
                })
                );
        }

        //从WPF主窗口发消息给PageToolBar的WIN32消息
        private const int WM_TOOLBAR_BUTTON_UNDO = 3224;
        /// <summary>
        /// The twelve message ids are consecutive from 3224 to 3235. HandleMessage accepts exactly
        /// this set, and FromWindowMessage maps each one to a ToolBarButtonId.
        /// </summary>
        private const int WM_TOOLBAR_BUTTON_REDO = 3225;
        private const int WM_TOOLBAR_BUTTON_SAVE = 3226;
        private const int WM_TOOLBAR_BUTTON_SAVEAS = 3227;
        private const int WM_TOOLBAR_BUTTON_NEXT = 3228;
        private const int WM_TOOLBAR_BUTTON_BACK = 3229;
        private const int WM_TOOLBAR_BUTTON_EXPORT = 3230;
        private const int WM_TOOLBAR_BUTTON_ABORT = 3231;
        private const int WM_TOOLBAR_BUTTON_BURN = 3232;
        private const int WM_TOOLBAR_BUTTON_WRITE = 3233;
        private const int WM_TOOLBAR_BUTTON_START_EXPORT = 3234;
        private const int WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT = 3235;

        //用于WPF得到当前页面
        private UIElement CurrentPage
        {
            get
            {
                // This is evaluated on every access, so a handler acts on the page that is current
                // at the moment of the click. The result may be null or a page without
                // IToolBarHelper, which is why every caller uses 'as' followed by a null check.
                return MainWindow.GetPage(MainWindow.GetCurrPage());
            }
        }
        //点击多列导出按钮
        private void ExportSelectionButton_Click(object sender, RoutedEventArgs e)
        {
            // When the current page does not implement IToolBarHelper the click is silently
            // ignored. Every click handler below follows this same pattern with its own
            // ToolBarButtonId.
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.MultiExport);
            }
        }
        //点击单列导出按钮
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Export);
            }
        }

        /// <summary>
        /// Besides the button, this is also reached through PageToolBarCommands.SaveCommand via the
        /// delegate registered in PageToolBar_Loaded.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Save);
            }
        }

        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.SaveAs);
            }
        }

        /// <summary>
        /// Also invoked through PageToolBarCommands.UndoCommand, so keyboard or menu bindings to
        /// that command land here too.
        /// </summary>
        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Undo);
            }
        }

        private  void RedoButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Redo);
            }
        }

        private  void BackButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Back);
            }
        }

        private  void NextButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Next);
            }
        }

        private  void BurnButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Burn);
            }
        }

        private  void WriteButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Write);
            }
        }

        private  void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.Abort);
            }
        }

        private void StartExportButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.StartExport);
            }
        }

        private void DiscFormatButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                page.DoButtonClick(ToolBarButtonId.DiscFormat);
            }
        }

         /// <summary>
         /// Only the first six cases record whether visibility actually changed. These are the same
         /// six buttons that AdjustToolBarButtonSize measures, so only they can trigger a relayout.
         /// Changing IsEnabled alone never resizes anything, and a buttonId matching no case
         /// changes nothing.
         /// </summary>
         internal void UpdateButton(ToolBarButtonId buttonId, bool isShow, bool isEnable)
        {
            bool isVisibilityChanged = false;
            // The initial value matters only for the cases that do not read prevVisibility; each
            // tracked case overwrites it before comparing.
            Visibility prevVisibility = Visibility.Visible;
            switch (buttonId)
            {
                case ToolBarButtonId.Export:
                    prevVisibility = ExportButton.Visibility;
                    ExportButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    ExportButton.IsEnabled = isEnable;
                    // For example, if Export was Collapsed and isShow is true, Visible differs
                    // from Collapsed and the flag is set. If the button had been set to Hidden
                    // elsewhere, a call with isShow false also counts as a change, because
                    // Collapsed differs from Hidden.
                    if (ExportButton.Visibility != prevVisibility)
                        isVisibilityChanged = true;
                    break;
                case ToolBarButtonId.MultiExport:
                    prevVisibility = MultiExportButton.Visibility;
                    MultiExportButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    MultiExportButton.IsEnabled = isEnable;
                    if (MultiExportButton.Visibility != prevVisibility)
                        isVisibilityChanged = true;
                    break;
                case ToolBarButtonId.Save:
                    prevVisibility = SaveButton.Visibility;
                    SaveButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    SaveButton.IsEnabled = isEnable;
                    if (SaveButton.Visibility != prevVisibility)
                        isVisibilityChanged = true;
                    break;
                case ToolBarButtonId.SaveAs:
                    prevVisibility = SaveAsButton.Visibility;
                    SaveAsButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    SaveAsButton.IsEnabled = isEnable;
                    if (SaveAsButton.Visibility != prevVisibility)
                        isVisibilityChanged = true;
                    break;
                case ToolBarButtonId.Undo:
                    prevVisibility = UndoButton.Visibility;
                    UndoButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    UndoButton.IsEnabled = isEnable;
                    if (UndoButton.Visibility != prevVisibility)
                        isVisibilityChanged = true;
                    break;
                case ToolBarButtonId.Redo:
                    prevVisibility = RedoButton.Visibility;
                    RedoButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    RedoButton.IsEnabled = isEnable;
                    if (RedoButton.Visibility != prevVisibility)
                        isVisibilityChanged = true;
                    break;
                case ToolBarButtonId.Next:
                    NextButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    NextButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.Back:
                    BackButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    BackButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.Burn:
                    BurnButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    BurnButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.Write:
                    WriteButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    WriteButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.Abort:
                    AbortButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    AbortButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.StartExport:
                    StartExportButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    StartExportButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.DiscFormat:
                    DiscFormatButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                    DiscFormatButton.IsEnabled = isEnable;
                    break;
            }
            // The toolbar's own ActualWidth is used as the available width here, not the main
            // window's width.
            if (isVisibilityChanged)
                AdjustToolBarButtonSize(this.ActualWidth);
        }

        /// <summary>
        /// Applies every button's default show/enable state from the current page. With no
        /// IToolBarHelper page, the whole toolbar is collapsed and the individual button states are
        /// left as they were. The size is recomputed in both cases.
        /// </summary>
        internal void ResetButtons()
        {
            IToolBarHelper page = CurrentPage as IToolBarHelper;
            if (page != null)
            {
                // Re-shows the toolbar, since an earlier reset with a non-helper page may have
                // collapsed it.
                this.Visibility = Visibility.Visible;

                bool isShow = false;
                bool isEnable = false;

                page.GetButtonDefaultStatus(ToolBarButtonId.Export, out isShow, out isEnable);
                ExportButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                ExportButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.MultiExport, out isShow, out isEnable);
                MultiExportButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                MultiExportButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.Save, out isShow, out isEnable);
                SaveButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                SaveButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.SaveAs, out isShow, out isEnable);
                SaveAsButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                SaveAsButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.Undo, out isShow, out isEnable);
                UndoButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                UndoButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.Redo, out isShow, out isEnable);
                RedoButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                RedoButton.IsEnabled = isEnable;             
                
                page.GetButtonDefaultStatus(ToolBarButtonId.Back, out isShow, out isEnable);
                BackButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                BackButton.IsEnabled = isEnable;   

                page.GetButtonDefaultStatus(ToolBarButtonId.Next, out isShow, out isEnable);
                NextButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                NextButton.IsEnabled = isEnable;   

                page.GetButtonDefaultStatus(ToolBarButtonId.Burn, out isShow, out isEnable);
                BurnButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                BurnButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.Write, out isShow, out isEnable);
                WriteButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                WriteButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.Abort, out isShow, out isEnable);
                AbortButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                AbortButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.StartExport, out isShow, out isEnable);
                StartExportButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                StartExportButton.IsEnabled = isEnable;

                page.GetButtonDefaultStatus(ToolBarButtonId.DiscFormat, out isShow, out isEnable);
                DiscFormatButton.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                DiscFormatButton.IsEnabled = isEnable;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }
            // ActualWidth comes from the last layout pass, so it does not yet reflect visibility
            // changes made above in this same call.
            AdjustToolBarButtonSize(this.ActualWidth);
        }

        /// <summary>
        /// 供WIN32窗体调用的接口，接受WIN32窗体发来的 消息
        /// msg是消息
        /// wParam 非0为Visible，0为Collapsed
        /// lParam 非0表示IsEnable
        /// </summary>
        public void HandleMessage(int msg, IntPtr wParam, IntPtr lParam)
        {
            // Messages outside the twelve toolbar ids fall to default and are ignored. On a 64-bit
            // process, ToInt32 throws OverflowException if wParam or lParam holds a value outside
            // the Int32 range.
            switch (msg)
            {
                case WM_TOOLBAR_BUTTON_UNDO:
                case WM_TOOLBAR_BUTTON_REDO:
                case WM_TOOLBAR_BUTTON_SAVE:
                case WM_TOOLBAR_BUTTON_SAVEAS:
                case WM_TOOLBAR_BUTTON_NEXT:
                case WM_TOOLBAR_BUTTON_BACK:
                case WM_TOOLBAR_BUTTON_EXPORT:
                case WM_TOOLBAR_BUTTON_ABORT:
                case WM_TOOLBAR_BUTTON_BURN:
                case WM_TOOLBAR_BUTTON_WRITE:
                case WM_TOOLBAR_BUTTON_START_EXPORT:
                case WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT:
                    {
                        // The case labels above match FromWindowMessage's mapping exactly, so its
                        // asserting default branch cannot be reached from here.
                        var buttonId = FromWindowMessage(msg);
                        var isShow = wParam.ToInt32() == 0 ? false : true;
                        var isEnable = lParam.ToInt32() == 0 ? false : true;
                        UpdateButton(buttonId, isShow, isEnable);
                        break;
                    }
                default:
                    break;
            }
        }

        //供WPF主窗体调用的接口，更新按钮的状态
        static internal void UpdateToolBarButton(ToolBarButtonId buttonId, bool isShow, bool isEnable)
        {
            // This does nothing when there is no main window or it is not a MainWindow. Otherwise
            // it forwards to the toolbar instance that the main window exposes as ToolBarButtons.
            MainWindow mainWin = Application.Current.MainWindow as MainWindow;
            if (mainWin != null)
            {
                mainWin.ToolBarButtons.UpdateButton(buttonId, isShow, isEnable);                
            }
        }

        //把WindowMessage转换为工具栏ID
        public ToolBarButtonId FromWindowMessage(int msg)
        {
            switch (msg)
            {
                case WM_TOOLBAR_BUTTON_UNDO:
                    return ToolBarButtonId.Undo;
                case WM_TOOLBAR_BUTTON_REDO:
                    return ToolBarButtonId.Redo;
                case WM_TOOLBAR_BUTTON_SAVE:
                    return ToolBarButtonId.Save;
                case WM_TOOLBAR_BUTTON_SAVEAS:
                    return ToolBarButtonId.SaveAs;
                case WM_TOOLBAR_BUTTON_EXPORT:
                    return ToolBarButtonId.Export;
                case WM_TOOLBAR_BUTTON_BACK:
                    return ToolBarButtonId.Back;
                case WM_TOOLBAR_BUTTON_NEXT:
                    return ToolBarButtonId.Next;
                case WM_TOOLBAR_BUTTON_BURN:
                    return ToolBarButtonId.Burn;
                case WM_TOOLBAR_BUTTON_WRITE:
                    return ToolBarButtonId.Write;
                case WM_TOOLBAR_BUTTON_START_EXPORT:
                    return ToolBarButtonId.StartExport;
                case WM_TOOLBAR_BUTTON_ABORT:
                    return ToolBarButtonId.Abort;
                case WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT:
                    return ToolBarButtonId.DiscFormat;
                default:
                    // Debug.Assert only fires in builds where DEBUG is defined. In every build an
                    // unknown message falls back to Undo, so an unexpected id would update the
                    // Undo button.
                    Debug.Assert(false, "Should not arrive here for ToolBarButtonFromWindowMessage.");
                    return ToolBarButtonId.Undo;
            }
        }

        /// <summary>
        /// 检查按钮文字所需的宽度，记录其中的最大值，并记录有多少个可见的按钮
        /// </summary>
        private void CheckButtonDesiredSize(ImageButton btn, Typeface typeface, ref double maxDesiredSize, ref int btnCount)
        {
            // Only buttons that are exactly Visible are measured and counted; Hidden and Collapsed
            // buttons contribute neither width nor count.
            if (btn.Visibility == Visibility.Visible)
            {
                // The typeface comes from ExportButton for every button, while font size, flow
                // direction and brush are each button's own, and the culture is the current
                // thread's. Content must be a string, because FormattedText rejects the null that
                // 'as string' yields otherwise.
                maxDesiredSize = Math.Max(new FormattedText(btn.Content as string, System.Threading.Thread.CurrentThread.CurrentCulture, btn.FlowDirection, typeface, btn.FontSize, btn.Foreground).Width, maxDesiredSize);
                btnCount++;
            }
        }

        private void ToolBarSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the new width reported by the event, because ActualWidth may not yet match it
            // during the size-changed notification.
            AdjustToolBarButtonSize(e.NewSize.Width);
        }

        /// <summary>
        /// 根据分辨率调整工具栏按钮的大小
        /// </summary>
        /// <param name="winWidth">主窗口的宽度</param>
        private void AdjustToolBarButtonSize(double winWidth)
        {
            //计算所有可见按钮文字的最大宽度
            Typeface typeface = new Typeface(ExportButton.FontFamily,
              ExportButton.FontStyle,
              ExportButton.FontWeight,
              ExportButton.FontStretch);
            double maxDesiredSize = 0;
            int btnCount = 0;
            CheckButtonDesiredSize(MultiExportButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(ExportButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(SaveButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(SaveAsButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(UndoButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(RedoButton, typeface, ref maxDesiredSize, ref btnCount);
            // If none of the six measured buttons is visible, the method returns and leaves their
            // existing widths untouched.
            if (btnCount == 0)
                return;

            // Adds 65 to the widest text width, then caps the result at 160. For example, text 70
            // wide gives 135, and text 120 wide gives 185, which is capped to 160.
            maxDesiredSize += 65;
            if (maxDesiredSize > 160)//设计中按钮的最大宽度为160
            {
                maxDesiredSize = 160;
            }
            // Each of the btnCount-1 gaps between buttons takes 2 off the total. Three buttons at
            // 135 give 135*3 - 2*2 = 401.
            double allBtnActualWidth = maxDesiredSize * btnCount - 2 * (btnCount - 1);//减去间距
            // Twice the right area's current width is reserved. A right area 100 wide reserves
            // 200.
            double toolbarRightAreaWidth = ToolbarRightArea.ActualWidth * 2;

            if ((allBtnActualWidth + toolbarRightAreaWidth) > winWidth) //当按钮总宽度大过当前窗口的宽度,重新计算一个合适的宽度
            {
                // This inverts the total-width formula, solving for a width at which the buttons
                // plus the reserved area exactly fill winWidth. With winWidth 500, the total 401 +
                // 200 = 601 is too wide, so the width becomes (500 - 200 + 4) / 3 = 101.33. With
                // winWidth 450 it would be 84.67, which is under 100 and is replaced by 58.
                maxDesiredSize = (winWidth - toolbarRightAreaWidth + 2 * (btnCount - 1)) / btnCount;
                if (maxDesiredSize < 100)
                {
                    maxDesiredSize = 58;//小于100时使用设计给出的宽度
                }
            }
            // MultiExport gets 10 more than the computed width. That extra is not included in the
            // fit calculation above, so when this button is visible the row can exceed the
            // computed total by 10.
            if (MultiExportButton.Visibility == Visibility.Visible)
                MultiExportButton.Width = maxDesiredSize + 10;
            if (ExportButton.Visibility == Visibility.Visible)
                ExportButton.Width = maxDesiredSize;
            if (SaveButton.Visibility == Visibility.Visible)
                SaveButton.Width = maxDesiredSize;
            if (SaveAsButton.Visibility == Visibility.Visible)
                SaveAsButton.Width = maxDesiredSize;
            if (UndoButton.Visibility == Visibility.Visible)
                UndoButton.Width = maxDesiredSize;
            if (RedoButton.Visibility == Visibility.Visible)
                RedoButton.Width = maxDesiredSize;
        }

        private void ToolbarRightArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The right area's width feeds the reserved space in AdjustToolBarButtonSize, so its
            // resize has to re-run the fit against the toolbar's current width.
            AdjustToolBarButtonSize(this.ActualWidth);
        }
    }

    /// <summary>
    /// These are static, so a single instance of each command is shared by every PageToolBar and by
    /// any code that binds to it. Handlers reach them through RegisterOnlyCommand in
    /// PageToolBar_Loaded.
    /// </summary>
    public static class PageToolBarCommands
    {
        public static readonly CompositeCommand SaveCommand = new CompositeCommand();
        public static readonly CompositeCommand SaveAsCommand = new CompositeCommand();
        public static readonly CompositeCommand UndoCommand = new CompositeCommand();
        public static readonly CompositeCommand RedoCommand = new CompositeCommand();
    }
}
