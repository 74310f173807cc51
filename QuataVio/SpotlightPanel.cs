/*
 * Hosts an embedded web browser that loads a configurable home page and turns it into a
 * media-center style page. When the first document completes, it creates a media-center emulation
 * handler tied to a remote media player and installs it as the page's external object through a
 * custom UI handler. The panel then shows the browser. The playback methods forward to that
 * handler and do nothing until it exists. Volume and mute are pushed from the application's sound
 * cache into the page, and changes made by the page go back to the cache. Disposal is marshalled
 * onto the UI thread from a helper thread.
 */
namespace RalnoVia.BeyondMedia {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using AxSHDocVw;
	using System.ComponentModel;
	using MsHtmHstInterop;
	using RalnoVia.Configuration;
	using System.Threading;
	using Microsoft.MediaPlayer.Interop;
    
	using RalnoVia.MCEEmulation;
	using RalnoVia.ViewScape.Widgets;
	using RalnoVia.ViewScape.Services;
	using RalnoVia.Util.Helpers;

	/// <summary>
	/// Carries the address that failed to load, taken from the browser's NavigateError event.
	/// </summary>
	public class SpotlightNavErrorArgs : EventArgs
	{
		private string _url;
		
		public SpotlightNavErrorArgs(string url)
		{
			_url = url;
		}
		
		public string URL
		{
			get
			{
				return _url;
			}
		}
	}

	public class SpotlightPanel : Panel
	{
		#region Constants

		/// <summary>
		/// Fallback home page; the constructor replaces it with "SpotlightDefaultURL" when that
		/// setting exists.
		/// </summary>
		private const string _DEFAULT_SITE = "http://www.media-portal.example/spotlight/";

		#endregion

		#region Private Members

		private CustomAxWebBrowser						_browser				= null;
		private NotSelectableRemoteMediaPlayer			_remotePlayer			= null;
		/// <summary>
		/// The handler instances are kept so the same delegates can be removed after the first
		/// DocumentComplete or NavigateError.
		/// </summary>
		private AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler _docCompleteHandler	= null;
		private AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler _navErrorHandler	= null;
		/// <summary>
		/// Null until OnDocumentComplete runs and again after disposal; the playback methods check
		/// this.
		/// </summary>
		private WMPIEHandler							_webHandler				= null;
		private DocHostUIHandlerImpl					_uiHandler				= null;
		private string									_spotlightHomeURL		= _DEFAULT_SITE;

		#endregion

		#region Public Properties

		public string LocationURL
		{
			get
			{
				if (_browser == null)
					return String.Empty;

				if (_browser.LocationURL == null)
					return String.Empty;

				return _browser.LocationURL;
			}
		}
		
		/// <summary>
		/// True when the focused element is a text input, or when the lowercased address contains a
		/// fixed site keyword together with "login" or "search".
		/// </summary>
		public bool ReadyForTextInput
		{
			get
			{
				if (_browser == null || _browser.Document == null)
					return false;

				mshtml.IHTMLElement activeEl = ((mshtml.IHTMLDocument2)_browser.Document).activeElement;

				if (activeEl is mshtml.HTMLInputElementClass)
					return true;

				if (_browser.LocationURL.ToLower().IndexOf("login") >= 0 && _browser.LocationURL.ToLower().IndexOf("napster") >= 0)
					return true;

				if (_browser.LocationURL.ToLower().IndexOf("search") >= 0 && _browser.LocationURL.ToLower().IndexOf("napster") >= 0)
					return true;

				return false;
			}
		}

