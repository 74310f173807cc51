/*
 * Kinds of package a manifest describes; zero means not yet known.
 */
namespace RalnoVia.BeyondMedia.HelperApp
{
	public enum ManifestType
	{
		Unknown = 0,
		Plugin = 1,
		Skin = 2
	}
}
