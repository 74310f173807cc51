/*
 * Shows a modal progress window while the shared media searcher scans music directories, and
 * relays the searcher's events into it. StartSearch loads the directory list from configuration or
 * from a single path, then subscribes to the searcher's progress, directory and completion events
 * before starting it. Those handlers update the progress bar and message text. On completion they
 * are removed again, so each run adds and removes one set of handlers. One button cancels a
 * running search, then closes the window once the search is finished. Showing the window again
 * resets the bar, the message and the button label.
 */
using System;
using System.Collections;

using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;

using RalnoVia.Configuration;

namespace RalnoVia.BeyondMedia
{
    public class MusicSearchDialog : Window
    {
        private const string _SEARCH_COMPLETE_TEXT = "Search Complete";
        private const string _DONE_TEXT = "Done";
        private const string _CANCEL_TEXT = "Cancel";

        // Member wnds
        private ProgressDialog _dialog;

        public ProgressDialog Dialog
        {
            get
            {
                return _dialog;
            }
        }

        public string MessageText
        {
            get
            {
                return _dialog.MessageText;
            }
            set
            {
                _dialog.MessageText = value;
            }
        }

        public MusicSearchDialog()
        {
            // The child dialog is the only content of this window; SetBoundsCore keeps it sized to
            // the whole window.
            _dialog = new ProgressDialog();
            Add(_dialog);

            _dialog.Cancel += new EventHandler(Dialog_Cancel);
            _dialog.Focus();
            _dialog.ProgressBar.Minimum = 0;

            Modal = true;
        }

        /// <summary>
        /// Places the child at the origin with the new size, e.g. resizing to 400x300 gives the
        /// child bounds 0,0,400,300.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height)
        {
            _dialog.Bounds = new System.Drawing.Rectangle(0, 0, width, height);
            base.SetBoundsCore(x, y, width, height);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Runs on every show so a reused window does not keep the previous run's progress,
            // path or "Done" label.
            if (Visible)
            {
                _dialog.ProgressBar.Value = 0;
                _dialog.MessageText       = string.Empty;
                _dialog.CancelButton.Text = _CANCEL_TEXT;
            }
        }

        /// <summary>
        /// If "MusicDirectories" is missing, the string overload gets an empty path, which produces
        /// an empty list; the search still starts, with no directories.
        /// </summary>
        public void StartSearch()
        {
            PropertyArray array;
            if (SingletonConfig.Instance.GetPropertyArray("MusicDirectories", out array))
                StartSearch(array.Values);
            else
                StartSearch(string.Empty);
        }

        public void StartSearch(string startPath)
        {
            ArrayList array = new ArrayList();
            // A null or empty path adds nothing rather than an empty entry.
            if (startPath != null && startPath != string.Empty)
                array.Add(startPath);

            StartSearch(array);
        }

        public void StartSearch(ArrayList directories)
        {
            if (directories == null)
                return;

            // A second call during a running search returns before subscribing, so handlers are
            // never attached twice.
            if (SingletonMediaSearcher.Instance.IsSearchRunning)
                return;

            SingletonMediaSearcher.Instance.SearchDirectories.Clear();
            SingletonMediaSearcher.Instance.SearchDirectories.AddRange(directories);

            // Handlers are attached before Start so no early event is missed; MusicSearch_Complete
            // detaches them.
            SingletonMediaSearcher.Instance.Progress			+= new ProgressHandler(MusicSearch_Progress);
            SingletonMediaSearcher.Instance.Complete			+= new EventHandler(MusicSearch_Complete);
            SingletonMediaSearcher.Instance.SearchingDirectory	+= new SearchingDirectoryHandler(MusicSearch_DirectoryChanged);
            SingletonMediaSearcher.Instance.Start();
        }

        /// <summary>
        /// While a search runs, the window stays open; it is hidden later by MusicSearch_Complete
        /// when SearchWasCanceled is set.
        /// </summary>
        private void Dialog_Cancel(object o, EventArgs e)
        {
            if (SingletonMediaSearcher.Instance.IsSearchRunning)
            {
                SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
                SingletonMediaSearcher.Instance.Cancel();
            }
            else
                this.Visible = false;
        }

        private void MusicSearch_Progress(int completed, int total)
        {
            // Maximum is set before Value on each report, e.g. (5, 20) shows a quarter-full bar
            // even if the total grew since the last report.
            _dialog.ProgressBar.Maximum = total;
            _dialog.ProgressBar.Value	= completed;
        }

        private void MusicSearch_DirectoryChanged(string directory)
        {
            _dialog.MessageText = directory;
        }

        private void MusicSearch_Complete(object sender, EventArgs e)
        {
            // Removal with new delegate instances works because delegates compare equal by target
            // and method.
            SingletonMediaSearcher.Instance.Progress			-= new ProgressHandler(MusicSearch_Progress);
            SingletonMediaSearcher.Instance.Complete			-= new EventHandler(MusicSearch_Complete);
            SingletonMediaSearcher.Instance.SearchingDirectory	-= new SearchingDirectoryHandler(MusicSearch_DirectoryChanged);

            // A canceled search closes at once; a finished one stays open with the "Done" label,
            // and the next press hides it through Dialog_Cancel.
            if (SingletonMediaSearcher.Instance.SearchWasCanceled)
            {
                this.Visible = false;
            }
            else
            {
                _dialog.MessageText			= _SEARCH_COMPLETE_TEXT;
                _dialog.CancelButton.Text	= _DONE_TEXT;
            }
        }
    }
}
