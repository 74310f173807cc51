// Plain stand-in for the Internet Explorer ActiveX control wrapper (AxSHDocVw.AxWebBrowser, its
// DWebBrowserEvents2_* event classes and delegates), written from its callers (RalnoVia.MCEEmulation CustomAxWebBrowser,
// QuataVio SpotlightPanel). Mono's Windows Forms WebBrowser cannot load a page here (it has no engine), so this is a
// plain Control that draws nothing: Navigate2 keeps the URL and a back history and, from the message loop, raises
// NavigateComplete2, DownloadBegin, ProgressChange, DownloadComplete and DocumentComplete for a page it can read
// (a file: URL or a local path, relative to the program's folder), NavigateError for any other. Backspace goes
// back, as in Internet Explorer.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);
	public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp;
		public object uRL;
		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
	}

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object pDisp;
		public object uRL;
		public DWebBrowserEvents2_NavigateComplete2Event(object pDisp, object uRL) { this.pDisp = pDisp; this.uRL = uRL; }
	}

	public class DWebBrowserEvents2_NavigateErrorEvent
	{
		public object pDisp;
		public object uRL;
		public object statusCode;
		public DWebBrowserEvents2_NavigateErrorEvent(object pDisp, object uRL, object statusCode) { this.pDisp = pDisp; this.uRL = uRL; this.statusCode = statusCode; }
	}

	public class DWebBrowserEvents2_ProgressChangeEvent
	{
		public int progress;
		public int progressMax;
		public DWebBrowserEvents2_ProgressChangeEvent(int progress, int progressMax) { this.progress = progress; this.progressMax = progressMax; }
	}

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private const int INET_E_RESOURCE_NOT_FOUND = unchecked((int)0x800C0005);

		private readonly ArrayList _history = new ArrayList();		// pages before the current one
		private string _location;
		private mshtml.HTMLDocumentClass _document;

		public void BeginInit() { }
		public void EndInit() { }

		/// <summary>URL of the page shown (or being loaded); null before the first navigation.</summary>
		public string LocationURL { get { return _location; } }

		/// <summary>The loaded page; null while loading or after an error.</summary>
		public object Document { get { return _document; } }

		/// <summary>The ActiveX control itself: here the control stands for it once its window exists; null before.</summary>
		public object GetOcx() { return IsHandleCreated ? this : null; }

		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			if (_location != null)
				_history.Add(_location);
			Load(URL as string);
		}

		/// <summary>Back to the previous page of the history.</summary>
		public void GoBack()
		{
			if (_history.Count == 0)
				return;
			string url = (string)_history[_history.Count - 1];
			_history.RemoveAt(_history.Count - 1);
			Load(url);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Back && !e.Handled)
			{
				GoBack();
				e.Handled = true;
			}
		}

		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;
		public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;
		public event EventHandler DownloadBegin;
		public event EventHandler DownloadComplete;

		private void Load(string url)
		{
			_location = url;
			_document = null;
			// the page loads after the call returns, from the message loop, as the control does
			Timer later = new Timer();
			later.Interval = 1;
			later.Tick += delegate
			{
				later.Stop();
				later.Dispose();
				if (IsDisposed || url != _location)
					return;
				string file = LocalFile(url);
				if (file == null || !File.Exists(file))
				{
					if (NavigateError != null)
						NavigateError(this, new DWebBrowserEvents2_NavigateErrorEvent(this, url, INET_E_RESOURCE_NOT_FOUND));
					return;
				}
				if (NavigateComplete2 != null)
					NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(this, url));
				if (DownloadBegin != null)
					DownloadBegin(this, EventArgs.Empty);
				_document = new mshtml.HTMLDocumentClass();
				if (ProgressChange != null)
					ProgressChange(this, new DWebBrowserEvents2_ProgressChangeEvent(-1, 100));
				if (DownloadComplete != null)
					DownloadComplete(this, EventArgs.Empty);
				if (DocumentComplete != null)
					DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(this, url));
			};
			later.Start();
		}

		/// <summary>The file a file: URL or a local path names; null for another scheme (no network here).</summary>
		private static string LocalFile(string url)
		{
			if (string.IsNullOrEmpty(url))
				return null;
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
				return uri.IsFile ? uri.LocalPath : null;
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url);
		}
	}
}
