/*
 * Groups fixed category labels as string constants, several of which differ in text from their
 * field names.
 */
namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Widget categories.
	/// </summary>
	public class Categories
	{
		/// <summary>
		/// A private constructor means no instance can be created.
		/// </summary>
		private Categories() {}

		public const string Album = "Album";
		public const string Artist = "Artist";
		public const string Genre = "Genre";
		public const string Playlist = "Playlist";
		public const string Browse = "Browse Music Files";
		public const string CurrentPlaylist = "Current Playlist";
		public const string CD = "CD";
	}
}
