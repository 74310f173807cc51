using System.Windows.Forms;

namespace RalnoVia.MCEEmulation
{
	/// <summary>
	/// The Windows Media Player control a Spotlight page plays through; it never takes the focus from the page.
	/// </summary>
	public class NotSelectableRemoteMediaPlayer : AxMicrosoft.MediaPlayer.Interop.AxWindowsMediaPlayer
	{
		public NotSelectableRemoteMediaPlayer()
		{
			SetStyle(ControlStyles.Selectable, false);
		}
	}
}
