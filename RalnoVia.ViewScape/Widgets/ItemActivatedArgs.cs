using System;
using Microsoft.DirectX.Direct3D;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// ItemActivatedArgs represents the arguments sent when an item in a list is
	/// "Activated".  This usually means something special needs to happen to the
	/// underlying data when the item is pressed in a listbox for example.
	/// </summary>
	public class ItemActivatedArgs : EventArgs
	{
		private int _activatedIndex;
		private bool _handled			= false;

		/// <summary>
		/// Private so the args can't be built without an index.
		/// </summary>
		private ItemActivatedArgs()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="index">the index of the item in the list that was
		/// activated</param>
		public ItemActivatedArgs(int index)
		{
			// The index is stored without any range check against the list.
			_activatedIndex = index;
		}

		/// <summary>
		/// The index of the item activated
		/// </summary>
		public virtual int ActivatedIndex
		{
			get
			{
				return _activatedIndex;
			}
		}

		/// <summary>
		/// Flags the event as handled.  No further actions will be taken
		/// </summary>
		public virtual bool Handled
		{
			get
			{
				return _handled;
			}
			// Starts false; setting it true tells the sender to take no further action.
			set
			{
				_handled = value;
			}
		}
	}
}
