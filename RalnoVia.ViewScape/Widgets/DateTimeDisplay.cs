namespace RalnoVia.ViewScape.Widgets
{
	using System;
	using RalnoVia.ViewScape.Services;

	/// <summary>
	/// Summary description for DateTimeDisplay.
	/// </summary>
	public class DateTimeDisplay : TextWindow
	{
		public DateTimeDisplay( )
		{
			// Defaults are applied only when this exact type is constructed. A derived class gets
			// no ApplyDefaults call from here.
			if ( typeof( DateTimeDisplay ) == this.GetType( ) )
			{
				this.ApplyDefaults( );
			}
		}

		/// <summary>
		/// The format used to output DateTime values.  This value is
		/// passed to DateTime.ToString( string ).
		/// </summary>
		[DefaultSkinnable]
		public string FormatString
		{
			get
			{
				return this._format;
			}
			set
			{
				this._format = value;
			}
		}
		public override void FrameMove( DateTime currentTime )
		{
			base.FrameMove( currentTime );
			DateTime now = DateTime.Now;
			// A null format is passed straight to DateTime.ToString, which then uses the general
			// "G" pattern.
			this.Text = now.ToString( this._format );
		}
		private string _format;
	}
}
