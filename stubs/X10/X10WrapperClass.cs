// Stands in for the X10 receiver library's COM object X10Lib.X10WrapperClass (its interop is
// X10Lib/Interop.X10Lib.cs), the USB receiver ("dongle") of the
// Firefly remote. No receiver is present: GetAdaptersPresent counts none. Receive raises the X10Command event of
// every receiver object as the receiver does for a key of a remote (codes of the X10 library's tagEX10Command and
// tagEX10Key, DORTAREL/interop.DORTAREL.2.cs); only a test calls it.
using System;
using System.Collections;

namespace X10Lib
{
	public delegate void _IX10WrapperEvents_X10CommandEventHandler(string bszCommand, int eCommand, int lAddress, int eKeyState, int lSequence, int eCommandType, long qwTimeStamp);

	public class X10WrapperClass
	{
		private static readonly ArrayList _receivers = new ArrayList();
		private static int _sequence;

		public event _IX10WrapperEvents_X10CommandEventHandler X10Command;

		public X10WrapperClass()
		{
			lock (_receivers)
				_receivers.Add(new WeakReference(this));
		}

		/// <summary>Number of receivers of the adapter type plugged in: none</summary>
		public virtual void GetAdaptersPresent(int lAdapterType, out int lNumber)
		{
			lNumber = 0;
		}

		/// <summary>A key event of the remote with ID lAddress, raised by every live receiver object</summary>
		public static void Receive(string bszCommand, int eCommand, int lAddress, int eKeyState)
		{
			ArrayList live = new ArrayList();
			lock (_receivers)
			{
				for (int i = _receivers.Count - 1; i >= 0; i--)
				{
					object target = ((WeakReference)_receivers[i]).Target;
					if (target == null)
						_receivers.RemoveAt(i);
					else
						live.Add(target);
				}
				_sequence++;
			}
			foreach (X10WrapperClass receiver in live)
			{
				_IX10WrapperEvents_X10CommandEventHandler handler = receiver.X10Command;
				if (handler != null)
					handler(bszCommand, eCommand, lAddress, eKeyState, _sequence, 0, DateTime.Now.Ticks);
			}
		}
	}
}
