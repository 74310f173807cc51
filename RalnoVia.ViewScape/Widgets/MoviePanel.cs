/*
 * Panel that passes a mouse move to the base handler, and so to subscribers, only when the pointer
 * position differs from the previous one.
 */
using System.Windows.Forms;

namespace RalnoVia.ViewScape.Widgets
{
	public class MoviePanel : System.Windows.Forms.Panel
	{
		#region ctor

		public MoviePanel()
		{
		}
		#endregion //ctor

		#region methods

		/// <summary>
		/// Starts at -1 so the first move always goes through.
		/// </summary>
		private int _lastX = -1;
		private int _lastY = -1;

	    protected override void OnMouseMove(MouseEventArgs e)
	    {
	        if (e.X == _lastX && e.Y == _lastY)
	        {
	            return;
	        }
	        _lastX = e.X;
	        _lastY = e.Y;
	        base.OnMouseMove (e);
	    }
		#endregion //methods


	}
}
