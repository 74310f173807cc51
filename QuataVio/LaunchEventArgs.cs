/*
 * Carries an optional Launcher to LaunchEventHandler subscribers. The parameterless constructor
 * leaves it null, and ProgramLauncher can read or replace it later.
 */
using System;
using RalnoVia.ViewScape.Util;

namespace RalnoVia.BeyondMedia
{
	public delegate void LaunchEventHandler(object sender, LaunchEventArgs args);

	public class LaunchEventArgs : EventArgs
	{
		public LaunchEventArgs ()
		{
			_launcher = null;
		}

		public LaunchEventArgs (Launcher launcher)
		{
			_launcher = launcher;
		}

		public Launcher ProgramLauncher 
		{
			get { return _launcher; }
			set { _launcher = value; }
		}

		private Launcher _launcher;
	}
}
