/*
 * Implements a modal window holding one GenericList plus OptionGroup children. The groups are
 * stored rather than displayed. ShowGroup and HideGroup edit the set of shown group IDs, then
 * clear the list and refill it from the shown groups in the order they were added. Activating a
 * list item, pressing an exit key, or receiving a Back message while visible each fire
 * ToggleOptionsCommand. The list is placed inside fractional padding whenever the bounds change.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.Commands;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
    /// <summary>
    /// OptionMenu is a modal menu for selecting settings and options for various
    /// parts of RalnoVia
    /// </summary>
    public class OptionMenu : AnimationWindow
    {
        private GenericList _list = new GenericList();
        /// <summary>
        /// Every OptionGroup added as a child, in add order; this order decides item order in the
        /// list.
        /// </summary>
        private ArrayList _groups = new ArrayList();
        /// <summary>
        /// IDs of the groups currently shown.
        /// </summary>
        private ArrayList _shown = new ArrayList();

        /// <summary>
        /// Pads are fractions of the window's width or height, not pixels.
        /// </summary>
        private double _topPad = 0.0;
        private double _bottomPad = 0.0;
        private double _leftPad = 0.0;
        private double _rightPad = 0.0;

        /// <summary>
        /// Starts as GlobalKeys.Exit; compared against the full KeyData, so modifier keys must
        /// match.
        /// </summary>
        private ArrayList _exitKeys = new ArrayList();

        public OptionMenu()
        {
            Modal = true;

            Add(_list);
            _list.Focus();
            _list.ItemActivated += new ItemActivatedEventHandler(List_ItemActivated);

            _exitKeys.AddRange(GlobalKeys.Exit);
            NeverPaintOverOverlay = false;

            // Defaults are applied only when the runtime type is exactly OptionMenu.
            if (typeof (OptionMenu) == GetType())
                ApplyDefaults();
        }

        [DefaultSkinnableAttribute]
        public double TopPad
        {
            get { return _topPad; }
            set { _topPad = value; }
        }

        [DefaultSkinnableAttribute]
        public double BottomPad
        {
            get { return _bottomPad; }
            set { _bottomPad = value; }
        }

        [DefaultSkinnableAttribute]
        public double LeftPad
        {
            get { return _leftPad; }
            set { _leftPad = value; }
        }

        [DefaultSkinnableAttribute]
        public double RightPad
        {
            get { return _rightPad; }
            set { _rightPad = value; }
        }

        [DefaultSkinnableAttribute]
        public GenericList List
        {
            get { return _list; }
        }

        [DefaultSkinnableAttribute]
        public int VisibleItems
        {
            get { return _list.VisibleItems; }
            set { _list.VisibleItems = value; }
        }

        [DefaultSkinnableAttribute]
        public double ItemSpacing
        {
            get { return _list.GridPadding; }
            set { _list.GridPadding = value; }
        }

        /// <summary>
        /// Set valid exit keys, will override whatever is set by default
        /// </summary>
        public string ExitKeys
        {
            // The parsed result replaces the current list; ParseKeys receives the existing list
            // along with the string.
            set { _exitKeys = InputHelpers.ParseKeys(_exitKeys, value); }
        }

        /// <summary>
        /// Sets a group to be shown, clears all other groups
        /// </summary>
        public void ShowGroup(string id)
        {
            // An already-shown ID returns early. Otherwise other shown IDs stay in _shown and are
            // re-added alongside this one; with {A} shown, ShowGroup("B") lists A's options then
            // B's, if A was added first. An ID matching no group is not recorded, but the list is
            // still rebuilt.
            if (_shown.Contains(id))
                return;

            HideAllGroups();
            foreach (OptionGroup g in _groups)
            {
                if (g.GroupID == id)
                    _shown.Add(id);

                if (_shown.Contains(g.GroupID))
                    ShowGroupInternal(g);
            }
        }

        /// <summary>
        /// Hides the given group if it is shown
        /// </summary>
        public void HideGroup(string id)
        {
            if (!_shown.Contains(id))
                return;

            // The list is emptied and rebuilt from the remaining shown groups, keeping their add
            // order.
            HideAllGroups();
            _shown.Remove(id);
            foreach (OptionGroup g in _groups)
            {
                if (_shown.Contains(g.GroupID))
                    ShowGroupInternal(g);
            }
        }

        /// <summary>
        /// Returns the special BaseListItem with the given ID from the group
        /// area of the given ID.  For example if your options are:
        /// 
        /// &lt;OptionGroup Id="3"&gt;
        ///   &lt;OptionCheckItem Text="Item Text" Id="12"&gt;
        /// 
        /// Calling GetItemByID("3", "12") will return with the OptionCheckItem
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public BaseListItem GetItemByID(string groupId, string itemId)
        {
            // Only the first group with a matching ID is searched; returns null when no group
            // matches.
            foreach (OptionGroup g in _groups)
            {
                if (g.GroupID == groupId)
                    return g.GetItemByID(itemId);
            }
            return null;
        }

        private void ShowGroupInternal(OptionGroup group)
        {
            if (group == null)
                return;

            if (!_groups.Contains(group))
            {
                Trace.WriteLine("Unable to shown group " + group.GroupID + " since it isn't in the list of groups");
                return;
            }

            // Each item is deselected before being added, so no selection state carries over from
            // an earlier showing.
            foreach (BaseListItem i in group.Options)
            {
                i.Selected = false;
                _list.AddItem(i);
            }
        }

        private void HideAllGroups()
        {
            _list.Clear();
        }

        private void List_ItemActivated(object sender, ItemActivatedArgs args)
        {
            // Any activated item toggles the options menu; the item itself is not inspected.
            StandardCommands.Application.ToggleOptionsCommand.Fire();
            return;
        }

        protected override void SetBoundsCore(int x, int y, int width, int height)
        {
            base.SetBoundsCore(x, y, width, height);
            // Example: width 800 with LeftPad 0.1 and RightPad 0.1 gives list x 80 and width 640;
            // the vertical pads work the same way on height.
            _list.Bounds = new Rectangle((int) (_leftPad*width),
                                         (int) (_topPad*height),
                                         (int) ((1 - _leftPad - _rightPad)*width),
                                         (int) ((1 - _topPad - _bottomPad)*height));
        }

        /// <summary>
        /// OptionGroups are kept only in _groups and are not added as window children; they appear
        /// solely through ShowGroup.
        /// </summary>
        protected override void AddChildCore(object child)
        {
            OptionGroup group = child as OptionGroup;
            if (group == null)
                base.AddChildCore(child);
            else
                _groups.Add(group);
        }

        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(sender, e);
            // Exit keys are checked only when the base handler left the key unhandled.
            if (e.Handled)
                return;

            if (_exitKeys.Contains(e.KeyData))
            {
                StandardCommands.Application.ToggleOptionsCommand.Fire();
            }
        }

        public override void OnSSMsg(SSMsgEvent msg)
        {
            base.OnSSMsg(msg);
            if (msg.Handled)
                return;

            // Back is consumed and toggles options only while the menu is visible.
            if (!Visible)
                return;

            if (msg.Message == SSMsg.Back)
            {
                msg.Handled = true;
                StandardCommands.Application.ToggleOptionsCommand.Fire();
            }
        }
    }
}
