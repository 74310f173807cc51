// The constructor MusicCDScreen.cs lost: creates the widgets its skin and handlers use and attaches those handlers.
using System;
using System.Collections;

using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
    public partial class MusicCDScreen
    {
        /// <summary>
        /// Creates the CD list, its texts and exit keys
        /// </summary>
        public MusicCDScreen()
        {
            _cdList = new TextList();
            Add(_cdList);
            _cdList.Focus();
            _cdList.ItemActivated += new ItemActivatedEventHandler(CDList_ItemActivated);
            _cdList.ItemPlayed += new ItemActivatedEventHandler(CDList_ItemPlayed);

            _browseByText = new TextWindow();
            _browseByText.Text = _BROWSE_BY_TEXT;
            Add(_browseByText);

            _headerText = new TextWindow();
            _headerText.Text = _HEADER_TEXT;
            Add(_headerText);

            _emptyText = new TextWindow();
            _emptyText.Text = _EMPTY_TEXT;
            _emptyText.Visible = false;
            Add(_emptyText);

            _exitKeys = new ArrayList();
            _exitKeys.AddRange(GlobalKeys.Exit);

            SingletonWMPlayer.Instance.CDChange += new CDChangeHandler(OnCDChange);
        }
    }
}
