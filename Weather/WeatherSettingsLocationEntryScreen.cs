using System;
using RalnoVia.Configuration;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Weather;
using System.Collections;
using System.Windows.Forms;

namespace RalnoVia.Plugins.Weather
{
	public class WeatherSettingsLocationEntryScreen:WeatherSettingsBaseScreen
	{
		public TextWindow Instructions
		{
			get
			{
				return _instructions;
			}
		}

		public TextEntry Entry
		{
			get
			{
				return _entry;
			}
		}

		public MenuBox NoMatches
		{
			get
			{
				return _noMatches;
			}
		}

		private TextEntry _entry=null;
		private MenuBox _noMatches=null;
		private TextWindow _instructions=null;
		
		/// <summary>
		/// Initializes the screen.
		/// </summary>
		public WeatherSettingsLocationEntryScreen()
		{
			//create the instructions window
			_instructions=new TextWindow();
			this.Add(_instructions);
			
			//create the "no matches" menubox
			_noMatches=new MenuBox();
			this.Add(_noMatches);
			_noMatches.Visible=false;
			_noMatches.AddMenuItem("OK");
			_noMatches.Executed+=new MenuBoxEventHandler(NoMatches_Executed);
			_noMatches.Canceled+=new MenuBoxEventHandler(NoMatches_Executed);

			//create the text entry window
			_entry=new TextEntry();
			_entry.Cancel+=new EventHandler(Entry_Cancel);
			_entry.Accept+=new EventHandler(Entry_Accept);
			this.Add(_entry);	
			_entry.Focus();			
		}	// end constructor WeatherSettingsLocationEntryScreen()


		// This happens when the screen activates
		public override void Activate()
		{
			base.Activate();
				
			//if the user is navigating forward, clear the entry box	
			if (this.NavigatingForward)
				_entry.Text=string.Empty;

			//select the enter key on the entry box
			_entry.SelectKey(Keys.Enter);
		}	// end Activate()


		/// <summary>
		/// Saves the city's zip code and friendly name in the config file.
		/// </summary>
		private void SetCity(string name, string zip)
		{
			// set the city's zip code in the config file
			SingletonConfig.Instance.SetProperty(WeatherUpdater.Properties.WeatherZipCode.ToString(),zip);

			// set the city's friendly name
			SingletonConfig.Instance.SetProperty(WeatherUpdater.Properties.WeatherLocation.ToString(),name);
		}	// end SetCity()
		

		/// <summary>
		/// Happens when the cancel button is pressed.
		/// </summary>
		private void Entry_Cancel(object sender, EventArgs e)
		{
			//play a sound
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);

			//go back one screen
			RaiseExitEvent();
		}	// end Entry_Cancel()
		

		/// <summary>
		/// Happens when the select button is pressed. 
		/// </summary>
		private void Entry_Accept(object sender, EventArgs e)
		{
			//play a sound
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);

			//get the list of locations
			ArrayList locations=WeatherUpdater.GetLocations(Entry.Text);

			//if there were no matching locations, alert the user and exit
			if (locations.Count==0)
			{
				//display the "no matches" menubox
				NoMatches.Visible=true;

				return;
			}

			//if there was just one location, use it
			else if (locations.Count==1)
			{
				//get the location
				WeatherUpdater.LocationInfo location=(WeatherUpdater.LocationInfo)locations[0];
				
				//set the city
				SetCity(location.Name,location.ID);

				//go back one screen
				RaiseExitEvent();
			}

			//otherwise there were multiple locations, show them in a list
			else
			{
				ShowScreen show=new ShowScreen("WeatherSettingsCityListScreen",locations);
				show.Execute();
			}
		}	// Entry_Accept()


		// Called when the "No Matches" message box is canceled or executed
		private void NoMatches_Executed(object sender, MenuBoxEventArgs e)
		{
			//play a sound
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);

			//hide the "no matches" text
			NoMatches.Visible=false;

			//show the instructions
			Instructions.Visible=true;

			//show the entry window
			Entry.Visible=true;
		}	// end NoMatches_Executed()
	}
}
