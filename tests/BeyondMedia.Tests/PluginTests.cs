using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RalnoVia.BeyondMedia;
using MenuItem = RalnoVia.Menus.MenuItem;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using WeatherService;
using Xunit;
using static BeyondMedia.Tests.BeyondMediaTests;

namespace BeyondMedia.Tests
{
	/// <summary>The plug-ins as Beyond Media loads them from its Plugins folder, behind the licence gate.</summary>
	public class PluginTests
	{
		static readonly string WeatherDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins", "Weather");

		static object Prop(object o, string name)
		{
			return o.GetType().GetProperty(name).GetValue(o, null);
		}

		static string Text(object screen, string name)
		{
			return ((TextWindow)Prop(screen, name)).Text;
		}

		static ScreenBase Screen(string id)
		{
			foreach (ScreenBase s in SingletonPluginRepository.Instance.GetScreens())
				if (s.ID == id)
					return s;
			return null;
		}

		/// <summary>The weather the Weather screen's updater holds.</summary>
		static object Weather()
		{
			object updater = Screen("Weather").GetType().GetField("_updater", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Screen("Weather"));
			return Prop(updater, "Weather");
		}

		static object WeatherField(string name)
		{
			object weather = Weather();
			return weather.GetType().GetField(name).GetValue(weather);
		}

