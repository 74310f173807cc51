/*
 * Walks a directory tree and collects the full paths of files whose extension is in a given list,
 * reporting progress through a static event. The FindFilesRecursive overloads fill in defaults and
 * call FindFilesHelper. That method recurses depth-first into each subdirectory that passes the
 * system, hidden and exclusion filters, then adds matching files from the current folder. Only the
 * outermost call reports real progress figures; nested calls raise DirectoryChanged with
 * UpdateProgress false and zero counts.
 */
using System;
using System.IO;
using System.Collections;

namespace RalnoVia.ViewScape.Widgets
{

    /// <summary>
    /// Carries a position within a range, here the index of a top-level subfolder among all of
    /// them.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        private int _current;
        private int _min;
        private int _max;

        public int Current { get { return this._current; } }
        public int Minimum { get { return this._min; } }
        public int Maximum { get { return this._max; } }

        public ProgressEventArgs(int current, int min, int max)
        {
            this._current = current;
            this._min = min;
            this._max = max;
        }
    }

    /// <summary>
    /// UpdateProgress tells listeners whether the counts are meaningful or whether the event only
    /// names the directory being entered.
    /// </summary>
    public class DirectoryChangedEventArgs : ProgressEventArgs
    {
        private bool _updateProgress;
        private string _directoryFullName;

        public bool UpdateProgress { get { return this._updateProgress; } }
        public string DirectoryFullName { get { return this._directoryFullName; } }

        public DirectoryChangedEventArgs(bool updateProgress, string directoryFullName, int current, int min, int max) : base(current, min, max)
        {
            this._updateProgress = updateProgress;
            this._directoryFullName = directoryFullName;
        }
    }

    public sealed class FileSearch
    {
        /// <summary>
        /// Static, so every search in the process reports to the same handlers; it is raised with a
        /// null sender.
        /// </summary>
        public static event DirectoryChangedEventHandler DirectoryChanged;

        private FileSearch()
        {}

        //-------------------------------------------- wrappers around search-

        public static ArrayList FindFilesRecursive(DirectoryInfo topLevel, ArrayList extensions)
        {
            // Defaults: skip system and hidden folders, no size floor, no exclusions, and report
            // progress as the top-level caller.
            return FindFilesHelper(topLevel, extensions, false, false, 0, null, true);
        }

        public static ArrayList FindFilesRecursive(DirectoryInfo topLevel, ArrayList extensions, bool searchSystemDirectories)
        {
            return FindFilesHelper(topLevel, extensions, searchSystemDirectories, false, 0, null, true);
        }

        public static ArrayList FindFilesRecursive(DirectoryInfo topLevel, ArrayList extensions, bool searchSystemDirectories, bool searchHiddenDirectories)
        {
            return FindFilesHelper(topLevel, extensions, searchSystemDirectories, searchHiddenDirectories, 0, null, true);
        }

        public static ArrayList FindFilesRecursive(DirectoryInfo topLevel, ArrayList extensions, bool searchSystemDirectories, bool searchHiddenDirectories, int minFileSize)
        {
            return FindFilesHelper(topLevel, extensions, searchSystemDirectories, searchHiddenDirectories, minFileSize, null, true);
        }

        public static ArrayList FindFilesRecursive(DirectoryInfo topLevel, ArrayList extensions, bool searchSystemDirectories, bool searchHiddenDirectories, int minFileSize, ArrayList directoryExclusions)
        {
            return FindFilesHelper(topLevel, extensions, searchSystemDirectories, searchHiddenDirectories, minFileSize, directoryExclusions, true);
        }

        //---------------------------------------------------- file search ---

        public static ArrayList FindFilesHelper(DirectoryInfo topLevel, ArrayList extensions, bool searchSystemDirectories, bool searchHiddenDirectories, int minFileSize, ArrayList directoryExclusions, bool topmostCaller)
        {
            // A bad start gives an empty list rather than an exception: a missing folder, a null
            // extension list, or a folder whose subdirectories cannot be listed.
            ArrayList returnFiles = new ArrayList();

            // check input
            if (!topLevel.Exists) return returnFiles;
            if (extensions == null) return returnFiles;

            // get sub-folders, determine if directory is part of this search
            DirectoryInfo[] directories;

            try
            {
                directories = topLevel.GetDirectories();
            }
            catch
            {
                return returnFiles;
            }

            // currentDir counts every child, skipped or not, so top-level progress runs from 0 to
            // Length-1 against a maximum of Length. For example, with 4 subfolders the events
            // carry 0, 1, 2 and 3 out of 4, each raised before that folder is checked.
            int currentDir = 0;
            // Filters apply in order: system, hidden, then exclusions. Exclusions are matched
            // against FullName with ArrayList.Contains, so the spelling, case and any trailing
            // separator must match exactly.
            foreach(DirectoryInfo childDir in directories)
            {
                // raise progress changed for top-level, not recursive calls
                if (topmostCaller)
                    RaiseDirectoryChangedEvent(true, childDir.FullName, currentDir, 0, directories.Length);
                else
                    RaiseDirectoryChangedEvent(false, childDir.FullName, 0, 0, 0);

                // if a system folder and they don't want to search those, bail
                if (!searchSystemDirectories && ((childDir.Attributes & FileAttributes.System) == FileAttributes.System))
                {
                    currentDir++;
                    continue;
                }

                // if they don't want hidden files, and this is one, bail
                if (!searchHiddenDirectories && ((childDir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden))
                {
                    currentDir++;
                    continue;
                }

                // if the directory is excluded, bail
                if (directoryExclusions != null && directoryExclusions.Contains(childDir.FullName))
                {
                    currentDir++;
                    continue;
                }

                // if this one is a correct directory, descend into it
                returnFiles.AddRange(FindFilesHelper(childDir, extensions, searchSystemDirectories, searchHiddenDirectories, minFileSize, directoryExclusions, false));
                currentDir++;
            }

            // add all correct files
            FileInfo[] files = topLevel.GetFiles();
            // A file must match an extension, compared ignoring case and including the dot as
            // FileInfo.Extension gives it. It must also be strictly larger than minFileSize, so
            // with the default 0 empty files are left out. Files from this folder follow all
            // results from its subfolders.
            foreach(FileInfo childFile in files)
                if (ContainsExtension(extensions, childFile.Extension) && childFile.Length > minFileSize) returnFiles.Add(childFile.FullName);

            return returnFiles;
        }

        /// <summary>
        /// Entries that are not strings are ignored; for example, an entry ".JPG" matches
        /// "photo.jpg".
        /// </summary>
        private static bool ContainsExtension(ArrayList extensions, string extension)
        {
            foreach (object item in extensions)
            {
                string candidate = item as string;
                if (candidate != null && string.Equals(candidate, extension, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        //-------------------------------------------------------- events ---

        private static void RaiseDirectoryChangedEvent(bool upgradeProgress, string directoryFullName, int current, int min, int max)
        {
            // With no subscribers nothing is allocated and the search simply continues.
            if (DirectoryChanged == null) return;

            DirectoryChangedEventArgs args = new DirectoryChangedEventArgs(upgradeProgress, directoryFullName, current, min, max);
            DirectoryChanged(null, args);
        }

        //------------------------------------------------------------------
    }
}
