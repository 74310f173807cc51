using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;

using RalnoVia.Configuration;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape;
using RalnoVia.Apps;
using Button = RalnoVia.ViewScape.Widgets.Button;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Offers the user to buy or learn more about the upgrade.
	/// </summary>
	public class PitchScreen : ScreenBase
	{
		#region private members
		/// <summary>
		/// Starts with GlobalKeys.Exit in the constructor. The ExitKeys setter passes this list and
		/// the given string to ParseKeys.
		/// </summary>
		private ArrayList  _exitKeys = new ArrayList();
		private Button _buyNowButton;
		private Button _learnMoreButton;
		private Button _notNowButton;

		private string _buyNowURL;
		private string _learnMoreURL;
		#endregion
		#region property access
		public Button BuyNowButton
		{
			get { return _buyNowButton; }
		}

		public Button LearnMoreButton
		{
			get { return _learnMoreButton; }
		}

		public Button NotNowButton
		{
			get { return _notNowButton; }
		}

		/// <summary>
		/// URL that is opend if user selected 'Buy Now'
		/// </summary>
		public string BuyNowURL
		{
			get { return _buyNowURL; }
			set { _buyNowURL = value; }
		}

		/// <summary>
		/// URL that is opend if user selected 'Learn More'
		/// </summary>
		public string LearnMoreURL
		{
			get { return _learnMoreURL; }
			set { _learnMoreURL = value; }
		}

		/// <summary>
		/// Keys that Exits the Pitch Screen
		/// </summary>
		public string ExitKeys
		{
			set	{ _exitKeys = RalnoVia.ViewScape.Input.InputHelpers.ParseKeys(_exitKeys, value); }
		}
		#endregion
		#region constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public PitchScreen()
		{
			// Buy Now Button
			_buyNowButton = new Button();
			Add(_buyNowButton);
			// Clicks and mouse hover are wired the same way for all three buttons.
			_buyNowButton.Click += new EventHandler(BuyNowButton_Click);
			_buyNowButton.MouseMove += new MouseEventHandler(Button_MouseMove);

			// Learn More Button
			_learnMoreButton = new Button();
			Add(_learnMoreButton);
			_learnMoreButton.Click += new EventHandler(LearnMoreButton_Click);
			_learnMoreButton.MouseMove += new MouseEventHandler(Button_MouseMove);

			// Not Now Button
			_notNowButton = new Button();
			Add(_notNowButton);
			_notNowButton.Click += new EventHandler(NotNowButton_Click);
			_notNowButton.MouseMove += new MouseEventHandler(Button_MouseMove);

			// Setup button actions
			SingletonConfig.Instance.GetPropertyAsString("PurchaseCDKeyURL", out _buyNowURL);
			SingletonConfig.Instance.GetPropertyAsString("PitchUpgradeURL", out _learnMoreURL);
			_exitKeys.AddRange(GlobalKeys.Exit);
			// The skin file is PitchScreen.xml in the pitch page directory.
			SkinFilePath = Path.Combine(RalnoVia.Apps.BeyondMedia.PitchPageFinalDirectory, "PitchScreen.xml");

			// Give focus to the Buy Now button
			_buyNowButton.Focus();
		}
		#endregion
		#region implementation
		// Activation / deactivation
		public override void Activate()
		{
			base.Activate();

			// Hide the mini music HUD while the pitch screen is shown
			SingletonMiniMusicHud.Instance.SetMode(MiniHudMode.Inactive);
		}

		public override void Deactivate()
		{
			base.Deactivate ();

			// Restore Music HUD after the pitch screen deactivates
			SingletonMiniMusicHud.Instance.Restore();
		}

		/// <summary>
		/// Handle Key press events
		/// Exits if input key matches any exit key
		/// Handles left/right input
		/// Handles execution of selected key
		/// </summary>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown (sender, e);

			if(e.Handled)
			{
				return;
			}

			//cancel out of screen
			if(_exitKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;
			}

			if (GlobalKeys.Right.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				SelectNextButton();
				e.Handled = true;
				return;
			}

			if (GlobalKeys.Left.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				SelectPreviousButton();
				e.Handled = true;
				return;
			}

			if (GlobalKeys.Select.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				ClickCurrenButton();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Handles incoming system messages
		/// </summary>
		/// <param name="msg">Current message</param>
		public override void OnSSMsg(SSMsgEvent msg)
		{
			base.OnSSMsg(msg);

			if (msg.Handled)
			{
				return;
			}

			if(!this.Visible)
			{
				return;
			}

			switch(msg.Message)
			{
				case SSMsg.Cancel:
					RaiseExitEvent();
					msg.Handled = true;
					break;
				// Stop exits like Cancel but leaves msg.Handled false.
				case SSMsg.Stop:
					RaiseExitEvent();
					break;
			}
		}

		private void BuyNowButton_Click(object o, EventArgs args)
		{
			// Get Product Key from the feature manager
			string productKey;
			SingletonFeatureManager.Instance.GetProductKey(out productKey);

			// Make sure the product key is valid
			if (productKey == null)
				productKey = string.Empty;

			// Add product key to the URL
			string url = this._buyNowURL + "?pk=" + Convert.ToQSEncodedString(productKey);

			// Launch that URL in the default browser
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			// Process.Start with a URL hands it to the shell, which opens it in the default
			// browser.
			Process.Start(url, string.Empty);
		}
		

		private void LearnMoreButton_Click(object o, EventArgs args)
		{
			// Get Product Key from the feature manager
			string productKey;
			SingletonFeatureManager.Instance.GetProductKey(out productKey);

			// Make sure the product key is valid
			if (productKey == null)
				productKey = string.Empty;

			// Add product key to the URL
			string url = this._learnMoreURL + "?pk=" + Convert.ToQSEncodedString(productKey);

			// Launch that URL in the default browser
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			Process.Start(url, string.Empty);
		}

		private void NotNowButton_Click(object o, EventArgs args)
		{
			SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
			RaiseExitEvent();
		}

		private void Button_MouseMove(object o, MouseEventArgs args)
		{
			// Hovering gives a button focus, so a later Select clicks the button under the mouse.
			Window btn = o as Window;
			if (btn == null)
				return;

			btn.Focus();
		}
		#endregion
		private void SelectNextButton()
		{
			// focus on "Buy Now" if not other button has focus
			if (base.FocusWindow == null)
			{
				_buyNowButton.Focus();
			}
				// order is "Not Now", "Learn More", "Buy Now", "Not Now", "Learn ..." etc
			else if (base.FocusWindow == _notNowButton)
			{
				_learnMoreButton.Focus();
			}
			else if (base.FocusWindow == _learnMoreButton)
			{
				_buyNowButton.Focus();
			}
			else if (base.FocusWindow == _buyNowButton)
			{
				_notNowButton.Focus();
			}
		}

		private void SelectPreviousButton()
		{
			// focus on "Buy Now" if not other button has focus
			if (base.FocusWindow == null)
			{
				_buyNowButton.Focus();
			}
				// order is "Not Now", "Learn More", "Buy Now", "Not Now", "Learn ..." etc
			else if (base.FocusWindow == _notNowButton)
			{
				_buyNowButton.Focus();
			}
			else if (base.FocusWindow == _learnMoreButton)
			{
				_notNowButton.Focus();
			}
			else if (base.FocusWindow == _buyNowButton)
			{
				_learnMoreButton.Focus();
			}
		}

		private void ClickCurrenButton()
		{
			// Select does nothing when the focused window is not a Button or when nothing has
			// focus.
			Button button = base.FocusWindow as Button;
			if (button != null)
				button.FireClick();
		}
	}
}
