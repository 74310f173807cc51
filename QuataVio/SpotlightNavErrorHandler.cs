namespace RalnoVia.BeyondMedia
{
	/// <summary>Raised by SpotlightPanel when the Spotlight page cannot be loaded.</summary>
	public delegate void SpotlightNavErrorHandler(object sender, SpotlightNavErrorArgs e);
}
