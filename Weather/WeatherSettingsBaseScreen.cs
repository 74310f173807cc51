/*
 * Abstract base for settings screens that adds Escape handling: after the base handler, an
 * unhandled Escape plays the cancel sound, raises the exit event and is marked handled.
 */
using System;
using System.Windows.Forms;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.Plugins.Weather
{
	public abstract class WeatherSettingsBaseScreen : ScreenBase
	{
		public override void OnKeyDown(System.Object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);

			//only handle it if it's not already been handled
			if(e.Handled)
				return;

			if(e.KeyCode == Keys.Escape)
			{
				((SoundCache)SingletonSoundCache.Instance).PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;				
			}
		}
	}
}
