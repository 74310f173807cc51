// Stand-in for the update-check web service proxy RalnoVia.BeyondMedia.net.ralnovia.bm.VersionInfo (in the original
// a generated SOAP client for the vendor's version service). Only what the caller uses exists:
// ctor, Url, XmlElement GetVersionInfo(string appId, string beta) (QuataVio/BMMainForm.cs:1053-1081).
// It never contacts a network host: the answer is computed from a LOCAL VERSION FILE that Url points at.
//
// Url (a setting pointing at this machine):
//   - default: appSettings key "RalnoVia.BeyondMedia.net.ralnovia.bm.VersionInfo" of the program's .config file
//     (where a generated proxy with dynamic URL behaviour reads it); without it, "VersionInfo.xml" in the program's
//     directory (AppDomain BaseDirectory) as a file:// URI. The caller may replace it (BaseURLKey feature,
//     BMMainForm.cs:1056-1063: new base + Path.GetFileName(old Url)).
//   - accepted forms: a file:// URI (empty host or "localhost"), an absolute path, or a path relative to the
//     program's directory. Any other scheme (http, https, ...) is refused with a WebException.
//
// Version file format (plain XML, no namespace):
//   <versions>
//     <application id="00000000-0000-0000-0000-000000000000" version="1.0.0.1500" url="file:///srv/bm/BeyondMediaSetup.exe" />
//     <application id="00000000-0000-0000-0000-000000000000" version="1.1.0.1600" url="file:///srv/bm/BeyondMediaBeta.exe" beta="true" />
//   </versions>
//   One <application> per released version of an application: id = the application id the caller asks for (a GUID,
//   compared as a GUID, else as case-insensitive text), version = full dotted version whose last part is the build,
//   url = where the download is, beta = "true" for a beta build (optional, default false).
//
// GetVersionInfo(appId, beta) reads the file on every call and answers with the latest <application> for appId
// (highest version; beta entries count only when beta parses as true):
//   <bm-versioninfo application-id="..." beta="False">
//     <bm-version><Version>1.0.0.1500</Version><URL>file:///srv/bm/BeyondMediaSetup.exe</URL></bm-version>
//   </bm-versioninfo>
// (a missing version/url attribute leaves out its element). With no entry for appId the reply carries
//   <bm-versioninfo application-id="..." beta="False"><ss-returncode>UnknownApplicationId</ss-returncode></bm-versioninfo>
// and with an empty appId <ss-returncode>MissingApplicationId</ss-returncode>.
// Failures surface as exceptions the caller catches and logs (BMMainForm.cs:1079-1088, catch (Exception)):
//   Url not set / not local / file missing or unreadable -> System.Net.WebException (as an unreachable service);
//   file not well-formed XML or root not <versions>       -> InvalidOperationException (as a malformed SOAP reply).
// The constructor never throws (the caller creates the proxy outside its try block).
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

namespace RalnoVia.BeyondMedia.net.ralnovia.bm
{
	public class VersionInfo
	{
		private const string UrlSettingKey = "RalnoVia.BeyondMedia.net.ralnovia.bm.VersionInfo";
		private const string DefaultFileName = "VersionInfo.xml";

		private string _url;

