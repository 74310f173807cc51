/*
 * Callback shape the installer forms pass to cabinet extraction to receive progress.
 */
namespace RalnoVia.BeyondMedia.HelperApp
{
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs args);
}
