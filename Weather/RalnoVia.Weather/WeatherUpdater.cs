using System;
using System.Net;
using System.IO;
using System.Collections;
using System.Xml;
using System.Threading;
using System.Globalization;
using RalnoVia.Util;
using RalnoVia.Configuration;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.Weather
{
	/// <summary>
	/// Contains information parsed from a weather feed, all data is stored in english.  It is the
	///		responsibility of the client to perform any metric related converions electively.
	/// </summary>
	public class WeatherUpdater : IDisposable
	{
		/// <summary>
		/// Used to store information about various properties
		/// </summary>
		public enum Properties
		{
			/// <summary>
			/// Zipcode of the user
			/// </summary>
			WeatherZipCode,
			/// <summary>
			/// First line of the display name of the location
			/// </summary>
			WeatherLocation,
			/// <summary>
			/// true if using metric system, false otherwise
			/// </summary>
			WeatherMetricUnits,
			/// <summary>
			/// Weather.com id used to request a new weather report
			/// </summary>
			WeatherID,
			/// <summary>
			/// Wethaer.com key used to request a new weather report
			/// </summary>
			WeatherKey,
			/// <summary>
			/// Last time the weather was updated
			/// </summary>
			WeatherLastUpdated,
			/// <summary>
			/// Flag to indicate the system should automatically update the weather
			/// </summary>
			WeatherAutomaticUpdate,
			/// <summary>
			/// Flag to indicate the weather needs to be manually updated
			/// </summary>
			WeatherManualUpdate,
		}
		
		/// <summary>
		/// Contains information about a single days forecast
		/// </summary>
		public class WeatherForecast
		{
			/// <summary>
			/// Index counting from 0 when the record should be displayed, 1 is today, 2 is tomarrow...
			/// </summary>
			public int Index = int.MaxValue;
			/// <summary>
			/// Name of the day (i.e. Monday, Tuesday, etc)
			/// </summary>
			public string DayOfWeek = string.Empty;
			/// <summary>
			/// The date in the format mm/dd/yy
			/// </summary>
			public string Date = string.Empty;
			/// <summary>
			/// The highest forecasted temperature
			/// </summary>
			public int HighTemperature = int.MaxValue;
			/// <summary>
			/// The lowest forecasted temperature
			/// </summary>
			public int LowTemperature = int.MaxValue;
			/// <summary>
			/// The expected time of sunrise
			/// </summary>
			public string Sunrise = string.Empty;
			/// <summary>
			/// The expected time of sunset
			/// </summary>
			public string Sunset = string.Empty;
			/// <summary>
			/// Information about the day part of the day (windspeed, icons, humidity, etc)
			/// </summary>
			public WeatherForecastPart DayPart = null;
			/// <summary>
			/// Information about the night part of the day (windspeed, icons, humidity, etc)
			/// </summary>
			public WeatherForecastPart NightPart = null;
			/// <summary>
			/// Constructs a new instance of the WeatherForecast class
			/// </summary>
			public WeatherForecast()
			{
				DayPart = new WeatherForecastPart();
				NightPart = new WeatherForecastPart();
			}
		}

		/// <summary>
		/// Stores information for a single forecast period (i.e. day, night, etc)
		/// </summary>
		public class WeatherForecastPart
		{
			/// <summary>
			/// A value used to used to retrieve and icon from a .ico file for the specific weather condition
			/// </summary>
			public int IconIndex = int.MaxValue;
			/// <summary>
			/// A text description of the weather conditions (i.e. Sunny, Windy, etc)
			/// </summary>
			public string ConditionsDescription = string.Empty;
			/// <summary>
			/// The chance of precipitation (0-100)
			/// </summary>
			public int ChanceOfPrecipitation = int.MaxValue;
			/// <summary>
			/// The chance of humidity (0-100)
			/// </summary>
			public int Humidity = int.MaxValue;
			/// <summary>
			/// The speed in miles per hour of the wind
			/// </summary>
			public int WindSpeed = int.MaxValue;
			/// <summary>
			/// The speed in miles per hour of the wind gusting
			/// </summary>
			public int WindGustSpeed = int.MaxValue;
			/// <summary>
			/// The direction of the wind in degrees
			/// </summary>
			public int WindDirectionDegrees = int.MaxValue;
			/// <summary>
			/// A direction description (i.e. NNE, SE, S...)
			/// </summary>
			public string WindDirectionDescription = string.Empty;
		}
		
		/// <summary>
		/// Contains information about the current weather conditions at a location
		/// </summary>
		public class WeatherInfo : WeatherForecastPart
		{
			/// <summary>
			/// The raw xml data used to create this instance
			/// </summary>
			public string[] RawFeed = null;
			/// <summary>
			/// The user friendly name of the location (i.e. Houston, TX)
			/// </summary>
			public string DisplayName = string.Empty;
			/// <summary>
			/// The last time the server was updated with the latest weather information
			/// </summary>
			public string LastUpdated = string.Empty;
			/// <summary>
			/// The actual temperature at the location
			/// </summary>
			public int ActualTemperature = int.MaxValue;
			/// <summary>
			/// The feels like temperature at the location
			/// </summary>
			public int FeelsLikeTemperature = int.MaxValue;
			/// <summary>
			/// The atmospheric pressure at the location (in inches)
			/// </summary>
			public double Barometer = double.PositiveInfinity;
			/// <summary>
			/// A text description of the atmospheric pressure
			/// </summary>
			public string BarometerDescription = string.Empty;
			/// <summary>
			/// The visibility in miles
			/// </summary>
			public double Visibility = double.PositiveInfinity;
			/// <summary>
			/// An ultraviolet index number
			/// </summary>
			public int UltraViolet = int.MaxValue;
			/// <summary>
			/// The ultraviolet index in text form 
			/// </summary>
			public string UltraVioletDescription = string.Empty;
			/// <summary>
			/// The dewpoint of the location
			/// </summary>
			public int DewPoint = int.MaxValue;

			// following items aren't part of weatherinfo really, but it takes up space, and is easier to parse
			//	in this context

			/// <summary>
			/// The last time forecast information was updated on the weathers server
			/// </summary>
			public string LastUpdatedForecast = string.Empty;

			/// <summary>
			/// ArrayList filled with WeatherUpdater.WeatherForecast items
			/// </summary>
			public ArrayList WeatherForecasts = null;

			/// <summary>
			/// Constructs a new instance of the WeatherInfo class
			/// </summary>
			public WeatherInfo()
			{
				WeatherForecasts = new ArrayList();
				RawFeed = new string[Enum.GetValues(typeof(UpdateType)).Length];
				for (int i=0;i<RawFeed.Length;i++)
					RawFeed[i] = string.Empty;
			}
		}

		/// <summary>
		/// Contains information about how to call the weather feed
		/// </summary>
		public enum UpdateType
		{
			/// <summary>
			/// Current conditions feed
			/// </summary>
			cc,
			/// <summary>
			/// Forecasted data, set to 5 days
			/// </summary>
			dayf,
			/// <summary>
			/// Provides which 
			/// </summary>
			lnks,
		 }

		/// <summary>
		/// Returns an array of locations that met the search parameter as a string.
		/// </summary>
		/// <param name="search">The expression used to search for locations, LIKE is the part that gets placed after LIKE.  I.e. A search string of LIKE GREEN
		///		would find all locations with the name GREEN in it, so GREENBELT and FT GREEN would be possible return values</param>
		/// <returns>An ArrayList of LocationInfo objects that meet the search criteria.</returns>
		public static ArrayList GetLocations(string search)
		{
			if (search == null || search.Length == 0)
				return new System.Collections.ArrayList();

			System.Collections.ArrayList locs = new System.Collections.ArrayList();

			System.Net.HttpWebRequest http = null;
			System.Net.WebResponse responsePage = null;
			XmlDocument locXml = new XmlDocument();
			string baseUrl;
			((Config)SingletonConfig.Instance).GetPropertyAsString("WeatherServiceURL",out baseUrl);
			string url = baseUrl+"/search/search?where="+search;
			try
			{
				http = (HttpWebRequest)WebRequest.Create(url);

				http.Method = "GET";
				http.Headers.Add("Pragma","no-cache");
				http.Headers.Add("Cache-Control","no-cache");
				http.Headers.Add("Expires","Wed, 01 May 1996 12:00:00 GMT");
				http.Credentials = CredentialCache.DefaultCredentials;
				responsePage = http.GetResponse();
				System.IO.StreamReader steamRead = new StreamReader(responsePage.GetResponseStream());

				string res = steamRead.ReadToEnd();

				locXml.LoadXml(res);
			}
			catch (Exception we)
			{
				AppException.PrintException(we);
				return locs;
			}

			foreach (XmlElement element in locXml.DocumentElement.SelectNodes("loc"))
			{
				try
				{
					WeatherUpdater.LocationInfo loc = new WeatherUpdater.LocationInfo(element.InnerText,element.GetAttribute("id"),(WeatherUpdater.LocationInfo.TypeID)Enum.Parse( typeof(WeatherUpdater.LocationInfo.TypeID),element.GetAttribute("type"),true));
					locs.Add(loc);
				}
				catch (Exception ex)
				{
					AppException.PrintException(ex);
				}
			}

			return locs;
		}

		/// <summary>
		/// Current weather information for the location
		/// </summary>
		public WeatherInfo Weather
		{
			get{return _weather;}
		}

		/// <summary>
		/// Gets the answer directory home directory
		/// </summary>
		public string HomeDirectory
		{
			get
			{
				lock(_homeDirectoryLock)
				{
					return _homeDirectory;
				}
			}
		}
			
		string _homeDirectory = string.Empty;
		TimeSpan[] _updateInterval = new TimeSpan[]
											  {
												  new TimeSpan(0,30,0),
												  new TimeSpan(2,0,0),
												  new TimeSpan(12,0,0),
											  };
		WeatherInfo _weather = null;
		private Thread _weatherThread = null;
		object _homeDirectoryLock = null;

		/// <summary>
		/// Contains information about the possible weather locations that match the users
		/// search criteria.
		/// </summary>
		public class LocationInfo
		{
			/// <summary>
			/// Enum holding various typeids for weather.com
			/// </summary>
			public enum TypeID
			{
				/// <summary>
				/// Type id for city info in the search
				/// </summary>
				City = 1,
				/// <summary>
				/// Type id for zip code info in the search
				/// </summary>
				ZipCode = 4,
			}
			/// <summary>
			/// The weather.com display name (i.e. Houston, TX)
			/// </summary>
			public string Name = string.Empty;
			/// <summary>
			/// A unique identifier that identifies the location to weather.com
			/// </summary>
			public string ID = string.Empty;
			/// <summary>
			/// Enum used to help interpret the results of the search
			/// </summary>
			public TypeID Type = TypeID.City;
			/// <summary>
			/// Constructs a new instance of the LocationInfo class
			/// </summary>
			/// <param name="name">The display name</param>
			/// <param name="id">The unique indentifier for weather.com</param>
			/// <param name="type">The type of data (city, zip, etc)</param>
			public LocationInfo(string name, string id, TypeID type)
			{
				Name=name;
				ID = id;
				Type = type;
			}
		}

		/// <summary>
		/// Constructs a new instance of thw WeatherUpdatr class
		/// </summary>
		/// <param name="directoryName">Home directory used to store and retrieve weather information</param>
		public WeatherUpdater(string directoryName)
		{
			_homeDirectoryLock = new object();
			_homeDirectory = directoryName;
			_weather = new WeatherInfo();
			// parse out specific items that we need and send them down to the
			//	weatherinfo class, the class has no knowledge of how or why it
			//	is getting the data.

			Load();
			_weatherThread = new Thread(new ThreadStart(WeatherThreadProc));
			_weatherThread.IsBackground = true;
			_weatherThread.Start();
		}

		/// <summary>
		/// Disposes of the instance of the WeatherUpdateer
		/// </summary>
		public void Dispose()
		{
			_weatherThread.Abort();
		}

		/// <summary>
		/// Loads weather information from the cached weather files
		/// </summary>
		public void Load()
		{
			TextReader readerCached;
			string cachedDoc = null;

			// sort the update intervals so that the largest goes first
			//	so that the faster intervals will override the slower ones
			//	when doing the forecast parsing
			System.Array sortedValues = System.Enum.GetValues(typeof(UpdateType));
			System.Array.Sort( _updateInterval, sortedValues );
			System.Array.Reverse( sortedValues );

			foreach(UpdateType type in sortedValues)
			{
				try
				{
					bool[] toUpdate = new bool[System.Enum.GetValues(typeof(UpdateType)).Length];
					toUpdate[(int)type] = true;

					readerCached = File.OpenText(Path.Combine(_homeDirectory,"cachedWeather "+type.ToString()+".xml"));
					cachedDoc = readerCached.ReadToEnd();
					readerCached.Close();
					ParseWeatherData(cachedDoc,ref _weather,toUpdate);
				}
				catch
				{
					Logging.WriteLog("Could not find cached weather for "+type.ToString());
					((Config)SingletonConfig.Instance).SetProperty(type.ToString()+Properties.WeatherLastUpdated.ToString(),DateTime.MinValue);
				}
			}
		}

		/// <summary>
		/// Checks the weather updater service to determine if its time to update the weather
		/// </summary>
		private void WeatherThreadProc()
		{
			string zipcode;
			bool metricUnits;
			DateTime inError = DateTime.MaxValue;
			TimeSpan errorDelay = new TimeSpan(0,0,30,0,0);
			bool errored = false;
			((Config)SingletonConfig.Instance).GetPropertyAsString(Properties.WeatherZipCode.ToString(),out zipcode);
			((Config)SingletonConfig.Instance).GetPropertyAsBool(Properties.WeatherMetricUnits.ToString(), out metricUnits);

			try
			{
				while(true)
				{
					string tmpString;
					((Config)SingletonConfig.Instance).GetPropertyAsString(Properties.WeatherZipCode.ToString(),out tmpString);
					bool tmpMetricUnits;
					((Config)SingletonConfig.Instance).GetPropertyAsBool(Properties.WeatherMetricUnits.ToString(), out tmpMetricUnits);
					bool manualUpdate;
					((Config)SingletonConfig.Instance).GetPropertyAsBool(Properties.WeatherManualUpdate.ToString(),out manualUpdate);
					
					bool autoUpdate;
					if (!((Config)SingletonConfig.Instance).GetPropertyAsBool(Properties.WeatherAutomaticUpdate.ToString(),out autoUpdate))
						autoUpdate = true;

					// hack to slow down polling if auto update isn't enabled
					if (!autoUpdate && !manualUpdate)
					{
						Thread.Sleep(1000);
						continue;
					}

					if (errored)
					{
						if (!manualUpdate && DateTime.Now-inError < errorDelay)
						{
							Thread.Sleep(1000);
							continue;
						}

						errored = false;
					}

					if (manualUpdate)
					{
						Reset();
						((Config)SingletonConfig.Instance).SetProperty(Properties.WeatherManualUpdate.ToString(),false);
					}

					if (tmpMetricUnits != metricUnits || tmpString != zipcode)
					{
						metricUnits = tmpMetricUnits;
						zipcode = tmpString;
						Reset();
					}

					//http://www.weather.com/twc/libraries/weather_plugin_utlity/Partner_Weather_Plugin_Utlity.js
					//http://xoap.weather.com/help
					bool[] toUpdate = new bool[System.Enum.GetValues(typeof(UpdateType)).Length];

					foreach(UpdateType type in System.Enum.GetValues(typeof(UpdateType)))
					{
						DateTime lastUpdated;
						((Config)SingletonConfig.Instance).GetPropertyAsDateTime(type.ToString()+Properties.WeatherLastUpdated.ToString(),out lastUpdated);
						int typeInt = (int)type;
						toUpdate[typeInt] = (DateTime.UtcNow-lastUpdated) > _updateInterval[typeInt];
					}

					// ok, check the web service to get some possible weather information
					try
					{
						bool[] updated = null;
						string xml = CallWebService(toUpdate,out updated);
						
						bool hasUpdated = false;

						foreach(UpdateType type in System.Enum.GetValues(typeof(UpdateType)))
						{
							int typeInt = (int)type;
							if (toUpdate[typeInt])
								((Config)SingletonConfig.Instance).SetProperty(type.ToString()+Properties.WeatherLastUpdated.ToString(),DateTime.UtcNow);

							if (updated[typeInt])
								hasUpdated = true;
						}

						if (hasUpdated)
						{
							// update our weather data
							if (_weather == null)
								ParseWeatherData(xml,ref _weather,updated);
							else lock(_weather)
							{
								ParseWeatherData(xml,ref _weather,updated);
							}

							// save the data locally
							Save(updated); 
						}
					}
					catch (ThreadAbortException)
					{
					}
					catch (Exception ex)
					{
						errored = true;
						inError = DateTime.Now;
						// weather error off web service
						AppException.PrintException(ex); 
					}

					Thread.Sleep(1000);					
				}
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
			}
			catch (Exception ex)
			{
				// web service died
				AppException.PrintException(ex);
			}
		}
		
		/// <summary>
		/// Saves updated weather information to disk
		/// </summary>
		/// <param name="sources">The updated source</param>
		public void Save(bool[] sources)
		{
			// save weather region file
			foreach(UpdateType type in System.Enum.GetValues(typeof(UpdateType)))
			{
				int typeInt = (int)type;
				if (_weather != null && sources[typeInt] && typeInt < sources.Length)
				{
					string rawData = string.Empty;
					lock(_weather)
					{
						rawData = _weather.RawFeed[typeInt];
					}

					lock(_homeDirectoryLock)
					{
						try
						{
							TextWriter writer = new StreamWriter(Path.Combine(_homeDirectory,"cachedWeather "+type.ToString()+".xml"));
							writer.Write(rawData);
							writer.Close();
						}
						catch (ThreadAbortException)
						{
							Thread.ResetAbort();
						}
						catch (Exception ex)
						{
							AppException.PrintException(ex);
						}
					}
				}
			}
		}

		private string CallWebService(bool[] toUpdate, out bool[] updated)
		{
			bool updateFromWeb = false;
			updated = new bool[toUpdate.Length];
			for (int i=0;i<updated.Length;i++)
				updated[i]=false;
			
			string metricUnits;
			string zipcode, weatherID, key, baseUrl;
			bool metric;


			// and update our current weather reports
			((Config)SingletonConfig.Instance).GetPropertyAsString(Properties.WeatherZipCode.ToString(),out zipcode);
			((Config)SingletonConfig.Instance).GetPropertyAsString(Properties.WeatherID.ToString(),out weatherID);
			((Config)SingletonConfig.Instance).GetPropertyAsString(Properties.WeatherKey.ToString(),out key);
			((Config)SingletonConfig.Instance).GetPropertyAsBool(Properties.WeatherMetricUnits.ToString(), out metric);
			((Config)SingletonConfig.Instance).GetPropertyAsString("WeatherServiceURL",out baseUrl);
			if (zipcode.Length == 0)
				zipcode = "77087";
			if (weatherID.Length == 0)
				weatherID = "YOUR_PARTNER_ID";
			if (key.Length == 0)
				key = "YOUR_LICENSE_KEY";

			metricUnits = "s";
			if (metric)
				metricUnits = "m";

			string url = String.Format(baseUrl+"/weather/local/{0}?unit={1}&prod=xoap&par={2}&key={3}",zipcode,metricUnits,weatherID,key);

			for (int i=0;i<toUpdate.Length;i++)
			{
				if (toUpdate[i])
				{
					updateFromWeb = true;

					switch((UpdateType)i)
					{
						case UpdateType.cc:
							url += "&cc=*";	
							break;
						case UpdateType.dayf:
							url += "&dayf=5";
							break;
						case UpdateType.lnks:
							url += "&link=xoap";
							break;

					}
				}
			}

			if (!updateFromWeb)
				return string.Empty;

			Logging.WriteLog("Weather Updater checking weather: "+url.Replace("&key="+key,"&key=****"));
			System.Net.HttpWebRequest http = (HttpWebRequest)WebRequest.Create(url);

			http.Method = "GET";
			http.Headers.Add("Pragma","no-cache");
			http.Headers.Add("Cache-Control","no-cache");
			http.Headers.Add("Expires","Wed, 01 May 1996 12:00:00 GMT");
			http.Credentials = CredentialCache.DefaultCredentials;
			System.Net.WebResponse responsePage = http.GetResponse();
			System.IO.StreamReader steamRead = new StreamReader(responsePage.GetResponseStream());

			string res = steamRead.ReadToEnd();
			for (int i=0;i<updated.Length;i++)
				updated[i] = toUpdate[i];
			return res;
		}

		/// <summary>
		/// Resets the information contained in the WeatherUpdater to blank defaults
		/// </summary>
		public void Reset()
		{
			if (_weather == null)
				_weather = new WeatherInfo();
			else
				lock(_weather)
				{
					_weather = new WeatherInfo();
				}

			lock (_homeDirectoryLock)
			{
				foreach(UpdateType type in System.Enum.GetValues(typeof(UpdateType)))
				{
					((Config)SingletonConfig.Instance).SetProperty(type.ToString()+Properties.WeatherLastUpdated.ToString(),DateTime.MinValue);
					try
					{
						File.Delete(Path.Combine(_homeDirectory,"cachedWeather "+type.ToString()+".xml"));
					}
					catch (Exception ex)
					{
						AppException.PrintException(ex);
					}
				}
			}
		}

		private void ParseWeatherData(string xml, ref WeatherInfo info, bool[] sources)
		{
			if (info == null)
				info = new WeatherInfo();

			XmlDocument weatherXML = new XmlDocument();
			for (int i=0;i<sources.Length;i++)
				if (sources[i])
					info.RawFeed[i]	= xml;

			try
			{
				weatherXML.LoadXml(xml);
				XmlNode node = null;
				XmlNode loc;
				try
				{
					loc = weatherXML.SelectSingleNode("weather/loc");
					node = loc.SelectSingleNode("dnam");
					info.DisplayName = node.InnerText;
				}
				catch // weather isn't always updated correctly
				{
				}

				XmlNode cc = weatherXML.SelectSingleNode("weather/cc");
				XmlNode wind;
				try
				{
					wind = cc.SelectSingleNode("wind");
					try
					{
						node = wind.SelectSingleNode("s");
						info.WindSpeed = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
					}
					catch
					{
						info.WindSpeed = 0;
					}

					try
					{
						node = wind.SelectSingleNode("t");
						info.WindDirectionDescription = node.InnerText;
					}
					catch
					{
					}

					try
					{
						node = wind.SelectSingleNode("d");
						info.WindDirectionDegrees = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}
					try
					{
						node = wind.SelectSingleNode("gust");
						info.WindGustSpeed = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}
				}
				catch // weather isn't always updated correctly, can't do any better
				{
				}

				try
				{
					node = cc.SelectSingleNode("tmp");
					info.ActualTemperature = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
				}
				catch
				{

				}

				try
				{
					node = cc.SelectSingleNode("flik");
					info.FeelsLikeTemperature = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
				}
				catch
				{
				}
					
				try
				{
					node = cc.SelectSingleNode("t");
					info.ConditionsDescription = node.InnerText;
				}
				catch
				{
				}

				try
				{
					node = cc.SelectSingleNode("icon");
					info.IconIndex = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
				}
				catch
				{
				}			
				
				try
				{
					node = cc.SelectSingleNode("bar/r");
					info.Barometer = double.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
				}
				catch
				{
				}
					
				try
				{
					node = cc.SelectSingleNode("bar/d");
					info.BarometerDescription = node.InnerText;
				}
				catch
				{
				}

				try
				{
					node = cc.SelectSingleNode("hmid");
					info.Humidity = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
				}
				catch
				{
				}

				try
				{
					node = cc.SelectSingleNode("vis");
					info.Visibility = double.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
				}
				catch
				{
					if (node != null && node.InnerText.ToUpper() == "N/A")
						info.Visibility = double.PositiveInfinity;
				}
			
				try
				{
					node = cc.SelectSingleNode("uv/i");
					info.UltraViolet = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
				}
				catch
				{
				}

				try
				{
					node = cc.SelectSingleNode("uv/t");
					info.UltraVioletDescription = node.InnerText;
				}
				catch
				{
				}
					
				try
				{
					node = cc.SelectSingleNode("dewp");
					info.DewPoint = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
				}
				catch
				{
				}

				try
				{
					node = cc.SelectSingleNode("lsup");
					info.LastUpdatedForecast = node.InnerText;
				}
				catch
				{
				}

				XmlNodeList forecastSource = null;
				XmlNode dayf;
				try
				{
					dayf = weatherXML.SelectSingleNode("weather/dayf");
					forecastSource = dayf.SelectNodes("day");
				}
				catch
				{
				}

				if (forecastSource != null && forecastSource.Count > 0)
					info.WeatherForecasts.Clear();
				else return;

				foreach(XmlNode day in forecastSource)
				{
					WeatherForecast forecast = new WeatherForecast();

					try
					{
						forecast.Index = int.Parse(day.Attributes["d"].Value,NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}

					try
					{
						forecast.DayOfWeek = day.Attributes["t"].Value;	
						forecast.Date = day.Attributes["dt"].Value;
					}						
					catch
					{
					}

					try
					{
						node = day.SelectSingleNode("hi");
						forecast.HighTemperature = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}

					try
					{
						node = day.SelectSingleNode("low");
						forecast.LowTemperature = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
					}
					catch
					{
					}

					try
					{
						node = day.SelectSingleNode("sunr");
						forecast.Sunrise = node.InnerText;
					}
					catch
					{
					}

					try
					{
						node = day.SelectSingleNode("suns");
						forecast.Sunset = node.InnerText;
					}
					catch
					{
					}

					XmlNodeList parts = day.SelectNodes("part");
					foreach(XmlNode part in parts)
					{
						WeatherForecastPart target = forecast.DayPart;
						if (part.Attributes["p"].Value == "n")
							target = forecast.NightPart;
							
						try
						{						
							node = part.SelectSingleNode("icon");
							target.IconIndex = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
						}	
						catch
						{
						}
							
						try
						{
							node = part.SelectSingleNode("t");
							target.ConditionsDescription = node.InnerText;
						}
						catch
						{
						}

						try
						{	
							node = part.SelectSingleNode("wind/s");
							target.WindSpeed = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
						}
						catch
						{
							target.WindSpeed = 0;
						}

						try
						{	
							node = part.SelectSingleNode("wind/d");
							target.WindDirectionDegrees = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
						}
						catch
						{
						}

						try
						{	
							node = part.SelectSingleNode("wind/t");
							target.WindDirectionDescription = node.InnerText;
						}
						catch
						{
						}

						try
						{
							node = part.SelectSingleNode("ppcp");
							target.ChanceOfPrecipitation = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
						}
						catch
						{
						}

						try
						{
							node = part.SelectSingleNode("hmid");
							target.Humidity = int.Parse(node.InnerText,NumberFormatInfo.InvariantInfo);
						}
						catch
						{
						}	
					}
							
					info.WeatherForecasts.Add(forecast);
				}
				
				
				{
					if (info.WeatherForecasts.Count <= 0)
						return;

					WeatherForecast forecast = info.WeatherForecasts[0] as WeatherForecast;
					if (forecast == null)
						return;
				
				
					info.ChanceOfPrecipitation = forecast.DayPart.ChanceOfPrecipitation;
					if (info.ChanceOfPrecipitation == int.MaxValue || info.ChanceOfPrecipitation == int.MinValue)
						info.ChanceOfPrecipitation = forecast.NightPart.ChanceOfPrecipitation;
				}
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
			}
			catch (Exception ex)
			{
				AppException.PrintException(ex);
			}
		}
	}
}
