using System;
using System.IO;
using Dbg = System.Diagnostics;
using System.Windows.Forms;
using System.Collections;

using RalnoVia.BeyondMedia;
using RalnoVia.Configuration;
using RalnoVia.Util.Helpers;
using RalnoVia.Commands;
using RalnoVia.Registration;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.Apps;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// UpdateScreen is used to show an upgrade pitch to users of the app
	/// </summary>
	public class UpdateScreen : ScreenBase
	{
		#region Constants

		/// <summary>
		/// Name of the option to go to the buy now page
		/// </summary>
		private const string _BUYNOW_OPTION = "Buy Beyond Media...";
		/// <summary>
		/// Name of the option to open the learn more web site
		/// </summary>
		private const string _LEARNMORE_OPTION = "Learn more...";
		/// <summary>
		/// Name of the option to paste in the key from the clipboard
		/// </summary>
		private const string _PASTEKEY_OPTION = "Paste my product key";
		/// <summary>
		/// Name of the option to type in the key manually.
		/// </summary>
		private const string _ENTERKEY_OPTION = "Enter my product key";
		/// <summary>
		/// Name of the option to say go away for now
		/// </summary>
		private const string _NOTNOW_OPTION = "Not now";
        #endregion

	
		#region Properties

		/// <summary>
		/// Access to the text entry widget, used to enter the license key
		/// </summary>
		public TextEntry ProductKeyEntry
		{
			get { return _productKeyEntry; }
		}

		/// <summary>
		/// Access to the option list
		/// </summary>
		public GenericList OptionList
		{
			get { return _optionList; }
		}

		/// <summary>
		/// Access to the buy now URL
		/// </summary>
		public string BuyNowURL
		{
			get { return _buyNowURL; }
			set { _buyNowURL = value; }
		}

		/// <summary>
		/// Access to the learn more url
		/// </summary>
		public string LearnMoreURL
		{
			get { return _learnMoreURL; }
			set { _learnMoreURL = value; }
		}

		/// <summary>
		/// Access to the message TextWindow. This will only be set to
		/// something if you want to say something special to your
		/// users.
		/// </summary>
		public TextWindow MessageText
		{
			get { return _messageText; }
		}

		/// <summary>
		/// Interface for the add exit key operation.
		/// Write a list of comma-seperated key descriptions to set the exit keys.
		/// </summary>
		public string ExitKeys
		{
			set	{ _exitKeys = InputHelpers.ParseKeys(_exitKeys, value); }
		}

	#endregion	
	
	#region Public Methods

		/// <summary>
		/// Constructor
		/// </summary>
		public UpdateScreen()
		{
			//Create and setup the option list
			_optionList = new GenericList();
			_optionList.VisibleItems = 5;
			_optionList.AddTextItem(_BUYNOW_OPTION);
			_optionList.AddTextItem(_LEARNMORE_OPTION);
			_optionList.AddTextItem(_PASTEKEY_OPTION);
			_optionList.AddTextItem(_ENTERKEY_OPTION);
			_optionList.AddTextItem(_NOTNOW_OPTION);
			_optionList.SelectedIndex = _optionList.Items.Count-1;

			//Add the option list
			Add(_optionList);
			_optionList.Focus();

			//Create the text widget
			_messageText = new TextWindow();
			Add(_messageText);

			//Create the product key entry widget
			_productKeyEntry = new TextEntry();	
			_productKeyEntry.Visible = false;
			_productKeyEntry.Modal = true;
			Add(_productKeyEntry);
			_productKeyEntry.BringToFront();

			//Setup the callbacks
			_productKeyEntry.Accept += new EventHandler(ProductKeyEntry_Accept);
			_productKeyEntry.Cancel += new EventHandler(ProductKeyEntry_Cancel);
			_optionList.ItemActivated += new ItemActivatedEventHandler(OptionList_ItemActivated);

			//Setup the urls
			((Config)SingletonConfig.Instance).GetPropertyAsString("PurchaseCDKeyURL", out _buyNowURL);
			((Config)SingletonConfig.Instance).GetPropertyAsString("PitchUpgradeURL", out _learnMoreURL);

			//Initialize properties
			_exitKeys.AddRange(GlobalKeys.Exit);
			SkinFilePath = Path.Combine(RalnoVia.Apps.BeyondMedia.PitchPageFinalDirectory, "UpdateScreen.xml");
		}

		#endregion


	#region Overrides of ScreenBase

		/// <summary>
		/// OnKeyDown event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			//Default
			base.OnKeyDown(sender, e);
            if (e.Handled)
                return;

            if (_exitKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;
			}
		} // OnKeyDown

		
		/// <summary>
		/// Handle sscmds
		/// </summary>
		/// <param name="msg"></param>
		public override void OnSSMsg(SSMsgEvent msg)
		{
			//Default
			base.OnSSMsg(msg);

			//If the message is handled, return
			if (msg.Handled)
				return;

			//If this screen is not visible, return
			if (!Visible)
				return;

			switch (msg.Message)
			{
				case SSMsg.Exit:
					RaiseExitEvent();
					msg.Handled = true;
					return;

				case SSMsg.SelectAction:
					RaiseExitEvent();
					return;
			}
		}

		/// <summary>
		/// InitializeSkin override
		/// </summary>
		protected override void InitializeSkin()
		{
			//Default
			base.InitializeSkin ();

			//Make sure the key entry widget is in front of everything at the same level
			_productKeyEntry.BringToFront();
		}

		/// <summary>
		/// Activate the screen
		/// </summary>
		public override void Activate ()
		{
			//Default
			base.Activate ();

			//Reset the list
			_optionList.Focus();
			_optionList.SelectedIndex = _optionList.Items.Count-1;

			//Setup the message
			_messageText.Text = string.Empty;
			string message;
			if(SingletonFeatureManager.Instance.GetFeature(FeatureIndex.UpdateScreenMessage, out message))
				_messageText.Text = message;

			//Turn off the mini hud during the pitch
			SingletonMiniMusicHud.Instance.SetMode(MiniHudMode.ActiveNotVisible);
		}

		/// <summary>
		/// Deactivate the screen
		/// </summary>
		public override void Deactivate ()
		{
			//Perform default
			base.Deactivate ();

			//Restore the hud
			SingletonMiniMusicHud.Instance.Restore();
		}

