// Stand-in for the editing engine and its view: no renderer and no timeline. The title's media
// files are shown as a plain list, and each change of them is a step that can be undone.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Win32;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    /// <summary>
    /// The media files of a title, and those of them selected.
    /// </summary>
    public class TitleLoadInfo
    {
        public List<string> Items { get; set; } = new List<string>();
        public List<int> SelectedTimelines { get; set; } = new List<int>();
    }

    public class EditingLoadedEventArgs : EventArgs
    {
    }

    public class EditingLoadedEvent : EventBase<EditingLoadedEventArgs>
    {
    }

    public static class EditingSolution
    {
        public static MovieEditor Manager { get; } = new MovieEditor();

        public static MovieEditor Configuration => Manager;

        public static TEvent GetEvent<TEvent>() where TEvent : new()
        {
            return AppSolution.GetEvent<TEvent>();
        }
    }

    /// <summary>
    /// One editor of one title. The members of the engine's parts (loader, saver, history, view
    /// models, playback) are its own, so each of those parts is the editor itself.
    /// </summary>
    public class MovieEditor
    {
        private readonly ObservableCollection<string> _items = new ObservableCollection<string>();
        private readonly Stack<string[]> _undo = new Stack<string[]>();
        private readonly Stack<string[]> _redo = new Stack<string[]>();
        private string[] _preAddedFiles;
        private int _importSource = -1;
        private int _importDisc;
        private Border _border;
        private ListBox _view;

        public MovieEditor Loader => this;
        public MovieEditor Saver => this;
        public MovieEditor CurrentTitle => this;
        public MovieEditor Editing => this;
        public MovieEditor History => this;
        public MovieEditor PreviewViewModel => this;
        public MovieEditor MainPlayback => this;

        /// <summary>
        /// The editor holds one title.
        /// </summary>
        public int CurrentTitleId => 0;

        /// <summary>
        /// The modes stand in the order of ProjectMode.
        /// </summary>
        public MovieMode ActiveMode => (MovieMode)AppSolution.Configuration.Timeline.LastProjectMode;

        /// <summary>
        /// Megabytes the out-of-process editing engine keeps free.
        /// </summary>
        public long NEEOOPRemainMemory => 256;

        public bool IsLoaded => _view != null;
        public bool CanUndo => _undo.Count > 0;
        public bool CanRedo => _redo.Count > 0;
        public bool IsEmpty => _items.Count == 0;

        /// <summary>
        /// Effects need the renderer, which is not part of this build.
        /// </summary>
        public void InitEffect()
        {
        }

        public void PreLoad(TitleLoadInfo info)
        {
            _undo.Clear();
            _redo.Clear();
            SetItems(info.Items);
        }

        /// <summary>
        /// Writes all items into the title, and where the selected ones stand when the selection is
        /// wanted.
        /// </summary>
        public void SaveTitle(int titleId, ref TitleLoadInfo info, bool selection)
        {
            List<string> selected = _view == null ? new List<string>() : _view.SelectedItems.Cast<string>().ToList();
            info.Items = _items.ToList();
            info.SelectedTimelines = selection ? selected.Select(item => _items.IndexOf(item)).ToList() : new List<int>();
        }

        public void SetPreAddedFiles(string[] files)
        {
            _preAddedFiles = files;
        }

        /// <summary>
        /// The source asked for when the view loads: 1 a disc, 2 the hard drive, 3 a camera, 4 files;
        /// -1 none.
        /// </summary>
        public void SetAVCHDType(int source, int disc)
        {
            _importSource = source;
            _importDisc = disc;
        }

        public void LoadEditingView(Border border)
        {
            _border = border;
            _view = new ListBox { ItemsSource = _items, SelectionMode = SelectionMode.Extended };
            border.Child = _view;
        }

        public void UnloadEditingView()
        {
            if (_border != null)
            {
                _border.Child = null;
            }
            _view = null;
        }

        /// <summary>
        /// Adds the pre-added or imported files in one step, then tells that the movie has loaded.
        /// </summary>
        public void StartMovieLoad()
        {
            string[] files = _preAddedFiles ?? AskImport();
            _preAddedFiles = null;
            _importSource = -1;
            if (files != null && files.Length > 0)
            {
                _undo.Push(_items.ToArray());
                _redo.Clear();
                SetItems(_items.Concat(files));
            }
            EditingSolution.GetEvent<EditingLoadedEvent>().Publish(new EditingLoadedEventArgs());
        }

        public void ExitUI()
        {
            UnloadEditingView();
        }

        public void Undo()
        {
            Step(_undo, _redo);
        }

        public void Redo()
        {
            Step(_redo, _undo);
        }

        /// <summary>
        /// There is no timeline whose setting could be checked.
        /// </summary>
        public void CheckTimelineSetting()
        {
        }

        public void ClearPreviewSelection()
        {
            _view?.UnselectAll();
        }

        /// <summary>
        /// Nothing plays without a renderer.
        /// </summary>
        public void Pause()
        {
        }

        public bool IsChanged()
        {
            return AMCMethods.Project.IsChanged || !_items.SequenceEqual(AMCMethods.ExpressFunc.GetTitleInfo().Items);
        }

        public bool HasMainVideoItem()
        {
            return _items.Any(item => (TypeOf(item) & AssetType.Video) != 0);
        }

        /// <summary>
        /// Whether there are items besides the selected ones.
        /// </summary>
        public bool HasOtherItems()
        {
            return _view != null && _view.SelectedItems.Count < _items.Count;
        }

        private static AssetType TypeOf(string file)
        {
            try
            {
                return LibraryHelper.GetMediaAssetRapidly(file)?.Type ?? AssetType.UnKnown;
            }
            catch (LackDecoderException)
            {
                return AssetType.UnKnown;
            }
        }

        private void Step(Stack<string[]> from, Stack<string[]> to)
        {
            if (from.Count > 0)
            {
                to.Push(_items.ToArray());
                SetItems(from.Pop());
            }
        }

        private void SetItems(IEnumerable<string> items)
        {
            string[] newItems = items.ToArray();
            _items.Clear();
            foreach (string item in newItems)
            {
                _items.Add(item);
            }
            EditingSolution.GetEvent<UndoRedoChangedEvent>().Publish(EventArgs.Empty);
        }

        /// <summary>
        /// Asks for the files of the import source: the chosen files, or the AVCHD streams under the
        /// chosen folder or disc.
        /// </summary>
        private string[] AskImport()
        {
            string folder = null;
            switch (_importSource)
            {
                case 1:
                    List<DeviceInfo> drives = AMCMethods.ExpressFunc.GetDeviceNameList(ExEllemexDeviceType.Reader, "DISC");
                    folder = _importDisc < drives.Count ? drives[_importDisc].DriveLetter + @":\" : null;
                    break;
                case 2:
                case 3:
                    using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                    {
                        folder = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
                    }
                    break;
                case 4:
                    var files = new OpenFileDialog { Multiselect = true };
                    return files.ShowDialog() == true ? files.FileNames : null;
            }
            return folder != null && Directory.Exists(folder) ? Directory.GetFiles(folder, "*.m*ts", SearchOption.AllDirectories) : null;
        }
    }
}

