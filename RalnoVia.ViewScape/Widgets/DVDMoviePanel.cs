/*
 * Panel that turns one custom window message into a parameterless DVDEvent and passes every other
 * message to the normal panel handling.
 */
using System.Windows.Forms;

namespace RalnoVia.ViewScape.Widgets
{
	public class DVDMoviePanel : MoviePanel
	{
		#region ctor

		public DVDMoviePanel()
		{
		}

	    #endregion

		#region methods


		private const int WM_DVD_EVENT =	0x8002;


	    protected override void WndProc(ref Message m)
	    {
	        // DVD_Event_Notify
	        if (m.Msg == WM_DVD_EVENT)
	        {
	            RaiseDVDEvent();
	            // Returning here means the base panel never sees this message.
	            return;
	        }
	        base.WndProc (ref m);
	    }
#endregion

		#region events

	    public event DVDEventHandler DVDEvent;

	    private void RaiseDVDEvent()
	    {
	        if (DVDEvent != null)
	        {
	            DVDEvent();
	        }
	    }
#endregion

	}
}