#endregion

	
	#region Private Methods

		/// <summary>
		/// Event called when the user accepts something in the product key entry widget
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void ProductKeyEntry_Accept (object sender, EventArgs args)
		{
			//Get the key and trim it
			string productKey = _productKeyEntry.Text;
			productKey = productKey.Trim();

			//Hide the key entry
			HideTextEntry();

			//Register the key
			if (RegisterProductKey(productKey))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				RaiseExitEvent();
			}
			else
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
			}
		}


		/// <summary>
		/// Event called when the user canceles the product key entry widget
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void ProductKeyEntry_Cancel (object sender, EventArgs args)
		{
			// hide the key entry
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
			HideTextEntry();
		}


		/// <summary>
		/// Event called when an item in the option list is activated
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OptionList_ItemActivated (object sender, RalnoVia.ViewScape.Widgets.ItemActivatedArgs args)
		{
			//How was this item activated?
			TextListItem activatedItem = _optionList.Items[args.ActivatedIndex] as TextListItem;
			if (activatedItem == null)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				return;
			}

			//What option did we choose?
			if (activatedItem.Text == _BUYNOW_OPTION)
			{
				//Pass the product key with the request.
				string productKey;
				SingletonFeatureManager.Instance.GetProductKey(out productKey);
				if (productKey == null)
					productKey = string.Empty;
				string buynowurl = _buyNowURL + FeatureManager.QS_TRIALKEY + Convert.ToQSEncodedString(productKey);

				//Launch IE
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				Win32.LaunchHelper(buynowurl, String.Empty);
			}
			else if (activatedItem.Text == _LEARNMORE_OPTION)
			{
				//Pass the product key with the request.
				string productKey;
				SingletonFeatureManager.Instance.GetProductKey(out productKey);
				if (productKey == null)
					productKey = string.Empty;
				string learnurl = _learnMoreURL + FeatureManager.QS_TRIALKEY + Convert.ToQSEncodedString(productKey);

				//Launch IE
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				Win32.LaunchHelper(learnurl, String.Empty);
			}
			else if (activatedItem.Text == _PASTEKEY_OPTION)
			{
				IDataObject data = Clipboard.GetDataObject();
				if (data == null || !data.GetDataPresent(DataFormats.Text))
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
					return; // nothing totry
				}

				// fill the edit window and show it
				string key = data.GetData(DataFormats.Text) as string;
				if (key == null || key == string.Empty)
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
					return;
				}

				ShowTextEntry();
				_productKeyEntry.Text = key;
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			}
			else if (activatedItem.Text == _ENTERKEY_OPTION)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				ShowTextEntry();
			}
			else if (activatedItem.Text == _NOTNOW_OPTION)
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				RaiseExitEvent();
			}
		}

		#region Product Key Stuff

		/// <summary>
		/// Sets the given key into the registration system.
		/// </summary>
		/// <param name="productKey"></param>
		/// <returns>false if product key is invalid, otherwise true</returns>
		private bool RegisterProductKey(string productKey)
		{
			// ignore empty string
			if (productKey == null || productKey == string.Empty)
				return false;

			//Do the registration and return whether it was successful
			return SingletonFeatureManager.Instance.Register(productKey);
		}

		/// <summary>
		/// Hides the option list and shows the product key widget
		/// </summary>
		private void ShowTextEntry()
		{
			// clear the textbox
			_productKeyEntry.Text = string.Empty;

			//Update the states
			_productKeyEntry.Visible = true;
			_productKeyEntry.Focus();
		}

		/// <summary>
		/// Hides the textentry widget and shows the option list
		/// </summary>
		private void HideTextEntry()
		{
			_productKeyEntry.Visible = false;
			_optionList.Focus();
		}
		#endregion

		#endregion

		#region Private Fields
		//Widget container
		private TextEntry			_productKeyEntry;
		private GenericList			_optionList;
		private string _buyNowURL;
		private string _learnMoreURL;
		private TextWindow _messageText;

		//Other private data
		private ArrayList _exitKeys = new ArrayList();	

        #endregion
	}

}
