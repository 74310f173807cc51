using System;
namespace RalnoVia.ViewScape.Services {
	/// <summary>
	/// Enumeration used when searching for media items
	/// </summary>
	[Flags]
	public enum MediaSearchFilter : int {
		/// <summary>
		/// Each member is a separate bit so filters can be ORed, e.g. MinFileSize | ItemCount = 10.
		/// The value 16 is not used here, and any new member needs an unused power of two.
		/// </summary>
		ConfigMinFileSize = 1,
		MinFileSize       = 2,
		Density           = 4,
		ItemCount         = 8,
		NameHints         = 32
	}

	/// <summary>
	/// Represents the current status of searching for media
	/// </summary>
	public enum SearchStatus {
		/// <summary>
		/// Zero is the default, so a SearchStatus that was never assigned reads as NotSearching.
		/// </summary>
		NotSearching = 0,
		GatheringData,
		Searching,
		Complete,
		Canceling
	}

	/// <summary>
	/// Represents the current status of the MediaManager's image cache
	/// </summary>
	public enum CacheStatus {
		/// <summary>
		/// Zero is the default, so a CacheStatus that was never assigned reads as NotFound.
		/// </summary>
		NotFound = 0,
		Loading,
		Found
	}
}