namespace SelleVan.Editing.Interface
{
    public static class EditingMethods
    {
        public static MovieEditor Instance => EditingSolution.Manager;
    }
}

namespace SelleVan.EditingUI
{
    public static class EditingViewSolution
    {
        public static MovieEditor Manager => EditingSolution.Manager;

        /// <summary>
        /// The loaded editing view, or null.
        /// </summary>
        public static MovieEditor Current => Manager.IsLoaded ? Manager : null;

        public static MovieEditor EditViewModel => Manager;
        public static MovieEditor PreivewView => Manager;
    }

    /// <summary>
    /// The timeline setting a drop on the start page asks for.
    /// </summary>
    public class DropZoneTimelineSetting
    {
        public VMDResolution Resolution { get; set; }
        public VMDAspectRatio AspectRatio { get; set; }
        public VMDFrameRate FrameRate { get; set; }
    }

    public static class TimelineSetting
    {
        public static DropZoneTimelineSetting DropZoneTimelineSetting { get; set; }
    }
}

namespace SelleVan.Movie.Interface
{
    public enum MovieMode
    {
        Express,
        Advanced,
        SmartClip
    }
}

namespace SelleVan.Utilities.UndoRedo
{
    public class UndoRedoChangedEvent : EventBase<EventArgs>
    {
    }
}
