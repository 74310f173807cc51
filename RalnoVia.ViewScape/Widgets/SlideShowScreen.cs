using System;
using System.Windows.Forms;
using System.Collections;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	public class SlideShowScreen : ScreenBase
	{
		// Members

		private SlideShow _slideShow					= null;
		private ArrayList _exitKeys						= null;

		public string ExitKeys							{ set { _exitKeys = InputHelpers.ParseKeys( _exitKeys, value ); } }

		// Properties

		public int PanIncrement
		{
			get { return _slideShow.PanIncrement; }
			set { _slideShow.PanIncrement = value; }
		}

		public bool AlignToTopLeft
		{
			get { return _slideShow.AlignToTopLeft; }
			set { _slideShow.AlignToTopLeft = value; }
		}

		public double DefaultZoom
		{
			get { return _slideShow.DefaultZoom; }
			set { _slideShow.DefaultZoom = value; }
		}

		///////////////////////////////////////////////////////////////

		public SlideShowScreen()
		{
			_slideShow = new SlideShow();
			Add( _slideShow );
			_slideShow.Visible = false;
			_slideShow.Focus();

			_exitKeys = new ArrayList();
			_exitKeys.AddRange( GlobalKeys.Exit );
		}

		public override object ScreenArgs
		{
			get { return base.ScreenArgs; }
			set { base.ScreenArgs = value; }
		}

		public override void Activate()
		{
			base.Activate();

			// Body
			do
			{
				object[] args = ScreenArgs as object[];

				if ( ( null == args ) || ( args.Length < 3 ) )
				{
					break;
				}

				string[] list = args[0] as string[];

				if ( null == list )
				{
					break;
				}

				_slideShow.Photos = new ArrayList( list );
				_slideShow.Selection = (int) args[1];
				
				_slideShow.Visible = true;

				// Do we start playing, or pause the slideshow?
				bool play = false;

				// Pause it because of caching that hasn't been done
				// When it has been, screen is responsible for pausing again.
				_slideShow.Pause();

				try
				{
					play = (bool) args[2];
				}
				catch ( Exception )
				{
					// Not a fatal error.
				}

				if ( play )
				{
					_slideShow.Play();
				}

				// Are we going to look at it normally or zoom it in?

				if ( args.Length < 4 )
				{
					break;
				}

				double zoom = 1;

				try
				{
					zoom = (double) args[3];
				}
				catch ( Exception )
				{
					// Not a fatal error.
				}

				_slideShow.DefaultZoom = zoom;

				if ( args.Length < 5 )
				{
					break;
				}

				bool alignTopLeft = false;

				try
				{
					alignTopLeft = (bool) args[4];
				}
				catch ( Exception )
				{
					// Not a fatal error.
				}

				_slideShow.AlignToTopLeft = alignTopLeft;
			} while ( false );			
		}

		public override void Deactivate()
		{
			base.Deactivate();
			_slideShow.Visible = false;

			// Cancel out any caching still going on.
			SingletonFullPhotoCache.Instance.ClearPrecacheRequests();
			SingletonFullPhotoCache.Instance.Clear();
		}

		protected override void SetBoundsCore( int x, int y, int width, int height )
		{
			base.SetBoundsCore( x, y, width, height );

			// Position Child Window
			_slideShow.Bounds = Bounds;
		}

		public override void OnKeyDown( object sender, KeyEventArgs e )
		{
			base.OnKeyDown( sender, e );

			if ( true == e.Handled )
			{
				return;
			}
			
			if ( true == _exitKeys.Contains( e.KeyData ) )
			{
				SingletonSoundCache.Instance.PlaySound( DefaultSoundList.Cancel );

				RaiseExitEvent();
				e.Handled = true;
			}
		}
	}
}