		public VersionInfo()
		{
			string setting = null;
			try
			{
				setting = ConfigurationManager.AppSettings[UrlSettingKey];
			}
			catch (Exception)
			{
				// An unreadable .config file leaves the default in place.
			}

			if (setting != null && setting.Trim().Length > 0)
				_url = setting.Trim();
			else
				_url = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultFileName)).AbsoluteUri;
		}

		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		public XmlElement GetVersionInfo(string appId, string beta)
		{
			XmlDocument versions = LoadVersionFile(ResolveLocalPath(_url));

			bool wantBeta;
			if (!bool.TryParse(beta == null ? string.Empty : beta.Trim(), out wantBeta))
				wantBeta = false;

			XmlDocument reply = new XmlDocument();
			XmlElement root = reply.CreateElement("bm-versioninfo");
			reply.AppendChild(root);
			root.SetAttribute("application-id", appId == null ? string.Empty : appId);
			root.SetAttribute("beta", wantBeta.ToString());

			if (appId == null || appId.Trim().Length == 0)
			{
				AppendText(root, "ss-returncode", "MissingApplicationId");
				return root;
			}

			XmlElement best = null;
			Version bestVersion = null;
			foreach (XmlNode node in versions.DocumentElement.ChildNodes)
			{
				XmlElement entry = node as XmlElement;
				if (entry == null || entry.LocalName != "application")
					continue;
				if (!SameId(entry.GetAttribute("id"), appId))
					continue;
				if (IsTrue(entry.GetAttribute("beta")) && !wantBeta)
					continue;

				Version v = ParseVersion(entry.GetAttribute("version"));
				if (best == null || Compare(v, bestVersion) > 0)
				{
					best = entry;
					bestVersion = v;
				}
			}

			if (best == null)
			{
				AppendText(root, "ss-returncode", "UnknownApplicationId");
				return root;
			}

			XmlElement bmVersion = reply.CreateElement("bm-version");
			root.AppendChild(bmVersion);
			if (best.HasAttribute("version"))
				AppendText(bmVersion, "Version", best.GetAttribute("version").Trim());
			if (best.HasAttribute("url"))
				AppendText(bmVersion, "URL", best.GetAttribute("url").Trim());
			return root;
		}

		// Url -> local file path; anything that is not on this machine is refused like an unreachable service.
		private static string ResolveLocalPath(string url)
		{
			if (url == null || url.Trim().Length == 0)
				throw new WebException("VersionInfo: no version file URL is set.", WebExceptionStatus.NameResolutionFailure);

			url = url.Trim();
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				if (!uri.IsFile)
					throw new WebException("VersionInfo: only a local version file can be used, not " + url + ".",
						WebExceptionStatus.NameResolutionFailure);
				if (uri.Host.Length != 0 && !string.Equals(uri.Host, "localhost", StringComparison.OrdinalIgnoreCase))
					throw new WebException("VersionInfo: the version file must be on this machine, not on " + uri.Host + ".",
						WebExceptionStatus.NameResolutionFailure);
				return uri.LocalPath;
			}
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url);
		}

		private static XmlDocument LoadVersionFile(string path)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(path);
			}
			catch (XmlException e)
			{
				throw new InvalidOperationException("VersionInfo: the version file " + path + " is not well-formed XML.", e);
			}
			catch (Exception e)
			{
				if (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException ||
					e is ArgumentException || e is System.Security.SecurityException)
					throw new WebException("VersionInfo: the version file " + path + " cannot be read: " + e.Message,
						e, WebExceptionStatus.ConnectFailure, null);
				throw;
			}

			if (doc.DocumentElement == null || doc.DocumentElement.LocalName != "versions")
				throw new InvalidOperationException("VersionInfo: the version file " + path + " has no <versions> root element.");
			return doc;
		}

		private static bool SameId(string listed, string asked)
		{
			if (listed == null)
				return false;
			Guid a, b;
			if (Guid.TryParse(listed.Trim(), out a) && Guid.TryParse(asked.Trim(), out b))
				return a == b;
			return string.Equals(listed.Trim(), asked.Trim(), StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsTrue(string text)
		{
			bool value;
			return text != null && bool.TryParse(text.Trim(), out value) && value;
		}

		private static Version ParseVersion(string text)
		{
			Version v;
			return text != null && Version.TryParse(text.Trim(), out v) ? v : null;
		}

		// A parsed version beats an unparsed one; two unparsed ones keep the first listed.
		private static int Compare(Version a, Version b)
		{
			if (a == null)
				return b == null ? 0 : -1;
			if (b == null)
				return 1;
			return a.CompareTo(b);
		}

		private static void AppendText(XmlElement parent, string name, string text)
		{
			XmlElement e = parent.OwnerDocument.CreateElement(name);
			e.InnerText = text;
			parent.AppendChild(e);
		}
	}
}
