namespace RalnoVia.ViewScape.Util {
	/// <summary>
	/// Commands understood by the DirectX timer
	/// </summary>
	public enum DirectXTimer {
		/// <summary>
		/// Commands are numbered 0 to 6 in declaration order, with Reset as the default. Reordering
		/// them changes which command a stored number means.
		/// </summary>
		Reset,
		Start,
		Stop,
		Advance,
		GetAbsoluteTime,
		GetApplicationTime,
		GetElapsedTime
	}
}
