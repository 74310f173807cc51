// Plain stand-in for Managed DirectX 9 (Microsoft.DirectX.DirectSound), written from its callers:
// the sound device only; it plays nothing.
using System;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
	public enum CooperativeLevel { Normal = 1, Priority = 2 }

	public class Device : IDisposable
	{
		public Device() { }

		public void SetCooperativeLevel(Control owner, CooperativeLevel level)
		{
			if (owner == null)
				throw new ArgumentNullException(nameof(owner));
		}

		public void Dispose() { }
	}
}
