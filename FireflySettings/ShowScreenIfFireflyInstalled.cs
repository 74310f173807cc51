using System;
using Microsoft.Win32;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Action;

namespace RalnoVia.Plugins.FireflySettings
{
	/// <summary>
	/// This widget shows a screen if Firefly is installed else nothing
	/// </summary>
	public class ShowScreenIfFireflyInstalled : ShowScreen
	{
		private bool FireflyInstalled()
		{
			// Only the key's presence counts as installed; none of its values are read.
			RegistryKey key = Registry.LocalMachine.OpenSubKey( @"Software\RalnoVia Media\Firefly" );
			return key != null;
		}
		
		/// <summary>
		/// Return ActionState.Hidden if Firefly isn't installed
		/// </summary>
		public override RalnoVia.Action.ActionState State
		{
			get
			{
				// The registry is checked on every read, so an install or uninstall takes effect
				// on the next read.
				if ( ( FireflyInstalled() == false ) )
				{
					return ActionState.Hidden;
				}
				
				return base.State;
			}
		}
	}
}
