/*
 * Holds one shared MediaSearcher, created during the class's static initialization.
 */
namespace RalnoVia.ViewScape.Services
{
	public class SingletonMediaSearcher
	{
		public static readonly MediaSearcher Instance = new MediaSearcher();
	}
}
