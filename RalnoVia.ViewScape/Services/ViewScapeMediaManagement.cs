// ViewScapeMediaManagement.cs

using RalnoVia;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Util;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.ViewScape.Services {
	/// <summary>
	/// Used for communicating search progress
	/// </summary>
	public delegate void ProgressHandler(int completed, int total);

	/// <summary>
	/// Used for communication about whenever status has changed
	/// </summary>
	public delegate void StatusChangedHandler(SearchStatus status);

	/// <summary>
	/// Used for communicating that a media item of the given type was found
	/// </summary>
	public delegate void MediaItemFoundHandler(string type, string path);

	/// <summary>
	/// Used for communicating which directory is being searched
	/// </summary>
	public delegate void SearchingDirectoryHandler(string directory);

}