		public bool ShowKeyboard
		{
			get
			{
				if (_webHandler == null || _webHandler.WMPMediaCenter == null)
					return false;

				return _webHandler.WMPMediaCenter.ShowKeyboard;
			}
			set
			{
				_webHandler.WMPMediaCenter.ShowKeyboard = value;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// The browser is added to Controls between BeginInit and EndInit, so it is parented before
		/// its initialisation completes.
		/// </summary>
		public SpotlightPanel()
		{
			string url;

			if (SingletonConfig.Instance.GetPropertyAsString("SpotlightDefaultURL", out url))
				_spotlightHomeURL = url;

			SingletonSoundCache.Instance.VolumeChanged += new SoundCache.VolumeEventHandler(this.OnVolumeChanged);

			_browser = new CustomAxWebBrowser();
			
			((ISupportInitialize) _browser).BeginInit();
			
			this.Controls.Add(_browser);
			
			((ISupportInitialize) _browser).EndInit();

			_docCompleteHandler = new DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
			_navErrorHandler    = new DWebBrowserEvents2_NavigateErrorEventHandler(this.OnNavigateError);

			_browser.DocumentComplete	+= _docCompleteHandler;
			_browser.NavigateError		+= _navErrorHandler;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// A null or empty argument navigates to the home page; a boxed 0 fills every optional
		/// Navigate2 argument.
		/// </summary>
		public void LoadPage(string url)
		{
			object loc = (object)_spotlightHomeURL;
			object empty = (object)0;
			
			if (url != null && url != String.Empty)
				loc = (object)url;

			_browser.Navigate2(ref loc, ref empty, ref empty, ref empty, ref empty);
		}
		
		public void Play()
		{
			if ( _webHandler == null)
				return;

			_webHandler.WMPMediaCenter.Play();
		}

		public void Pause()
		{
			if ( _webHandler == null)
				return;

			_webHandler.WMPMediaCenter.TogglePlayPause();
		}

		public void Stop()
		{
			if ( _webHandler == null)
				return;

			_webHandler.WMPMediaCenter.Stop();
		}

		public void NextTrack()
		{
			if ( _webHandler == null)
				return;

			_webHandler.WMPMediaCenter.SkipForward();
		}

		public void PreviousTrack()
		{
			if ( _webHandler == null)
				return;

			_webHandler.WMPMediaCenter.SkipBack();
		}

		public void FastForward()
		{
		}

		public void Rewind()
		{
		}

		public void GoHome()
		{
			if ( _webHandler == null)
				return;

			_webHandler.WMPMediaCenter.GoHome();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// AddSpotlight is raised first so subscribers can place the panel. The browser is then
		/// sized to the client area, shown, and finally docked Fill so it follows later resizes.
		/// </summary>
		private void ShowSpotlightHelper()
		{
			RaiseAddSpotlightEvent();

			// Init size.
			_browser.Dock = DockStyle.None;
			_browser.Size = this.ClientSize;
			
			// Show browser.
			_browser.Show();
			_browser.BringToFront();

			_browser.Dock = DockStyle.Fill;

			_browser.Focus();
		}

		/// <summary>
		/// Moves playback from one player to another. Mute and volume are copied, and the sink's
		/// playlist is rebuilt from the source items' URLs. The index of the source's current item
		/// is recorded, e.g. if the current item is the third of five, sink_idx becomes 2, and the
		/// sink then resumes that item at the same position. With no match the sink is stopped. The
		/// source is stopped in both cases.
		/// </summary>
		private void SyncPlayers(WindowsMediaPlayer source, WindowsMediaPlayer sink)
		{
			int sink_idx = -1;

			sink.settings.mute	 = source.settings.mute;
			sink.settings.volume = source.settings.volume;

			sink.currentPlaylist.clear();

			for (int i = 0; i < source.currentPlaylist.count; i++)
			{
				IWMPMedia source_media = source.currentPlaylist[i];
				IWMPMedia sink_media   = sink.newMedia(source_media.sourceURL);

				sink.currentPlaylist.appendItem(sink_media);

				if (source.currentMedia != null && source.currentMedia.get_isIdentical(source_media))
					sink_idx = i;
			}
			
			if (sink_idx >= 0)
			{
				try
				{
					IWMPMedia sink_media = sink.currentPlaylist[sink_idx];

					// The current item is replaced only when it differs, so a sink already on that
					// track is only repositioned.
					if (sink.controls.currentItem == null || !sink.currentMedia.get_isIdentical(sink_media))
						sink.controls.currentItem = sink_media;

					sink.controls.currentPosition = source.controls.currentPosition;

					sink.controls.play();
				}
				catch (Exception e)
				{
					AppException.PrintException(e);
				}
			}
			else
				sink.controls.stop();

			source.controls.stop();
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Runs on the disposal thread. Invoke blocks it until DisposeWorker has finished on the UI
		/// thread. The call is skipped when the handle is gone or disposal has started, and an
		/// InvalidOperationException from Invoke is logged.
		/// </summary>
		private void DisposeHelper()
		{
			// This thread is the one that will invoke the panel
			// to dispose self and it will wait until the panel does so
			// before quiting

			// If we are being disposed of via the tab control closing
			// the child window, there are race conditions that can
			// wind up crashing - this fixes that
			try
			{
				if (IsHandleCreated && !IsDisposed && !Disposing)
					Invoke(new MethodInvoker(this.DisposeWorker));
			}
			catch (InvalidOperationException e)
			{
				AppException.PrintException(e, "Unable to dispose the spotlight panel");
			}
		}

		private void DisposeWorker()
		{
			// Each teardown step has its own try block so one failure does not prevent the later
			// ones. The order is: detach the browser, dispose the handler, dispose the browser,
			// stop the player, dispose the player, then base disposal.
			try
			{
				// Focus is moved to the panel itself before the focused browser is removed.
				if (ContainsFocus)
					this.Focus();
				
				if (_browser != null)
					Controls.Remove(_browser);
			}
			catch (Exception e)
			{
				AppException.PrintException(e,"Unable to remove the browser from the spotlight panel's control list");
			}

			try
			{
				if (_webHandler != null)
				{
					_webHandler.Dispose();
					_webHandler = null;
				}
			}
			catch (Exception e)
			{
				AppException.PrintException(e,"Unable to remove the browser from the spotlight panel's control list");
			}

			try
			{
				if (_browser != null)
				{
					_browser.Dispose();
					_browser = null;
				}
			}
			catch (Exception e)
			{
				AppException.PrintException(e,"Unable to remove the browser from the spotlight panel's control list");
			}

			if (_uiHandler != null)
				_uiHandler = null;

			try
			{
				if (_remotePlayer != null)
				{
					object ocx = _remotePlayer.GetOcx();
					WindowsMediaPlayer player = (WindowsMediaPlayer)ocx;
					IWMPControls controls = player.controls;
					controls.stop();
				}
			}
			catch (Exception e)
			{
				AppException.PrintException(e,"Unable to remove the browser from the spotlight panel's control list");
			}

			try
			{
				if (_remotePlayer != null)
				{
					_remotePlayer.Dispose();
					_remotePlayer = null;
				}
			}
			catch (Exception e)
			{
				AppException.PrintException(e, "Unable to remove the browser from the spotlight panel's control list");
			}

			base.Dispose(true);
		}

		/// <summary>
		/// With no handle there is no UI thread to marshal to, so teardown runs inline. Otherwise
		/// it runs on a new thread and this call returns before teardown ends. The non-disposing
		/// path goes straight to the base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// schedule the panel to remove Browser references
			// before allowing the web browser to be disposed

			if (disposing && !IsHandleCreated)
				DisposeWorker();
			else if (disposing)
			{
				Thread dispose = new Thread(new ThreadStart(this.DisposeHelper));
				dispose.Name = "Spotlight Disposal Thread";

				dispose.Start();
			}
			else
				base.Dispose(disposing);
		}

		#endregion

		#region Event Handlers

		private void OnDocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			// Remove events we no longer need
			_browser.DocumentComplete -= _docCompleteHandler;
			_browser.NavigateError	  -= _navErrorHandler;

			// Inject media center emulation code into doc.
			MsHtmHstInterop.ICustomDoc cdoc = _browser.Document as MsHtmHstInterop.ICustomDoc;
			string mceUrl = _spotlightHomeURL;
				
			_uiHandler = new DocHostUIHandlerImpl();

			if (_remotePlayer == null)
				_remotePlayer = new NotSelectableRemoteMediaPlayer();
			
			// The remote player is created once and reused; a new handler and UI handler are built
			// for the page.
			_webHandler = new WMPIEHandler(_remotePlayer, _browser, mceUrl, _uiHandler);

			// The shared player is stopped so it does not play alongside the page's player.
			SingletonWMPlayer.Instance.Stop();

			_webHandler.WMPMediaCenter.Exit		   += new Delegates.EmptyHandler(this.OnMCEExit);
			_webHandler.WMPMediaCenter.PlaySound   += new Delegates.EmptyHandler(this.OnMCEPlaySound);

			// The UI handler returns this object as the document's external object, which is how
			// page script reaches the emulation code.
			_uiHandler.SetExternal(_webHandler);

			cdoc.SetUIHandler(_uiHandler);

			WMPAudioMixer mixer = _webHandler.WMPMediaCenter.AudioMixer as WMPAudioMixer;
			if (mixer != null)
			{
				mixer.ExternalChangeVolume		+= new WMPAudioMixer.ChangeVolumeHandler(this.OnExternalChangeVolume);
				mixer.ExternalMute				+= new WMPAudioMixer.ChangeMuteHandler(this.OnExternalMute);

				// Init volume in browser.
				mixer.MixerChanged(SingletonSoundCache.Instance.Volume, SingletonSoundCache.Instance.Mute);
			}

			ShowSpotlightHelper();
		}

		private void OnNavigateError(object sender, AxSHDocVw.DWebBrowserEvents2_NavigateErrorEvent e)
		{
			// Remove events we no longer need
			_browser.DocumentComplete -= _docCompleteHandler;
			_browser.NavigateError	  -= _navErrorHandler;

			RaiseNavErrorEvent(e.uRL as string);
		}

		private void OnMCEExit()
		{
			RaiseExitEvent();
		}

		private void OnMCEPlaySound()
		{
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
		}

		/// <summary>
		/// Volume events may arrive on another thread, so they are marshalled to the UI thread.
		/// Before the handle exists they are dropped, because Invoke would fail.
		/// </summary>
		private void OnVolumeChanged(object sender, VolumeEventArgs e)
		{
			if (_webHandler == null)
				return;

			if (_webHandler.WMPMediaCenter == null)
				return;

			if (this.InvokeRequired)
			{
				if (!this.IsHandleCreated)
					return;

				object[] args = new object[] {e.Volume, e.Mute};

				Invoke(new WMPMediaCenter.MixerChangedHandler(_webHandler.WMPMediaCenter.MixerChanged), args);
			}
			else
				_webHandler.WMPMediaCenter.MixerChanged(e.Volume, e.Mute);
		}

		/// <summary>
		/// A request from the page steps the application volume up or down rather than setting a
		/// value.
		/// </summary>
		private void OnExternalChangeVolume(bool up)
		{
			if (up)
				SingletonSoundCache.Instance.IncreaseVolume();
			else
				SingletonSoundCache.Instance.DecreaseVolume();
		}

		private void OnExternalSetVolume(int volume)
		{
			SingletonSoundCache.Instance.Volume = volume;
		}

		private void OnExternalMute(bool mute)
		{
			SingletonSoundCache.Instance.Mute = mute;
		}

		#endregion


		#region Observers

		//adds a new event for "AddSpotlight"
		public event EventHandler AddSpotlight;

		public event SpotlightNavErrorHandler NavError;		
		
		public event EventHandler Exit;

		#endregion


		#region Event Raisers

		//raises the "AddSpotlight"
		private void RaiseAddSpotlightEvent()
		{
			// Returns when there are no subscribers, avoiding a null invocation; the other raisers
			// do the same.
			if (AddSpotlight==null) 
				return;

			//otherwise, raise an "AddSpotlight"
			AddSpotlight.Invoke(this, EventArgs.Empty);
		}

		//raises the "NavError"
		private void RaiseNavErrorEvent(string url)
		{
			if (NavError==null) 
				return;

			SpotlightNavErrorArgs args	= new SpotlightNavErrorArgs(url);
			
			NavError(this, args);
		}
				
		//raises the "Exit"
		private void RaiseExitEvent()
		{
			if (Exit == null)
				return;
			
			Exit.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
