/*
 * Event data for a grid selection: the selected item index and the total count, fixed at
 * construction, plus a Handled flag that receivers can set.
 */
using System;

namespace RalnoVia.ViewScape.Widgets
{
    public class GridEventArgs : EventArgs
    {
        public int Selected{get{return _selected;}}
        public int Total{get{return _total;}}
        private int _selected = 0;
        private int _total = 1;
        public bool Handled{get{return _handled;}set{_handled = value;}}
        private bool _handled = false;

        public GridEventArgs(int item, int total)
        {
            _selected = item;
            _total = total;
        }
    }
}
