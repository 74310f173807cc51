namespace RalnoVia.ViewScape.Services
{
	using RalnoVia.Configuration;
	
	/// <summary>SingletonConfig is a singleton implementation of the Config class</summary>
	public sealed class SingletonConfig : Config
	{
		/// <summary>SingletonConfig default constructor</summary>
		public SingletonConfig() { }

		/// <summary>Singleton instance</summary>
		public static readonly SingletonConfig Instance = new SingletonConfig();
	}
}
