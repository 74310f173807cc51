// Sounds.cs: RalnoVia.Firefly.UI.Sound and Sounds, the sounds of the Firefly UI (PlaySoundAction). A sound theme is
// a <FireflySounds> file of Config.Sounds, the one at Config.CurrentSound chosen; each of its child elements names a
// sound and its wave file: <FireflySounds><Select File="select.wav"/></FireflySounds> (file beside the theme).
using System;
using System.IO;
using System.Media;
using System.Xml;
using RalnoVia.Firefly.Settings;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Firefly.UI
{
	public enum Sound
	{
		Select
	}

	public class Sounds
	{
		private static readonly Sounds _instance = new Sounds();

		public static Sounds Instance
		{
			get { return _instance; }
		}

		public void PlaySoundAlways(Sound sndIn)
		{
			PlaySoundAlways(sndIn.ToString());
		}

		/// <summary>Plays the theme's sound of that name; a theme or sound that is not there plays nothing</summary>
		public void PlaySoundAlways(string sSound)
		{
			try
			{
				FileInfo[] themes = Config.Instance.Sounds;
				if (themes.Length == 0)
					return;
				FileInfo theme = themes[Math.Min(Config.Instance.CurrentSound, themes.Length - 1)];
				XmlElement xe = Xml.WaitForFile(theme.FullName).DocumentElement[sSound];
				if (xe == null)
					return;
				new SoundPlayer(Path.Combine(theme.DirectoryName, xe.GetAttribute("File"))).Play();
			}
			catch (Exception e)
			{
				AppException.PrintException(e, "Sound " + sSound);
			}
		}
	}
}
