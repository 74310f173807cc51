/*
 * Builds a weather display from a WeatherUpdater rooted at this assembly's folder and refreshes it
 * once per frame. The constructor creates every text window, picture and header control, including
 * one set of controls for each of four forecast days, and adds them all to the screen. FrameMove
 * reads the newest per-feed update time from the shared config. Only when that time has moved
 * forward does it rebuild the link buttons from the raw link feed and copy current conditions and
 * forecasts into the controls, under a lock on the updater's Weather object. Sentinel values are
 * shown as "Not Available" through the CheckValue helpers, and the click handlers open web pages
 * tagged with the configured WeatherID.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Xml;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;
using RalnoVia.Configuration;
using RalnoVia.Util.Helpers;
using RalnoVia.Weather;
using Button = RalnoVia.ViewScape.Widgets.Button;

namespace RalnoVia.Plugins.Weather
{
	/// <summary>
	/// Each control is exposed through a read-only property. The constructor adds every control to
	/// the screen once, and FrameMove only rewrites their Text and Background.
	/// </summary>
	public class WeatherScreen : ScreenBase, IDisposable
	{
		private const int _days = 4; //Today + 4 days = five days
	
		/// <summary>
		/// Source of all displayed data. Its Weather object is also the lock held whenever this
		/// screen reads from it, and the updater is disposed in DisposeCore.
		/// </summary>
		WeatherUpdater _updater = null;

		TextWindow _location = null;
		TextWindow _currentTemp = null;
		TextWindow _feelsLikeTemp = null;
		TextWindow _humidity = null;
		TextWindow _visibility = null;
		TextWindow _currentConditions = null;
		TextWindow _lowHigh = null;
		TextWindow _ultraViolet = null;
		TextWindow _dewPoint = null;
		TextWindow _wind = null;
		TextWindow _barometer = null;
		TextWindow _precipitation = null;
		Window _currentPicture = null;
		Button _weatherLogo = null;
		TextButton _weatherHeader = null;
		TextWindow _lastUpdated = null;
		/// <summary>
		/// Time the link buttons were last rebuilt successfully; MinValue lets the first rebuild
		/// run once the links feed has any stored time.
		/// </summary>
		DateTime _lastUpdateLinks = DateTime.MinValue;
		/// <summary>
		/// Newest update time already shown; FrameMove returns early unless a config time is later
		/// than this.
		/// </summary>
		DateTime _lastUpdateInformation = DateTime.MinValue;		
		/// <summary>
		/// Maps each link TextButton to its URL string; text_Click looks the URL up by the clicked
		/// sender, and the keys are removed from the screen before each rebuild.
		/// </summary>
		HybridDictionary _buttonToLink = null;

		/// <summary>
		/// Parallel arrays of length _days; slot i shows forecast i+1, because forecast 0 is today
		/// and feeds _lowHigh instead.
		/// </summary>
		TextWindow[] _dayTitle = null;
		TextWindow[] _dayDescription = null;
		TextWindow[] _dayTemp = null;
		TextWindow[] _dayChanceOfPrecipitation = null;
		Window[] _dayPicture = null;
		
		#region Properties
		public Window CurrentPicture
		{
			get {return _currentPicture;}
		}

		public Button WeatherLogo
		{
			get {return _weatherLogo;}
		}
		
		public TextButton WeatherHeader
		{
			get {return _weatherHeader;}
		}

		/// <summary>
		/// The Day1 to Day4 properties map to slots 0 to 3 of the per-day arrays.
		/// </summary>
		public Window Day1Picture
		{
			get {return _dayPicture[0];}
		}

		public Window Day2Picture
		{
			get {return _dayPicture[1];}
		}

		public Window Day3Picture
		{
			get {return _dayPicture[2];}
		}

		public Window Day4Picture
		{
			get {return _dayPicture[3];}
		}

		public TextWindow LastUpdated
		{
			get{return _lastUpdated;}
		}

		public TextWindow LocationText
		{
			get {return _location;}
		}

		public TextWindow CurrentConditionsText
		{
			get {return _currentConditions;}
		}
		
		public TextWindow CurrentTempText
		{
			get {return _currentTemp;}
		}

		public TextWindow FeelsLikeTempText
		{
			get {return _feelsLikeTemp;}
		}

		public TextWindow HumidityText
		{
			get {return _humidity;}
		}
		
		public TextWindow VisibilityText
		{
			get { return _visibility;}
		}

		
		public TextWindow BarometerText
		{
			get {return _barometer;}
		}
		
		public TextWindow PrecipitationText
		{
			get {return _precipitation;}
		}
		
		public TextWindow LowHighText
		{
			get {return _lowHigh;}
		}
		
		public TextWindow UltraVioletText
		{
			get {return _ultraViolet;}
		}
		
		public TextWindow DewPointText
		{
			get {return _dewPoint;}
		}
		
		public TextWindow WindText
		{
			get {return _wind;}
		}
		
		public TextWindow DayTitle1Text
		{
			get {return _dayTitle[0];}
		}
		
		public TextWindow DayTitle2Text
		{
			get {return _dayTitle[1];}
		}

		public TextWindow DayTitle3Text
		{
			get {return _dayTitle[2];}
		}

		public TextWindow DayTitle4Text
		{
			get {return _dayTitle[3];}
		}

		public TextWindow DayDescription1Text
		{
			get {return _dayDescription[0];}
		}

		public TextWindow DayDescription2Text
		{
			get {return _dayDescription[1];}
		}

		public TextWindow DayDescription3Text
		{
			get {return _dayDescription[2];}
		}

		public TextWindow DayDescription4Text
		{
			get {return _dayDescription[3];}
		}

		public TextWindow DayTemp1Text
		{
			get {return _dayTemp[0];}
		}

		public TextWindow DayTemp2Text
		{
			get {return _dayTemp[1];}
		}

		public TextWindow DayTemp3Text
		{
			get {return _dayTemp[2];}
		}

		public TextWindow DayTemp4Text
		{
			get {return _dayTemp[3];}
		}

		public TextWindow DayChanceOfPrecipitation1Text
		{
			get {return _dayChanceOfPrecipitation[0];}
		}

		public TextWindow DayChanceOfPrecipitation2Text
		{
			get {return _dayChanceOfPrecipitation[1];}
		}

		public TextWindow DayChanceOfPrecipitation3Text
		{
			get {return _dayChanceOfPrecipitation[2];}
		}

		public TextWindow DayChanceOfPrecipitation4Text
		{
			get {return _dayChanceOfPrecipitation[3];}
		}
		#endregion

		public WeatherScreen()
		{		
			// The updater's home directory is the folder holding this assembly, and every image
			// path below is built beneath it.
			Assembly asm = Assembly.GetExecutingAssembly();
			FileInfo fi = new FileInfo(asm.Location);

			_buttonToLink = new HybridDictionary();
			_lastUpdateLinks = DateTime.MinValue;

			_updater = new WeatherUpdater(fi.DirectoryName);

			//_weatherHeader
			_weatherHeader = new TextButton();
			_weatherHeader.Click += new EventHandler(_weatherHeader_Click);
			// SetTextButtonProperties reads _weatherHeader.DefaultTextColor, so _weatherHeader
			// must already be assigned before this or any later call.
			SetTextButtonProperties(_weatherHeader);
			this.Add(_weatherHeader);

			//_weatherLogo
			_weatherLogo = new Button();
			_weatherLogo.SelectImage = string.Empty;
			_weatherLogo.Image = string.Empty;
			_weatherLogo.FocusImage = string.Empty;
			// The logo shares the header's click handler, so both open the same page.
			_weatherLogo.Click += new EventHandler(_weatherHeader_Click);
			
			// All three button states use the same logo file under Images/logos, so focus and
			// selection do not change its look.
			_weatherLogo.Image = Path.Combine(_updater.HomeDirectory, "Images", "logos", "TWClogo_64px.png");
			_weatherLogo.FocusImage = Path.Combine(_updater.HomeDirectory, "Images", "logos", "TWClogo_64px.png");
			_weatherLogo.SelectImage = Path.Combine(_updater.HomeDirectory, "Images", "logos", "TWClogo_64px.png");

			this.Add(_weatherLogo);
			
			//_lastUpdated
			_lastUpdated = new TextWindow();
			this.Add(_lastUpdated);

			//_location
			_location = new TextWindow();
			this.Add(_location);

			//_currentConditions
			_currentConditions = new TextWindow();
			this.Add(_currentConditions);
			
			//_currentTemp
			_currentTemp = new TextWindow();
			this.Add(_currentTemp);

			//_feelsLikeTemp
			_feelsLikeTemp = new TextWindow();
			this.Add(_feelsLikeTemp);
			
			//_humidity
			_humidity = new TextWindow();
			this.Add(_humidity);

			//_visibility
			_visibility = new TextWindow();
			this.Add(_visibility);

			//_barometer
			_barometer = new TextWindow();
			this.Add(_barometer);
			
			//_precipitation
			_precipitation = new TextWindow();
			this.Add(_precipitation);

			//_lowHigh
			_lowHigh = new TextWindow();
			this.Add(_lowHigh);
			
			//_ultraViolet
			_ultraViolet = new TextWindow();
			this.Add(_ultraViolet);

			//_dewPoint
			_dewPoint  = new TextWindow();
			this.Add(_dewPoint);

			//_wind
			_wind  = new TextWindow();
			this.Add(_wind);
			
			//_currentPicture
			_currentPicture = new Window();
			this.Add(_currentPicture);
			
			//our days...
			_dayTitle = new TextWindow[_days];
			_dayDescription = new TextWindow[_days];
			_dayTemp = new TextWindow[_days];
			_dayChanceOfPrecipitation = new TextWindow[_days];
			_dayPicture = new Window[_days];
			
			// Each day column gets title, description, temperature, precipitation and picture
			// controls, added in that order.
			for(int i=0; i < _days; i++)
			{
				//title
				_dayTitle[i] = new TextWindow();
				this.Add(_dayTitle[i]);
				
				//description
				_dayDescription[i] = new TextWindow();
				this.Add(_dayDescription[i]);

				//temp
				_dayTemp[i] = new TextWindow();
				this.Add(_dayTemp[i]);

				//chance of precipitation
				_dayChanceOfPrecipitation[i] = new TextWindow();
				this.Add(_dayChanceOfPrecipitation[i]);

				//picture
				_dayPicture[i] = new Window();
				this.Add(_dayPicture[i]);
			}
		}
		#region Overridden Methods
		/// <summary>
		/// Work beyond base.FrameMove and the timestamp check happens only on frames where a stored
		/// update time has moved forward.
		/// </summary>
		public override void FrameMove(DateTime currentTime)
		{
			// These strings only label the numbers, and no conversion happens here. The metric
			// labels are used when the WeatherMetricUnits config flag is true.
			string unit = "F";
			string distance = "miles";
			string speed = "mph";
			string pressure = "inches";
			
			((Config)SingletonConfig.Instance).GetPropertyAsBool(WeatherUpdater.Properties.WeatherMetricUnits.ToString(), out bool metric);
			
			if (metric)
			{
				unit = "C";
				distance = "km";
				speed = "kmph";
				pressure = "millibars";
			}

			base.FrameMove(currentTime);
			
			try 
			{
				DateTime lastUpdate = DateTime.MinValue;
				// The newest time across every UpdateType is kept. Each time is stored in config
				// under the type name followed by the WeatherLastUpdated name.
				foreach (WeatherUpdater.UpdateType ut in Enum.GetValues(typeof(WeatherUpdater.UpdateType)))
				{
					((Config)SingletonConfig.Instance).GetPropertyAsDateTime(ut.ToString() + WeatherUpdater.Properties.WeatherLastUpdated.ToString(), out DateTime time);
					if(time > lastUpdate)
						lastUpdate = time;
				}
				// This return sits inside the try, so when nothing newer has arrived, the rest of
				// FrameMove, including the link and screen updates, is skipped for this frame.
				if(lastUpdate > _lastUpdateInformation)
					_lastUpdateInformation = lastUpdate;
				else
					return;

				// The update time is converted to local time and compared with local midnight
				// today.
				DateTime now = lastUpdate.ToLocalTime();
				DateTime today = new DateTime(DateTime.Now.Year, 
					DateTime.Now.Month, DateTime.Now.Day);

				// A negative t means the update happened after midnight today. For example, an
				// update at 22:00 yesterday gives a t of 2 hours with Days 0, so the text reads
				// Yesterday.
				TimeSpan t = today - now;
				if(t < TimeSpan.Zero)
					_lastUpdated.Text = "Last Updated Today at " + now.ToShortTimeString();
				else if(t.Days < 1)
					_lastUpdated.Text = "Last Updated Yesterday at " + now.ToShortTimeString();
				else
					_lastUpdated.Text = "Last Updated " + t.Days + " days ago at " 
						+ now.ToShortTimeString();
			}
			catch(Exception ex)
			{
				// Errors while reading the times are only logged; the link and screen updates
				// below still run.
				AppException.PrintException(ex);
			}

			#region update links
			((Config)SingletonConfig.Instance).GetPropertyAsDateTime(WeatherUpdater.UpdateType.lnks.ToString() + WeatherUpdater.Properties.WeatherLastUpdated.ToString(), out DateTime linkPotentialLastModified);
			// Link buttons are rebuilt only when the links feed's stored update time is later than
			// the last successful rebuild.
			if(linkPotentialLastModified > _lastUpdateLinks)
			{
				// Old link buttons are taken off the screen and the map is cleared before new ones
				// are created, so repeated rebuilds do not stack buttons.
				foreach(Window win in _buttonToLink.Keys)
				{
					this.Remove(win);					
				}

				_buttonToLink.Clear();
				string rawXML = string.Empty;
				// The raw feed text is copied out under the lock, and parsing happens after the
				// lock is released.
				lock(_updater.Weather)
				{
					rawXML = _updater.Weather.RawFeed[(int)WeatherUpdater.UpdateType.lnks];
				}
			
				try
				{
					XmlDocument weatherPart = new XmlDocument();
					weatherPart.LoadXml(rawXML);

					// Each weather/lnks/link element supplies its label in child t and its URL in
					// child l. A link missing either child throws, which ends this rebuild in the
					// catch below.
					XmlNodeList links = weatherPart.SelectNodes("weather/lnks/link");
					for( int i=0; i<links.Count; i++)
					{
						XmlNode link = links[i];
					
						TextButton hl = new TextButton();
						
						SetTextButtonProperties(hl);
					
						XmlNode node = link.SelectSingleNode("t");
						hl.Text = node.InnerText;
						hl.Click += new EventHandler(text_Click);
						
						node = link.SelectSingleNode("l");
						_buttonToLink[hl] = node.InnerText;
						
						// Buttons form a row of 126-pixel-wide cells starting at x 136, y 467; the
						// third link (i = 2) starts at 136 + 252 = 388.
						hl.RelativeBounds = new Rectangle(136 + 126*i, 467, 126,13);
						this.Add(hl);
					}

					//update last modified time once everything is done
					_lastUpdateLinks = DateTime.UtcNow;
				}
				catch(Exception ex)
				{
					// A failure leaves _lastUpdateLinks unchanged, so the rebuild is tried again
					// on a later frame that passes the timestamp check.
					AppException.PrintException(ex);
				}
			}
			#endregion

			// Every read of _updater.Weather below happens under its lock, so a writer that locks
			// the same object cannot change values partway through the update.
			lock(_updater.Weather)
			{
				#region Update Screen
				//do we update the location??
				if(CheckValue(_location, _updater.Weather.DisplayName))
					_location.Text = _updater.Weather.DisplayName;
				
				if(CheckValue(_currentTemp, _updater.Weather.ActualTemperature))
					_currentTemp.Text = _updater.Weather.ActualTemperature + " " + unit; 

				// Forecast 0 supplies today's low and high; with no forecasts, the field shows Not
				// Available.
				if(_updater.Weather.WeatherForecasts.Count > 0)
				{
					WeatherUpdater.WeatherForecast forecast =
						(WeatherUpdater.WeatherForecast)_updater.Weather.WeatherForecasts[0];

					SetLowHigh(_lowHigh, forecast, unit);
				}
				else
				{
					SetToNotAvailable(_lowHigh);
				}

				if(CheckValue(_feelsLikeTemp, _updater.Weather.FeelsLikeTemperature))
					_feelsLikeTemp.Text = _updater.Weather.FeelsLikeTemperature + " " + unit;
				

				if(CheckValue(_humidity, _updater.Weather.Humidity))
					_humidity.Text = _updater.Weather.Humidity + "%"; 

				// A visibility of positive infinity fails CheckValue, which writes Not Available,
				// and the else branch then overwrites that with Unlimited.
				if(CheckValue(_visibility, _updater.Weather.Visibility))
					_visibility.Text = _updater.Weather.Visibility + " " + distance;
				else if(double.IsPositiveInfinity(_updater.Weather.Visibility))
					_visibility.Text = "Unlimited";
				
				if(CheckValue(_currentConditions, _updater.Weather.ConditionsDescription))
					_currentConditions.Text = _updater.Weather.ConditionsDescription;

				// Both barometer parts must be valid. For 30.1 with a description of Rising, the
				// text reads "30.1 inches and Rising".
				if(CheckValue(_barometer, _updater.Weather.Barometer) 
					&& CheckValue(_barometer, _updater.Weather.BarometerDescription))
					_barometer.Text = _updater.Weather.Barometer + " " + pressure + " and " + _updater.Weather.BarometerDescription;
				
				if(CheckValue(_precipitation, _updater.Weather.ChanceOfPrecipitation))
					_precipitation.Text = _updater.Weather.ChanceOfPrecipitation + "%";

				if(CheckValue(_ultraViolet, _updater.Weather.UltraViolet)
					&& CheckValue(_ultraViolet, _updater.Weather.UltraVioletDescription))
					_ultraViolet.Text = String.Format("{0} ({1})", _updater.Weather.UltraViolet, _updater.Weather.UltraVioletDescription);

				if(CheckValue(_dewPoint, _updater.Weather.DewPoint))
					_dewPoint.Text = _updater.Weather.DewPoint + " " + unit;

				// When direction or speed is invalid, CheckValue has already written Not
				// Available. The else branch then replaces it with the bare direction text if that
				// text mentions calm or the speed is zero.
				if(CheckValue(_wind, _updater.Weather.WindDirectionDescription) 
					&& CheckValue(_wind, _updater.Weather.WindSpeed))
					_wind.Text = String.Format("{0} at {1} {2}", _updater.Weather.WindDirectionDescription,
						_updater.Weather.WindSpeed, speed);
				else if(_updater.Weather.WindDirectionDescription.ToLower().IndexOf("calm") >=0
					|| _updater.Weather.WindSpeed == 0)
					_wind.Text = _updater.Weather.WindDirectionDescription;

				// An icon index of int.MaxValue or int.MinValue means no icon and shows na.png;
				// otherwise, index 12 loads 12.png from Images/128x128.
				if(_updater.Weather.IconIndex != int.MaxValue
					&& _updater.Weather.IconIndex != int.MinValue)
				{
					_currentPicture.Background = Path.Combine(_updater.HomeDirectory, "Images", "128x128", 
						_updater.Weather.IconIndex + ".png");
				}
				else
				{
					_currentPicture.Background = Path.Combine(_updater.HomeDirectory, "Images", "128x128", "na.png");
				}

				for(int i=0; i < _days; ++i)
				{
					// The loop stops when forecast i+1 does not exist. With three forecasts, only
					// slots 0 and 1 are refreshed, and later slots keep their earlier text.
					if(i+1 >= _updater.Weather.WeatherForecasts.Count)
						break;

					WeatherUpdater.WeatherForecast forecast =
						(WeatherUpdater.WeatherForecast)_updater.Weather.WeatherForecasts[i+1];
					
					if(CheckValue(_dayTitle[i],forecast.DayOfWeek))
						_dayTitle[i].Text = forecast.DayOfWeek;
					
					if(CheckValue(_dayDescription[i],forecast.DayPart.ConditionsDescription))
						_dayDescription[i].Text = forecast.DayPart.ConditionsDescription;
				
					SetLowHigh(_dayTemp[i], forecast, unit);
					
					if(CheckValue(_dayChanceOfPrecipitation[i],forecast.DayPart.ChanceOfPrecipitation))
						_dayChanceOfPrecipitation[i].Text = "Precipitation: " 
							+ forecast.DayPart.ChanceOfPrecipitation + "%";
				
					// Each day's picture follows the same sentinel rule as the current picture.
					if(forecast.DayPart.IconIndex != int.MaxValue
						&& forecast.DayPart.IconIndex != int.MinValue)
					{
						_dayPicture[i].Background = Path.Combine(_updater.HomeDirectory, 
							"Images", "128x128",
							forecast.DayPart.IconIndex + ".png");
					}
					else
					{
						_dayPicture[i].Background = Path.Combine(_updater.HomeDirectory, "Images", "128x128", "na.png");
					}
				}
				#endregion
			}
		}

		/// <summary>
		/// Base handling runs first. Only an Escape it left unhandled plays the cancel sound,
		/// raises the exit event and is marked handled.
		/// </summary>
		public override void OnKeyDown(System.Object sender, KeyEventArgs e)
		{
			base.OnKeyDown(sender, e);

			//only handle it if it's not already been handled
			if(e.Handled)
				return;

			if(e.KeyCode == Keys.Escape)
			{
				((SoundCache)SingletonSoundCache.Instance).PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;				
			}
		}
		#endregion
		#region Disposal
		/// <summary>
		/// Base disposal runs first, then the updater is disposed; an exception from the updater is
		/// written to the trace and not rethrown.
		/// </summary>
		protected override void DisposeCore()
		{
			base.DisposeCore();

			try
			{
				_updater.Dispose();
			}
			catch(Exception ex)
			{
				Trace.WriteLine("WeatherScreen.DisposeCore() had an exception: " 
					+ ex.ToString());
			}

		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Shared by the header and logo clicks, this opens a fixed web address with the configured
		/// WeatherID appended as the par query value.
		/// </summary>
		private void _weatherHeader_Click(object sender, EventArgs e)
		{
			string partnerId = null;
			((Config)SingletonConfig.Instance).GetPropertyAsString(WeatherUpdater.Properties.WeatherID.ToString(), out partnerId);

			Process.Start("http://www.weather.com/?prod=xoap&par=" + partnerId, string.Empty);
		}

		private void text_Click(object sender, EventArgs e)
		{
			string partnerId = null;
			((Config)SingletonConfig.Instance).GetPropertyAsString(WeatherUpdater.Properties.WeatherID.ToString(), out partnerId);
			
			string link = (string)_buttonToLink[sender];
			if(link == null
				|| !(link.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
				|| link.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
				return;

			Process.Start(link + "&par=" + partnerId, string.Empty);
		}

		#endregion

		#region Helper Methods
		/// <summary>
		/// Writes "low / high unit" when at least one side is valid, putting NA in place of an
		/// invalid side. A sentinel low with a high of 75 and F gives "NA / 75 F". If both sides
		/// are invalid, the text stays "Not Available" from CheckValue.
		/// </summary>
		private void SetLowHigh(TextWindow text, WeatherUpdater.WeatherForecast forecast, string tempUnit)
		{
			if(CheckValue(text, forecast.LowTemperature)
				|| CheckValue(text, forecast.HighTemperature))
			{
				string low = forecast.LowTemperature.ToString();
				string high = forecast.HighTemperature.ToString();

				if(!CheckValue(text, forecast.LowTemperature))
					low = "NA";

				if(!CheckValue(text, forecast.HighTemperature))
					high = "NA";

				text.Text = low + " / " + high  + " " + tempUnit; 
			}
		}

		/// <summary>
		/// Always returns false, so it can end an || chain in CheckValue while writing the
		/// placeholder text.
		/// </summary>
		private bool SetToNotAvailable(TextWindow text)
		{
			text.Text = "Not Available";
			return false;
		}

		/// <summary>
		/// Returns true for a usable value. A sentinel value writes Not Available into text as a
		/// side effect and returns false, so callers that then skip writing leave the placeholder
		/// showing.
		/// </summary>
		private bool CheckValue(TextWindow text, int valueToTest)
		{
			return ((valueToTest != int.MaxValue && valueToTest != int.MinValue)
				|| SetToNotAvailable(text));
		}

		/// <summary>
		/// Besides the two extreme values, the double overload also treats infinities and NaN as
		/// missing.
		/// </summary>
		private bool CheckValue(TextWindow text, double valueToTest)
		{
			return ((valueToTest != double.MaxValue && valueToTest != double.MinValue 
				&& !double.IsInfinity(valueToTest) && !double.IsNaN(valueToTest))
				|| SetToNotAvailable(text));
		}

		/// <summary>
		/// Null and empty strings count as missing.
		/// </summary>
		private bool CheckValue(TextWindow text, string valueToTest)
		{
			return (!(valueToTest == null || valueToTest.Length == 0)
				|| SetToNotAvailable(text));
		}

		/// <summary>
		/// Clears all button images so only text shows, and lets the text fill the button. Focus
		/// and selection use the header's default color, so the text color stays the same when a
		/// button is focused or selected.
		/// </summary>
		private void SetTextButtonProperties(TextButton button)
		{
			button.SelectImage = string.Empty;
			button.FocusImage = string.Empty;
			button.Image = string.Empty;

			button.TextObjectHeightPercent = 1.0;
			button.TextObjectWidthPercent = 1.0;
			button.FocusTextColor = _weatherHeader.DefaultTextColor;
			button.SelectTextColor = _weatherHeader.DefaultTextColor;
			button.DoubleBuffered = false;
		}
		#endregion
	}
}
