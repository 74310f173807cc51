using RalnoVia.Configuration;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Weather;
using System.Collections;

namespace RalnoVia.Plugins.Weather
{
	public class WeatherSettingsCityListScreen:WeatherSettingsBaseScreen
	{
		public TextWindow Instructions
		{
			get
			{
				return _instructions;
			}
		}
		
		public TextList Cities
		{
			get
			{
				return _cities;
			}
		}

		private TextList _cities=null;
		private TextWindow _instructions=null;
		
		/// <summary>
		/// Initializes the screen.
		/// </summary>
		public WeatherSettingsCityListScreen()
		{
			//create the instructions window
			_instructions=new TextWindow();
			this.Add(_instructions);

			//create the cities list window
			_cities=new TextList();
			_cities.ItemActivated+=new ItemActivatedEventHandler(Cities_ItemActivated);
			this.Add(_cities);
			_cities.Focus();
		}	// end constructor WeatherSettingsCityListScreen()


		// This happens when the screen activates
		public override void Activate()
		{
			base.Activate();
		
			//if there were no arguments to this screen, can't continue
			if(!(this.ScreenArgs is ArrayList))
				return;
			
			//get the locations
			ArrayList locations=this.ScreenArgs as ArrayList;
			
			if(locations==null)
				return;
			
			//empty the list
			Cities.Clear();
			
			//load the cities list with the entries		
			foreach (WeatherUpdater.LocationInfo location in locations)
			{
				this.Cities.AddTextItem(location.Name,location.ID);
			}	// end foreach
		}	
		

		/// <summary>
		/// Saves the city in the config file and goes back to the settings screen.
		/// </summary>
		private void SetCity(string name, string zip)
		{
			// set the city's zip code in the config file
			SingletonConfig.Instance.SetProperty(WeatherUpdater.Properties.WeatherZipCode.ToString(),zip);

			// set the city's friendly name
			SingletonConfig.Instance.SetProperty(WeatherUpdater.Properties.WeatherLocation.ToString(),name);
		
			// go back to the location entry screen
			RaiseExitEvent();

			// and on to the settings screen
			RaiseExitEvent();
		}	// end SetCity()
		

		
		/// <summary>
		/// Happens when an item is activated.
		/// </summary>
		private void Cities_ItemActivated(object sender, ItemActivatedArgs args)
		{
			//this item was the city the user selected
			TextListItem selectedCity=this.Cities.SelectedItem;

			//save the selected city
			SetCity(selectedCity.Text,selectedCity.Value.ToString());
		}	// end Cities_ItemActivated()	
	}
}
