/*
 * Describes wizard pages with PageInfo, which holds a page's source path, heading and navigation
 * fields, and loads its Window lazily from a parsed file, caching the result. PageInfoCollection
 * keeps PageInfo entries in add order, accepts them as parsed children via IAddChild, and finds
 * pages by index or Id. Two event-argument classes carry a numeric CD id and a list of library
 * changes with their change type.
 */
using System;
using System.Collections;
using System.IO;
using RalnoVia.Serialization;

namespace RalnoVia.ViewScape.Widgets
{
    public class PageInfo
    {
        public string Src;
        public string Heading;
        public string SubHeading;
        public string HeadingImage;
        public string Id;
        public string NextPage;
        public string InputContext;

        /// <summary>
        /// Defaults to Unknown until set.
        /// </summary>
        public WizardButton EnabledButtons = WizardButton.Unknown;
        public bool CanAutoNav = true;
        /// <summary>
        /// Cached page; null until a load succeeds.
        /// </summary>
        private Window _page = null;
        internal string PrevPage;

        public Window LoadPage(string baseUri)
        {
            // A successful load is cached; a failed one leaves null, so the next call tries again.
            if (_page != null)
                return _page;

            // Any exception from parsing is swallowed, and null is returned. Null also results
            // when the parsed object is not a Window.
            try
            {
                // Path.Combine returns Src unchanged when Src is a rooted path, ignoring baseUri.
                _page = Parser.LoadFile(Path.Combine(baseUri, Src)) as Window;
            }
            catch
            {
            }

            return _page;
        }

        public bool IsLoaded
        {
            get
            {
                if (_page != null)
                    return true;

                return false;
            }
        }

        public Window Page
        {
            get { return _page; }
        }
    }

    public class PageInfoCollection : ICollection, IAddChild
    {
        private ArrayList _list;

        public PageInfoCollection()
        {
            _list = new ArrayList();
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsSynchronized
        {
            get { return _list.IsSynchronized; }
        }

        public void CopyTo(Array array, int index)
        {
            _list.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return _list.SyncRoot; }
        }

        public int Add(PageInfo value)
        {
            // Null entries are rejected here; the return value is the new entry's index.
            if (value == null)
                throw new ArgumentNullException("value");

            return _list.Add(value);
        }

        public PageInfo this[int index]
        {
            get { return _list[index] as PageInfo; }
            set { _list[index] = value; }
        }

        public PageInfo this[string id]
        {
            get
            {
                // Linear search returning the first entry whose Id matches; null when none does.
                foreach (PageInfo p in _list)
                {
                    if (p.Id == id)
                        return p;
                }
                return null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public void Remove(PageInfo value)
        {
            _list.Remove(value);
        }

        public bool Contains(PageInfo value)
        {
            return _list.Contains(value);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public int IndexOf(PageInfo pi)
        {
            return _list.IndexOf(pi);
        }

        void IAddChild.AddChild(object child)
        {
            // Children that are not PageInfo are ignored silently, as is any text passed to
            // AddText.
            PageInfo pi = child as PageInfo;
            if (pi != null)
                Add(pi);
        }

        void IAddChild.AddText(string text)
        {
        }
    }

    public class CDChangeEventArgs : EventArgs
    {
        private int _id;

        public int ID
        {
            get { return _id; }
        }

        public CDChangeEventArgs(int id)
        {
            _id = id;
        }
    }

    public class LibraryChangedEventArgs : EventArgs
    {
        private ArrayList _changes;
        private LibraryChangeType _changeType;

        public LibraryChangeType ChangeType
        {
            get { return _changeType; }
        }

        public ArrayList Changes
        {
            get { return _changes; }
        }

        public LibraryChangedEventArgs(LibraryChangeType changeType, ArrayList changes)
        {
            _changeType = changeType;
            // The list is stored as given, so later changes to it by the caller are visible
            // through Changes.
            _changes = changes;
        }
    }
}
