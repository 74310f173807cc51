/*
 * Event arguments that carry an input payload into a command's execution and give the handler a
 * separate settable slot for a result.
 */
using System;

namespace RalnoVia.Commands 
{
	#region Class CommandExecuteArgs ----------------------------

	public class CommandExecuteArgs : EventArgs 
	{
		#region Instance Fields ------------------------------------

		private object _data;
		private object _returnData;

		#endregion

		#region Constructors --------------------------------------

		/// <summary>
		/// Chains to the one-argument constructor, so Data starts null.
		/// </summary>
		public CommandExecuteArgs() : this(null) { }
		public CommandExecuteArgs(object data) {
			this._data = data;
		}

		#endregion

		#region Instance Properties -------------------------------

		public object Data {
			get { return this._data; }
			set { this._data = value; }
		}

		/// <summary>
		/// Starts null; a handler can set it to hand a result back to the code that holds these
		/// arguments.
		/// </summary>
		public object ReturnData {
			get { return this._returnData; }
			set { this._returnData = value; }
		}

		#endregion
	}

	#endregion
}
