using System;
using System.Timers;
using RalnoVia.Configuration;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.Weather;

namespace RalnoVia.Plugins.Weather
{
	public class WeatherSettingsScreen:WeatherSettingsBaseScreen
	{
		public OptionList Settings
		{
			get
			{
				return _settings;
			}
		}

		public TextWindow Notification
		{
			get
			{
				return _notification;
			}
		}

		private readonly double _NOTIFICATION_TIME_MS=2000.0;
		private OptionList _settings=null;
		private OptionListItem _optionMetric=null; //metric or standard
		private OptionListItem _optionAuto=null; //auto update or not
		private OptionListItem _optionLocation=null; //location
		private OptionListItem _optionManual=null; //manually update now
		private TextWindow _notification=null; //displays notifications
		private System.Timers.Timer _notifyTimer=null; //specifies how long to show notifications

		// This constructor just sets up the screen
		public WeatherSettingsScreen()
		{
			//create the options list
			_settings=new OptionList();
			_settings.DefaultItemTextHeightPercent=.3;
			_settings.VisibleItems=4;
			this.Add(_settings);

			//create the metric setting item
			_optionMetric=new OptionListItem("Units");
			_optionMetric.Selector.DefaultItemTextHeightPercent=.4;
			_optionMetric.AddSelectorItem("Standard Units",false.ToString());
			_optionMetric.AddSelectorItem("Metric Units",true.ToString());
			_settings.AddItem(_optionMetric);
			
			//create the auto update setting item
			_optionAuto=new OptionListItem("Automatically Update");
			_optionAuto.Selector.DefaultItemTextHeightPercent=.4;
			_optionAuto.AddSelectorItem("Yes",true.ToString());
			_optionAuto.AddSelectorItem("No",false.ToString());
			_settings.AddItem(_optionAuto);

			//create the manual update item
			_optionManual=new OptionListItem("Manually Update Now");
			_optionManual.Selector.DefaultItemTextHeightPercent=.4;
			_optionManual.Button=true;
			_optionManual.AddSelectorItem("Select Here","Select Here");
			_optionManual.Click+=new EventHandler(OptionManual_Click);
			_settings.AddItem(_optionManual);

			//create the location setting item
			_optionLocation=new OptionListItem("Location");
			_optionLocation.Selector.DefaultItemTextHeightPercent=.4;
			_optionLocation.Button=true;
			_optionLocation.Click+=new EventHandler(OptionLocation_Click);
			_settings.AddItem(_optionLocation);
							
			//focus on the options list
			_settings.Focus();

			//create the notification window
			_notification=new TextWindow();
			_notification.Visible=false;
			_notification.Modal=true;
			this.Add(_notification);

			//create the timer used to show notifications
			_notifyTimer=new System.Timers.Timer();
			_notifyTimer.Interval=_NOTIFICATION_TIME_MS;
			_notifyTimer.Elapsed+=new ElapsedEventHandler(NotifyTimer_Elapsed);
		}
		

		// This happens when the screen activates
		public override void Activate()
		{
			base.Activate();
			
			// refresh the interface with the current settings
			LoadSettings();
		}	// end Activate()
		
	
		// This happens right before the screen becomes inactive
		public override void Deactivate()
		{
			base.Deactivate();
			
			//save the user's choice of metric or standard
			SingletonConfig.Instance.SetProperty(WeatherUpdater.Properties.WeatherMetricUnits.ToString(),bool.Parse(_optionMetric.Selector.SelectedValue));

			//save the user's choice of updating or not at startup
			SingletonConfig.Instance.SetProperty(WeatherUpdater.Properties.WeatherAutomaticUpdate.ToString(),bool.Parse(_optionAuto.Selector.SelectedValue));
		}	// end Deactivate()
		
	
		// Called when the user clicks the "Manually Update Now" option
		private void OptionManual_Click(object sender, EventArgs e)
		{
			//show the notification
			_notification.Visible=true;

			//start the timer to stop showing the notification
			_notifyTimer.Start();

			//perform the weather update
			SingletonConfig.Instance.SetProperty(WeatherUpdater.Properties.WeatherManualUpdate.ToString(),true);	
		}	// end OptionManual_Click()


		// Called when the user clicks the "Location" option
		private void OptionLocation_Click(object sender, EventArgs e)
		{
			ShowScreen show=new ShowScreen("WeatherSettingsLocationEntryScreen");
			show.Execute();
		}	// end OptionLocation_Click()


		// Loads the values for all parameters from the config file
		private void LoadSettings()
		{
			// declare buffers			
			bool metric, auto;
			string locText;
			string locValue;

			// get the settings from the config file	
			SingletonConfig.Instance.GetPropertyAsBool(WeatherUpdater.Properties.WeatherMetricUnits.ToString(),out metric);	
			SingletonConfig.Instance.GetPropertyAsBool(WeatherUpdater.Properties.WeatherAutomaticUpdate.ToString(),out auto);
			SingletonConfig.Instance.GetPropertyAsString(WeatherUpdater.Properties.WeatherZipCode.ToString(),out locValue);
			SingletonConfig.Instance.GetPropertyAsString(WeatherUpdater.Properties.WeatherLocation.ToString(),out locText);
			
			// if there is no friendly name, use the zip code
			if (locText.Length==0)
				locText=locValue;

			// if there is no location, default to the instructions
			if (locText.Length==0)
				locText="Enter your location";

			// set up the user interface with the settings
			_optionMetric.Selector.SelectedValue=metric.ToString();
			_optionAuto.Selector.SelectedValue=auto.ToString();
			_optionLocation.ClearSelectorItems();
			_optionLocation.AddSelectorItem(locText,locValue);
		}	// end LoadSettings()
		

		// Causes the notification window to become invisible.  Gets called after a certain
		// amount of time has elapsed
		private void NotifyTimer_Elapsed(object sender, ElapsedEventArgs args)
		{
			_notification.Visible=false;
			_notifyTimer.Stop();
		}	// end NotifyTimer_Elapsed()
	}
}
