/*
 * Shows a caller-ID window over a phone image, driven by a WinForms timer that polls a COM
 * caller-ID object once a second. The constructor reads the "Modem" setting, parses it to a device
 * index and initializes the COM object with that index. Throughout, int.MaxValue means no modem
 * and no initialized device. Each tick rereads the setting, reinitializes if it changed, then asks
 * for ring status and either hides the window or shows a formatted "name is calling from number"
 * message. DisposeCore stops the timer, then uninitializes and releases the COM object.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;

using RalnoVia.ViewScape.Widgets;
using RalnoVia.Configuration;
using RalnoVia.ViewScape.Services;

using RalnoVia.Plugins;

using SSCOMTapiLib;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using RalnoVia.Util.Helpers;

namespace RalnoVia.Plugins.CallerIDModule {
	public class CallerID : Window {

		private Window _phone;
		private TextWindow _message;
		/// <summary>
		/// Index passed to Initialize, or int.MaxValue when no device is initialized; the tick and
		/// DisposeCore call Uninitialize only when it is not that sentinel.
		/// </summary>
		private int _modemId;
		private DateTime _lastPoll;
		private SSCallerIDClass _callerId;
		private Timer _oneSecondTimer;

		public Window Phone
		{
			get { return _phone; }
		}

		public TextWindow MessageText 
		{
			get { return _message; }
		}

		public CallerID()
		{
			_oneSecondTimer = new Timer();
			_oneSecondTimer.Interval = 1000;
			_oneSecondTimer.Tick += new EventHandler(_oneSecondTimer_Tick);
			_oneSecondTimer.Start();
			
			Assembly a = Assembly.GetExecutingAssembly();
			FileInfo f = new FileInfo(a.Location);

			_phone = new Window();
			Add(_phone);
			_phone.Background = Path.Combine(f.DirectoryName, "phone.png");
			string modemId;
			SingletonConfig.Instance.GetPropertyAsString("Modem", out modemId);

			// A missing, empty or unparsable setting all end as int.MaxValue, so no device is
			// opened.
			if (modemId == null)
				modemId = "";
			if (modemId.Length == 0)
				modemId = int.MaxValue.ToString();
			try
			{
				_modemId = int.Parse(modemId, NumberFormatInfo.InvariantInfo);
			}
			catch (Exception ex)
			{
				AppException.PrintException(ex);
				_modemId = int.MaxValue;
			}
			
			_message = new TextWindow();
			base.Add(_message);
						
			_callerId = new SSCallerIDClass();
			if (_modemId != int.MaxValue)
			{
				try
				{
					// If Initialize throws, the sentinel is kept so later ticks and disposal skip
					// Uninitialize.
					_callerId.Initialize((uint)_modemId);
				}
				catch
				{
					_modemId = int.MaxValue;
				}
			}
			// MinValue lets the first tick pass the one-second check and poll at once.
			_lastPoll = DateTime.MinValue;
		}

		protected override void DisposeCore() {

			base.DisposeCore();

			try
			{
				if (_oneSecondTimer != null) {
					_oneSecondTimer.Stop();
					_oneSecondTimer.Dispose();
					_oneSecondTimer = null;
				}

				if (_callerId != null) 
				{
					if (_modemId != int.MaxValue)
						_callerId.Uninitialize();
					if (Marshal.IsComObject(_callerId))
						Marshal.ReleaseComObject(_callerId);
					_callerId = null;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("CallerID.DisposeCore() had an exception: " + e.ToString ());
			}
		}

		private void _oneSecondTimer_Tick(object sender, EventArgs ea)
		{
			DateTime now = DateTime.Now;
			// Skips a tick that arrives less than one second after the last poll.
			if (now - _lastPoll < new TimeSpan(0, 0, 1))
				return;

			_lastPoll = now;

			// See if the user changed the modem
			string modemId;
			if (!SingletonConfig.Instance.GetPropertyAsString("Modem", out modemId))
				modemId = "";
			if (modemId.Length == 0)
				modemId = int.MaxValue.ToString();
			int newModemId;
			try
			{
				newModemId = int.Parse(modemId, NumberFormatInfo.InvariantInfo);
			}
			catch (Exception ex)
			{
				AppException.PrintException(ex);
				newModemId = int.MaxValue;
			}

			if (newModemId != _modemId) 
			{
				// The old device is released before the new index is tried.
				if (_modemId != int.MaxValue)
					_callerId.Uninitialize();
				_modemId = newModemId;
				if (_modemId != int.MaxValue) 
				{
					try
					{
						_callerId.Initialize((uint)_modemId);
					}
					catch 
					{
						_modemId = int.MaxValue;
						// Writes the sentinel back to the setting, so the next tick reads the same
						// value as _modemId and does not retry the failing device.
						SingletonConfig.Instance.SetProperty("Modem", _modemId.ToString());
					}
				}
			}

			if (_modemId == int.MaxValue)
			{
				_message.Text = "The phone is not ringing.";
				Visible = false;
				return;
			}

			int ringCount;
			string name;
			string number;
			_callerId.GetStatus(out ringCount, out name, out number);
			
			if (ringCount == 0)
			{
				_message.Text = "The phone is not ringing.";
				Visible = false;
				return;
			}

			Visible = true;

			if (name.Length == 0) 
				name = "An unknown person";

			name = name.TrimEnd(" ".ToCharArray());
			
			// Only digit counts 7, 10 and 11 get dashes, e.g. 5551234567 becomes 555-123-4567;
			// other lengths are shown as received.
			if (number.Length == 0)
				number = "an unknown number";
			else if (number.Length == 7) 
				number = number.Substring(0, 3) + "-" + number.Substring(3, 4);
			else if (number.Length == 10)
				number = number.Substring(0, 3) + "-" + 
					number.Substring(3, 3) + "-" + number.Substring(6, 4);
			else if (number.Length == 11) 
				number = number.Substring(0, 1) + "-" + number.Substring(1, 3) + "-" + 
					number.Substring(4, 3) + "-" + number.Substring(7, 4);
			
			_message.Text = String.Format("{0} is calling from {1}.", name, number);
		}
	}
}
