// Stand-in for the weather feed web service (xoap.weather.com) asked by the Weather plug-in's WeatherUpdater
// (Weather/RalnoVia.Weather/WeatherUpdater.cs: GetLocations and CallWebService).
// A small HTTP server on 127.0.0.1 that computes every answer from the request and a local file of places
// (WeatherPlaces.xml beside this program); it never contacts another host. The plug-in's WeatherServiceURL setting
// points at it.
//   GET /search/search?where=TEXT          -> <search><loc id=".." type="1">Name</loc>...</search>: every place whose
//                                             name contains TEXT (any case) or whose zip code is TEXT
//   GET /weather/local/ID?unit=s|m[&cc=*][&dayf=5][&link=xoap]
//                                          -> <weather><loc id><dnam/></loc>[<cc>..</cc>][<dayf>..</dayf>][<lnks>..</lnks>]</weather>
//                                             for the place with that id or zip; unit=m converts to C, km/h, millibars, km;
//                                             forecast day names and dates count from today
//   anything else, or an unknown place     -> 404
// Start: mono WeatherService.exe [port [places file]]   (default 8765 and WeatherPlaces.xml beside the program)
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace WeatherService
{
	public class WeatherServer : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		readonly string _placesFile;
		readonly Thread _thread;

		public string BaseUrl { get; private set; }

		public WeatherServer(int port, string placesFile)
		{
			_placesFile = placesFile;
			BaseUrl = "http://127.0.0.1:" + port;
			_listener.Prefixes.Add(BaseUrl + "/");
			_listener.Start();
			_thread = new Thread(Serve);
			_thread.IsBackground = true;
			_thread.Start();
		}

		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 8765;
			string places = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WeatherPlaces.xml");
			using (WeatherServer server = new WeatherServer(port, places))
			{
				Console.WriteLine("Weather service stand-in on " + server.BaseUrl + "/ (Ctrl+C ends it)");
				Thread.Sleep(Timeout.Infinite);
			}
		}

		void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }		// stopped
				try
				{
					string answer = Answer(context.Request.Url);
					context.Response.StatusCode = answer == null ? 404 : 200;
					context.Response.ContentType = "text/xml; charset=utf-8";
					byte[] body = Encoding.UTF8.GetBytes(answer ?? "<error>unknown request or place</error>");
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		/// <summary>The XML answer to a request, null when there is none.</summary>
		public string Answer(Uri url)
		{
			XmlDocument places = new XmlDocument();
			places.Load(_placesFile);
			string path = url.AbsolutePath;
			if (path == "/search/search")
				return Search(places, Query(url, "where") ?? "");
			if (path.StartsWith("/weather/local/"))
				return Weather(places, Uri.UnescapeDataString(path.Substring("/weather/local/".Length)), url);
			return null;
		}

		static string Query(Uri url, string name)
		{
			foreach (string pair in url.Query.TrimStart('?').Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && pair.Substring(0, eq) == name)
					return Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}
			return null;
		}

		static string Search(XmlDocument places, string where)
		{
			StringBuilder xml = new StringBuilder("<search ver=\"2.0\">");
			string text = where.Trim();
			foreach (XmlElement place in places.DocumentElement.SelectNodes("place"))
				if (text.Length > 0 && (place.GetAttribute("name").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 || place.GetAttribute("zip") == text))
					xml.AppendFormat("<loc id=\"{0}\" type=\"{1}\">{2}</loc>", Esc(place.GetAttribute("id")), Esc(place.GetAttribute("type")), Esc(place.GetAttribute("name")));
			return xml.Append("</search>").ToString();
		}

		string Weather(XmlDocument places, string id, Uri url)
		{
			XmlElement place = null;
			foreach (XmlElement p in places.DocumentElement.SelectNodes("place"))
				if (p.GetAttribute("id") == id || p.GetAttribute("zip") == id)
					place = p;
			if (place == null)
				return null;
			bool metric = Query(url, "unit") == "m";
			StringBuilder xml = new StringBuilder("<weather ver=\"2.0\">");
			xml.AppendFormat("<head><ut>{0}</ut><ud>{1}</ud><us>{2}</us><up>{3}</up></head>", metric ? "C" : "F", metric ? "km" : "mi", metric ? "km/h" : "mph", metric ? "mb" : "in");
			xml.AppendFormat("<loc id=\"{0}\"><dnam>{1}</dnam><sunr>{2}</sunr><suns>{3}</suns></loc>", Esc(place.GetAttribute("id")), Esc(place.GetAttribute("name")), place.GetAttribute("sunr"), place.GetAttribute("suns"));
			if (Query(url, "cc") != null)
				xml.AppendFormat("<cc><lsup>{0}</lsup><obst>{1}</obst><tmp>{2}</tmp><flik>{3}</flik><t>{4}</t><icon>{5}</icon>"
					+ "<bar><r>{6}</r><d>{7}</d></bar><wind><s>{8}</s><gust>{9}</gust><d>{10}</d><t>{11}</t></wind>"
					+ "<hmid>{12}</hmid><vis>{13}</vis><uv><i>{14}</i><t>{15}</t></uv><dewp>{16}</dewp></cc>",
					DateTime.Now.ToString("M/d/yy h:mm tt", CultureInfo.InvariantCulture), Esc(place.GetAttribute("name")),
					Temp(place, "tmp", metric), Temp(place, "flik", metric), Esc(place.GetAttribute("t")), place.GetAttribute("icon"),
					Convert(place, "bar", metric, 33.8639, "0.0"), place.GetAttribute("bard"), Convert(place, "winds", metric, 1.609344, "0"),
					Convert(place, "gust", metric, 1.609344, "0"), place.GetAttribute("windd"), place.GetAttribute("windt"), place.GetAttribute("hmid"),
					Convert(place, "vis", metric, 1.609344, "0.0"), place.GetAttribute("uv"), place.GetAttribute("uvt"), Temp(place, "dewp", metric));
			if (Query(url, "dayf") != null)
			{
				xml.AppendFormat("<dayf><lsup>{0}</lsup>", DateTime.Now.ToString("M/d/yy h:mm tt", CultureInfo.InvariantCulture));
				int d = 0;
				foreach (XmlElement day in place.SelectNodes("day"))
				{
					DateTime date = DateTime.Today.AddDays(d);
					xml.AppendFormat("<day d=\"{0}\" t=\"{1}\" dt=\"{2}\"><hi>{3}</hi><low>{4}</low><sunr>{5}</sunr><suns>{6}</suns>", d++,
						date.ToString("dddd", CultureInfo.InvariantCulture), date.ToString("MMM d", CultureInfo.InvariantCulture),
						Temp(day, "hi", metric), Temp(day, "low", metric), place.GetAttribute("sunr"), place.GetAttribute("suns"));
					xml.AppendFormat("<part p=\"d\"><icon>{0}</icon><t>{1}</t><ppcp>{2}</ppcp></part><part p=\"n\"><icon>{3}</icon><t>{4}</t><ppcp>{5}</ppcp></part></day>",
						day.GetAttribute("icon"), Esc(day.GetAttribute("t")), day.GetAttribute("ppcp"), day.GetAttribute("nicon"), Esc(day.GetAttribute("nt")), day.GetAttribute("nppcp"));
				}
				xml.Append("</dayf>");
			}
			if (Query(url, "link") != null)
				xml.AppendFormat("<lnks type=\"prmo\"><link pos=\"1\"><l>{0}/forecast/{1}?prod=xoap</l><t>Local Forecast</t></link>"
					+ "<link pos=\"2\"><l>{0}/radar/{1}?prod=xoap</l><t>Radar</t></link></lnks>", BaseUrl, Esc(place.GetAttribute("id")));
			return xml.Append("</weather>").ToString();
		}

		/// <summary>A temperature in F, or in C (rounded) for metric.</summary>
		static string Temp(XmlElement e, string name, bool metric)
		{
			double f;
			if (!metric || !double.TryParse(e.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return e.GetAttribute(name);
			return Math.Round((f - 32) * 5 / 9).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>A value multiplied by factor for metric; text that is not a number (N/A) passes unchanged.</summary>
		static string Convert(XmlElement e, string name, bool metric, double factor, string format)
		{
			double v;
			if (!metric || !double.TryParse(e.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
				return e.GetAttribute(name);
			return (v * factor).ToString(format, CultureInfo.InvariantCulture);
		}

		static string Esc(string s)
		{
			return System.Security.SecurityElement.Escape(s);
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
