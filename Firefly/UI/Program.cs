// Program.cs: RalnoVia.Firefly.UI.Program, the start of Firefly.exe. One Firefly per user: a hidden window
// ("Beyond Media Basic") hosts the remote's processing (FireflyMain) on its thread; it shows when a ToggleFirefly
// action asks for it and lists the buttons of the current profile when a ToggleHelp action asks for help.
// Every button press and what it did goes to the log (<Firefly documents>/Log/Firefly.log).
using System;
using System.Text;
using System.Windows.Forms;
using RalnoVia.Firefly.Core;
using RalnoVia.Firefly.Settings;
using RalnoVia.Util;
using hApp = RalnoVia.Firefly.Util.Helpers.hApp;

namespace RalnoVia.Firefly.UI
{
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			hApp.ExitIfRunning(PROCESSNAME.Firefly);
			Logging.Initialize(hApp.LogDirectory, "Firefly", "Firefly", Application.ProductVersion, "", "FireflyLogMutex");
			Start();
			Application.Run();
		}

		/// <summary>Creates the hidden window and sets FireflyMain going on this (UI) thread</summary>
		public static Form Start()
		{
			Form host = new Form();
			host.Text = "Beyond Media Basic";
			host.ShowInTaskbar = false;
			Label help = new Label();
			help.Dock = DockStyle.Fill;
			host.Controls.Add(help);
			host.FormClosing += delegate(object sender, FormClosingEventArgs e) {
				if (e.CloseReason == CloseReason.UserClosing) {
					e.Cancel = true;		// closing hides; Firefly keeps listening
					host.Hide();
				}
			};
			IntPtr handle = host.Handle;

			FireflyMain ffm = FireflyMain.Instance;
			ffm.ButtonPressed += delegate(FireflyButton fb, FireflyButtonState fbs, bool bShowOSD, string sDescription, bool bPerformed) {
				Logging.WriteLog("Button " + fb + " " + fbs + (bPerformed ? " performed" : " not mapped")
					+ (bShowOSD && Config.Instance.DisplayOSD && sDescription.Length > 0 ? " - " + sDescription : ""));
			};
			ffm.LoadProfiles();
			ffm.RegisterDefaultUI(host, handle,
				delegate(bool bShow) { host.Visible = bShow; },
				delegate(ProfileBase pb) {
					StringBuilder sb = new StringBuilder(pb.Name + "\n");
					foreach (FireflyButton fb in Enum.GetValues(typeof(FireflyButton)))
						if (pb.ContainsDescription(fb))
							sb.Append(fb + ": " + pb.GetDescription(fb) + "\n");
					help.Text = sb.ToString();
					host.Show();
				});
			Logging.WriteLog("Firefly started, receiver " + (ffm.DonglePresent ? "present" : "not present"));
			return host;
		}
	}
}