		/// <summary>Waits (up to 15 s) until the weather thread has fetched the place.</summary>
		static void WaitForWeather(string place)
		{
			for (int i = 0; i < 150 && (string)WeatherField("DisplayName") != place; i++)
				Thread.Sleep(100);
			Assert.Equal(place, WeatherField("DisplayName"));
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>Runs Beyond Media behind its gate with the weather service stand-in answering and the plug-in pointed at it.</summary>
		static void RunWithWeather(string place, params Step[] steps)
		{
			foreach (string cached in Directory.GetFiles(WeatherDir, "cachedWeather*"))
				File.Delete(cached);
			using (WeatherServer server = new WeatherServer(FreePort(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WeatherPlaces.xml")))
			{
				Step start = delegate(BMMainForm form, BMMainFrame frame)
				{
					SingletonConfig.Instance.SetProperty("WeatherServiceURL", server.BaseUrl);
					SingletonConfig.Instance.SetProperty("WeatherZipCode", place);
					SingletonConfig.Instance.SetProperty("WeatherManualUpdate", true);
					Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu));
				};
				Step[] all = new Step[steps.Length + 1];
				all[0] = start;
				steps.CopyTo(all, 1);
				try
				{
					RunBeyondMedia(all);
				}
				finally
				{
					foreach (string name in new string[] { "WeatherServiceURL", "WeatherZipCode", "WeatherLocation", "WeatherMetricUnits", "WeatherAutomaticUpdate", "WeatherManualUpdate", "ccWeatherLastUpdated", "dayfWeatherLastUpdated", "lnksWeatherLastUpdated" })
						SingletonConfig.Instance.Remove(name);
					SingletonConfig.Instance.Save();
				}
			}
		}

		[Fact]
		public void WeatherMenuItemShowsCurrentConditionsAndTheForecast()
		{
			RunWithWeather("77087",
				delegate(BMMainForm form, BMMainFrame frame)
				{
					CenteredMenu menu = ((MainMenuScreen)Field(frame, "_currentScreen")).MainMenu;
					while (Selected(menu) != "Weather" && Selected(menu) != "Exit")
						Key(form, Keys.Down);
					Assert.Equal("Weather", Selected(menu));
					WaitForWeather("Houston, TX");
					Key(form, Keys.Return);
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("Weather", Field(frame, "_currentScreenID"));
					ScreenBase screen = Screen("Weather");
					Assert.Equal("Houston, TX", Text(screen, "LocationText"));
					Assert.Equal("Partly Cloudy", Text(screen, "CurrentConditionsText"));
					Assert.Equal("72 F", Text(screen, "CurrentTempText"));
					Assert.Equal("58 / 78 F", Text(screen, "LowHighText"));
					Assert.Equal("S at 10 mph", Text(screen, "WindText"));
					Assert.Equal(DateTime.Today.AddDays(1).ToString("dddd", CultureInfo.InvariantCulture), Text(screen, "DayTitle1Text"));
					Assert.Equal("61 / 80 F", Text(screen, "DayTemp1Text"));
					Assert.Equal("Precipitation: 60%", Text(screen, "DayChanceOfPrecipitation2Text"));
					Assert.Equal("30.png", Path.GetFileName(((Window)Prop(screen, "CurrentPicture")).Background));
					Assert.StartsWith("Last Updated Today", Text(screen, "LastUpdated"));
					Assert.True(File.Exists(Path.Combine(WeatherDir, "cachedWeather cc.xml")));
					Key(form, Keys.Escape);
				},
				delegate(BMMainForm form, BMMainFrame frame) { Assert.Equal("MainMenu", Field(frame, "_currentScreenID")); });
		}

		[Fact]
		public void WeatherSettingsPickACityFromSeveralMatchesAndSwitchToMetric()
		{
			RunWithWeather("77087",
				delegate(BMMainForm form, BMMainFrame frame)
				{
					MenuItem[] items = SingletonPluginRepository.Instance.GetSettingsMenuItems();
					Assert.Equal("Weather", Array.Find(items, i => i.Id == "WeatherSettings").Label);
					Array.Find(items, i => i.Id == "WeatherSettings").Action.Execute();		// Settings > Weather
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("WeatherSettingsScreen", Field(frame, "_currentScreenID"));
					Key(form, Keys.Right);						// Units: Metric
					for (int i = 0; i < 3; i++)
						Key(form, Keys.Down);
					Key(form, Keys.Return);						// Location
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("WeatherSettingsLocationEntryScreen", Field(frame, "_currentScreenID"));
					((TextEntry)Prop(Screen("WeatherSettingsLocationEntryScreen"), "Entry")).Text = "tx";
					Key(form, Keys.Return);						// the entry's Done key
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("WeatherSettingsCityListScreen", Field(frame, "_currentScreenID"));
					TextList cities = (TextList)Prop(Screen("WeatherSettingsCityListScreen"), "Cities");
					Assert.Equal(2, cities.Items.Count);
					Key(form, Keys.Down);
					Key(form, Keys.Return);						// Austin, TX
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("WeatherSettingsScreen", Field(frame, "_currentScreenID"));
					string zip;
					SingletonConfig.Instance.GetPropertyAsString("WeatherZipCode", out zip);
					Assert.Equal("USTX0057", zip);
					Key(form, Keys.Escape);						// leaving saves the units
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					bool metric, auto;
					Assert.True(SingletonConfig.Instance.GetPropertyAsBool("WeatherMetricUnits", out metric) && metric);
					Assert.True(SingletonConfig.Instance.GetPropertyAsBool("WeatherAutomaticUpdate", out auto) && auto);
					WaitForWeather("Austin, TX");
					for (int i = 0; i < 100 && (int)WeatherField("ActualTemperature") != 20; i++)
						Thread.Sleep(100);
					Assert.Equal(20, WeatherField("ActualTemperature"));		// 68 F, now asked in metric units
				});
		}

		[Fact]
		public void WeatherLocationWithNoMatchOrAFailedSearchSaysSo()
		{
			RunWithWeather("77087",
				delegate(BMMainForm form, BMMainFrame frame) { new ShowScreen("WeatherSettingsLocationEntryScreen").Execute(); },
				delegate(BMMainForm form, BMMainFrame frame)
				{
					ScreenBase entry = Screen("WeatherSettingsLocationEntryScreen");
					((TextEntry)Prop(entry, "Entry")).Text = "Atlantis";
					Key(form, Keys.Return);
					Assert.True(((MenuBox)Prop(entry, "NoMatches")).Visible);
					Assert.Equal("WeatherSettingsLocationEntryScreen", Field(frame, "_currentScreenID"));
					Key(form, Keys.Return);						// OK
					Assert.False(((MenuBox)Prop(entry, "NoMatches")).Visible);
					SingletonConfig.Instance.SetProperty("WeatherServiceURL", "http://127.0.0.1:" + FreePort());	// the service is down
					((TextEntry)Prop(entry, "Entry")).Text = "Houston";
					Key(form, Keys.Return);
					Assert.True(((MenuBox)Prop(entry, "NoMatches")).Visible);
				});
		}
	}
}
