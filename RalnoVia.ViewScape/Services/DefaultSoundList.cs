/*
 * Holds the file names of the sound effects and background music as static strings that other code
 * reads by name.
 */
namespace RalnoVia.ViewScape.Services
{
	/// <summary>
	/// Declares constant variables that define various sound names
	/// </summary>
	public sealed class DefaultSoundList
	{
		/// <summary>
		/// The private constructor stops code outside the class from creating instances.
		/// </summary>
		private DefaultSoundList() {}
		
		public static string Move = "move.wav";
		public static string NoMove = "nomove.wav";
		public static string Cancel = "cancel.wav";
		public static string Select = "select.wav";
		public static string Jump = "jump.wav";
		/// <summary>
		/// This is the only MP3 entry; every other field names a WAV file.
		/// </summary>
		public static string BackGroundMusic = "background_music.mp3";
		public static string PhotoChange = "photo_change.wav"; 
	}
}
