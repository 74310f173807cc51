// Plain stand-in for the Internet Explorer document interop (mshtml: IHTMLDocument2, IHTMLElement, IHTMLStyle,
// HTMLInputElementClass; MsHtmHstInterop: ICustomDoc), written from its callers (RalnoVia.MCEEmulation CustomAxWebBrowser,
// QuataVio SpotlightPanel). The document of a page AxSHDocVw.AxWebBrowser loaded, with no DOM: nothing
// has the focus, so the active element is the body. Style attributes and the host's UI handler are kept.
using System.Collections;

namespace mshtml
{
	public interface IHTMLStyle
	{
		void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
	}

	public interface IHTMLElement
	{
		IHTMLStyle style { get; }
	}

	public interface IHTMLDocument2
	{
		IHTMLElement activeElement { get; }
		IHTMLElement body { get; }
	}

	public class HTMLStyleClass : IHTMLStyle
	{
		private readonly Hashtable _attributes = new Hashtable();
		public void setAttribute(string strAttributeName, object AttributeValue, int lFlags) { _attributes[strAttributeName] = AttributeValue; }
	}

	public class HTMLBodyClass : IHTMLElement
	{
		private readonly HTMLStyleClass _style = new HTMLStyleClass();
		public IHTMLStyle style { get { return _style; } }
	}

	/// <summary>A text field of the page; never active here (no DOM).</summary>
	public class HTMLInputElementClass : IHTMLElement
	{
		private readonly HTMLStyleClass _style = new HTMLStyleClass();
		public IHTMLStyle style { get { return _style; } }
	}

	public class HTMLDocumentClass : IHTMLDocument2, MsHtmHstInterop.ICustomDoc
	{
		private readonly HTMLBodyClass _body = new HTMLBodyClass();
		public IHTMLElement body { get { return _body; } }
		public IHTMLElement activeElement { get { return _body; } }

		private object _uiHandler;
		public void SetUIHandler(object pUIHandler) { _uiHandler = pUIHandler; }
	}
}

namespace MsHtmHstInterop
{
	public interface ICustomDoc
	{
		void SetUIHandler(object pUIHandler);
	}
}
