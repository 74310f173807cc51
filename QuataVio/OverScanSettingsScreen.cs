using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

using RalnoVia.Configuration;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape;


namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Lets the user adjust the display corners to fit the screen.
	/// </summary>
	public class OverScanSettingsScreen : ScreenBase
	{
		#region constants
		/// <summary>
		/// The top-left texts describe Enter as confirming and moving on. The bottom-right texts
		/// describe it as saving and leaving.
		/// </summary>
		private readonly string _TOPLEFT_FIRST_INSTRUCTION = "Use the arrow keys to position the top left corner of the display.";
		private readonly string _TOPLEFT_SECOND_INSTRUCTION = "Press OK or enter to confirm the change.";
		private readonly string _TOPLEFT_THIRD_INSTRUCTION = "Press Play (p) to reset the top left corner position to the default coordinates.";
		private readonly string _BOTTOMRIGHT_FIRST_INSTRUCTION = "Use the arrow keys to position the bottom right corner of the display.";
		private readonly string _BOTTOMRIGHT_SECOND_INSTRUCTION = "Press OK or enter to save your changes and exit display adjustment.";
		private readonly string _BOTTOMRIGHT_THIRD_INSTRUCTION = "Press Play (p) to reset the bottom right corner position to the default coordinates.";
		#endregion

		#region members
		/// <summary>
		/// Left and top stay at or above 0. Right and bottom stay at or below 0. All four reset to
		/// 0 on the Play key.
		/// </summary>
		private int _leftAdjustment = 0;
		private int _topAdjustment = 0;
		private int _rightAdjustment = 0;
		private int _bottomAdjustment = 0;
		/// <summary>
		/// Set to true on every Activate, so adjustment always starts at the top-left corner.
		/// </summary>
		private bool _adjustingTopLeft = false;


		private TextWindow _firstInstruction;
		private TextWindow _secondInstruction;
		private TextWindow _thirdInstruction;
		private TextWindow _settings;

		/// <summary>
		/// The borders are not created in the constructor. They exist only once assigned through
		/// the properties, so every use checks for null.
		/// </summary>
		private GradientWindow _topBorder;
		private GradientWindow _leftBorder;
		private GradientWindow _rightBorder;
		private GradientWindow _bottomBorder;
		#endregion

		#region propety access
		/// <summary>First Instruction line</summary>
		public TextWindow FirstInstruction
		{
			get { return _firstInstruction; }
		}
		/// <summary>Second Instruction line</summary>
		public TextWindow SecondInstruction
		{
			get { return _secondInstruction; }
		}
		/// <summary>Third Instruction line</summary>
		public TextWindow ThirdInstruction
		{
			get { return _thirdInstruction; }
		}
		/// <summary>Settings Text Box</summary>
		public TextWindow Settings
		{
			get { return _settings; }
		}
		/// <summary>The top border gradient</summary>
		public GradientWindow TopBorder
		{
			get { return _topBorder; }
			set 
			{ 
				//remove the old top border gradient and add new one
				Remove(_topBorder);
				_topBorder = value;
				Add(_topBorder);
			}
		}

		/// <summary>The left border gradient</summary>
		public GradientWindow LeftBorder
		{
			get { return _leftBorder; }
			set 
			{ 
				//remove the old left border gradient and add new one
				Remove(_leftBorder);
				_leftBorder = value;
				Add(_leftBorder);
			}
		}

		/// <summary>The right border gradient</summary>
		public GradientWindow RightBorder
		{
			get { return _rightBorder; }
			set 
			{ 
				//remove the old right border gradient and add new one
				Remove(_rightBorder);
				_rightBorder = value;
				Add(_rightBorder);
			}
		}

		/// <summary>The bottom border gradient</summary>
		public GradientWindow BottomBorder
		{
			get { return _bottomBorder; }
			set 
			{ 
				//remove the old bottom border gradient and add new one
				Remove(_bottomBorder);
				_bottomBorder = value;
				Add(_bottomBorder);
			}
		}
		#endregion

		#region construction
		/// <summary>
		/// Constructor
		/// </summary>
		public OverScanSettingsScreen()
		{

			//create our instruction lines
			_firstInstruction = new TextWindow();
			_firstInstruction.Multiline = true;
			Add(_firstInstruction);

			//create second instruction line
			_secondInstruction = new TextWindow();
			_secondInstruction.Multiline = true;
			Add(_secondInstruction);

			//create third instruction line
			_thirdInstruction = new TextWindow();
			_thirdInstruction.Multiline = true;
			Add(_thirdInstruction);

			//create the settings text box
			_settings = new TextWindow();
			Add(_settings);
		}
		#endregion

		#region input
		/// <summary>
		/// Handles incoming messages, a cancel message goes back
		/// </summary>
		/// <param name="msg">Message event to be handled</param>
		public override void OnSSMsg(SSMsgEvent msg)
		{
			// The base handler runs first. If it marks the message handled, this screen does
			// nothing.
			base.OnSSMsg(msg);

			if (msg.Handled)
				return;

			SSMsg ssmsg = msg.Message;
			if(ssmsg == SSMsg.Cancel)
			{
				// A Cancel message is ignored while the screen is hidden. It stays unhandled for
				// others.
				if(this.Visible)
				{
					GoBack();
					msg.Handled = true;
				}
			}

			return;
		}

		/// <summary>
		/// Handle key down commands
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void OnKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown (sender, e);

			if (e.Handled)
				return;

			//user selected one of the commands so
			//determine which one it is and process it
			if (GlobalKeys.Select.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Select);
				
				//if they're currently top left selection then switch to the bottom right
				//if they're adjusting bottom right then we're done, save settings as we exit
				if(_adjustingTopLeft){
					SwitchToBottomRight();
				}
				else{
					SaveSettingsAndExit();
				}
				e.Handled = true;
				return;
			}

			//exit the screen (and go back to previous screen)
			if (GlobalKeys.Exit.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);

				//go Back
				GoBack();

				e.Handled = true;
				return;
			}

			//reset the current corner position to default coordinates
			if (e.KeyCode == Keys.P )
			{
				//reset the current position to default
				if(ResetCurrentSettings()){
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}

				// The adjustments are reapplied to the form here. ResetCurrentSettings only
				// updates the text.
				ResetFormBounds();

				e.Handled = true;
				return;
			}

			//adjust our currently selected corner to the left
			if (GlobalKeys.Left.Contains(e.KeyData))
			{
				//Adjust so that our screen repositions
				if(AdjustLeft()){
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}

				//reset our settings text
				SetSettingsText();
				
				e.Handled = true;
				return;
			}

			//adjust our currently selected corner to the right
			if (GlobalKeys.Right.Contains(e.KeyData))
			{
				//Adjust so that our screen repositions
				if(AdjustRight()){
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}

				//reset our settings text
				SetSettingsText();
				
				e.Handled = true;
				return;
			}

			//adjust our currently selected corner up
			if (GlobalKeys.Up.Contains(e.KeyData))
			{
				//Adjust so that our screen repositions
				if(AdjustUp()){
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}

				//reset our settings text
				SetSettingsText();
				
				e.Handled = true;
				return;
			}

			//adjust our currently slected corner down
			if (GlobalKeys.Down.Contains(e.KeyData))
			{
				//Adjust so that our screen repositions
				if(AdjustDown()){
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}

				//reset our settings text
				SetSettingsText();
				
				e.Handled = true;
				return;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Called whenever we are displayed
		/// </summary>
		public override void Activate()
		{
			base.Activate ();
			// Each activation reloads the saved values, so adjustments left unsaved last time are
			// dropped.
			InitializeScreen();
		}
		#endregion

		#region Details
		/// <summary>
		/// Raise our exit event, restoring the saved adjustment settings first
		/// </summary>
		protected override void RaiseExitEvent()
		{
			//get our adjustment settings
			GetAllSettingsFromConfig();
			//Reset the formbounds
			ResetFormBounds();

			//raise our base events
			base.RaiseExitEvent ();
		}

		/// <summary>
		/// Initialize the screen with the saved settings,
		/// starting at the top left corner
		/// </summary>
		private void InitializeScreen()
		{
			GetAllSettingsFromConfig();
			SwitchToTopLeft();
		}

		/// <summary>
		/// Reads the four stored adjustments into the fields and refreshes the settings text. It
		/// does not touch the form bounds.
		/// </summary>
		private void GetAllSettingsFromConfig()
		{
			//get our settings from the app config
			SingletonConfig.Instance.GetPropertyAsInt("OverscanLeftAdjustor", out _leftAdjustment);
			SingletonConfig.Instance.GetPropertyAsInt("OverscanTopAdjustor", out _topAdjustment);
			SingletonConfig.Instance.GetPropertyAsInt("OverscanRightAdjustor", out _rightAdjustment);
			SingletonConfig.Instance.GetPropertyAsInt("OverscanBottomAdjustor", out _bottomAdjustment);		
		
			//set our setting's text
			SetSettingsText();
		}

		/// <summary>
		/// Reset the currently active corner to the default settings
		/// </summary>
		private bool ResetCurrentSettings()
		{
			// Returns false only when both coordinates of the active corner were already 0. The
			// reset happens either way.
			bool success = true;

			//are we editing the top left corner settings
			if(_adjustingTopLeft){
				if(_leftAdjustment == 0 && _topAdjustment == 0)
				{
					success = false;
				}
				
				//reset all top left settings
				_leftAdjustment = 0;
				_topAdjustment = 0;
			
				//reset our settings text
				SetSettingsText();

				return success;
			}
			
			if(_rightAdjustment == 0 && _bottomAdjustment ==0)
			{
				success = false;
			}
				
			//reset all bottom right settings
			_rightAdjustment = 0;
			_bottomAdjustment = 0;

			//reset our settings text
			SetSettingsText();
			return success;			
		}

		/// <summary>
		/// Set our instruction text boxes
		/// takes into account which corner the user should be setting
		/// </summary>
		private void SetInstructionText(){
			//check if we're editing the top left settings
			if(_adjustingTopLeft)
			{
				_firstInstruction.Text = _TOPLEFT_FIRST_INSTRUCTION;
				_secondInstruction.Text = _TOPLEFT_SECOND_INSTRUCTION;
				_thirdInstruction.Text = _TOPLEFT_THIRD_INSTRUCTION;
			}
			else{
				_firstInstruction.Text = _BOTTOMRIGHT_FIRST_INSTRUCTION;
				_secondInstruction.Text = _BOTTOMRIGHT_SECOND_INSTRUCTION;
				_thirdInstruction.Text = _BOTTOMRIGHT_THIRD_INSTRUCTION;
			}
		}

		/// <summary>
		/// Right and bottom are stored as values of 0 or less, so they are shown as magnitudes. For
		/// example, a right value of -3 shows as "Right: 3".
		/// </summary>
		private void SetSettingsText(){
			string stringSettings;
			
			//this is the screens current settings
			stringSettings = "Left: " + _leftAdjustment;
			stringSettings += ", Top: " + _topAdjustment;
			stringSettings += ", Right: " + Math.Abs(_rightAdjustment);
			stringSettings += ", Bottom: " + Math.Abs(_bottomAdjustment);

			//pass the settings onto the screens text
			_settings.Text = stringSettings;
		}
		
		/// <summary>
		/// Switch the screen focus to top left corner
		/// </summary>
		private void SwitchToTopLeft()
		{
			//mark we are switching to the the top left corner
			_adjustingTopLeft = true;

			//set the instruction text
			SetInstructionText();

			//check if our gradient windows are valid
			//if so then set them to display t or l borders
			if(_topBorder!=null){
				_topBorder.OscillateAlpha = true;
			}
			if(_leftBorder!=null){
				_leftBorder.OscillateAlpha = true;
			}
			if(_bottomBorder!=null){
				_bottomBorder.OscillateAlpha = false;
				_bottomBorder.WindowAlpha = 255;
			}
			if(_rightBorder!=null){
				_rightBorder.OscillateAlpha = false;
				_rightBorder.WindowAlpha = 255;
			}
		}

		/// <summary>
		/// Switch the screen focus to bottom right corner
		/// </summary>
		private void SwitchToBottomRight()
		{	
			//mark we are switching to the bottom right corner
			_adjustingTopLeft = false;

			//set the instruction text
			SetInstructionText();

			//check if our gradient windows are valid
			//if so then set them to display b or r borders
			if(_topBorder!=null){
				_topBorder.OscillateAlpha = false;
				_topBorder.WindowAlpha = 255;
			}
			if(_leftBorder!=null){
				_leftBorder.OscillateAlpha = false;
				_leftBorder.WindowAlpha = 255;
			}
			if(_bottomBorder!=null){
				_bottomBorder.OscillateAlpha = true;
			}
			if(_rightBorder!=null){
				_rightBorder.OscillateAlpha = true;
			}
		}

		/// <summary>
		/// Save the current settings to the config file and exit
		/// </summary>
		private void SaveSettingsAndExit()
		{	
			//save our current settings to the app config
			SingletonConfig.Instance.SetProperty("OverscanLeftAdjustor", _leftAdjustment.ToString());
			SingletonConfig.Instance.SetProperty("OverscanTopAdjustor", _topAdjustment.ToString());
			SingletonConfig.Instance.SetProperty("OverscanRightAdjustor", _rightAdjustment.ToString());
			SingletonConfig.Instance.SetProperty("OverscanBottomAdjustor", _bottomAdjustment.ToString());
			SingletonConfig.Instance.Save();

			//exit immediatly
			RaiseExitEvent();
		}

		/// <summary>
		/// Handle back pressed
		/// if we're in the top left corner then exit, otherwise go back to the top left
		/// </summary>
		private void GoBack()
		{	
			//if we're adjusting the top left settings, going back should exit
			if(_adjustingTopLeft)
			{
				//raise our exit event
				RaiseExitEvent();
			}
			//go back to the top left settings
			else{
				SwitchToTopLeft();
			}
		}

		/// <summary>
		/// Move the current corner left
		/// </summary>
		private bool AdjustLeft()
		{
			bool moved = true;

			//check if we're adjusting the top left
			if(_adjustingTopLeft)
			{
				_leftAdjustment--;
				//check it we've reached the limit
				if(_leftAdjustment < 0)
				{
					_leftAdjustment = 0;
					moved = false;
				}
				
				//Adjust the screen
				ResetFormBounds();

				return moved;
			}
			
			// In bottom-right mode, moving left makes the right adjustment more negative.
			_rightAdjustment--;
			if(_rightAdjustment > 0){
				_rightAdjustment = 0;
				moved = false;
			}
			
			//Adjust the screen
			ResetFormBounds();

			return moved;
		}
		
		/// <summary>
		/// Move the current corner right
		/// </summary>
		private bool AdjustRight()
		{
			bool moved = true;

			//check if we're adjusting the top left
			if(_adjustingTopLeft)
			{
				_leftAdjustment++;
				//check it we've reached the limit
				if(_leftAdjustment < 0)
				{
					_leftAdjustment = 0;
					moved = false;
				}
				
				//Adjust the screen
				ResetFormBounds();

				return moved;
			}
			
			_rightAdjustment++;
			// Right is capped at 0, so the bottom-right corner cannot move past its default. For
			// example, 0 becomes 1, is clamped back to 0, and NoMove plays.
			if(_rightAdjustment > 0){
				_rightAdjustment = 0;
				moved = false;
			}
			
			//Adjust the screen
			ResetFormBounds();

			return moved;

		}
		
		/// <summary>
		/// Move the current corner up
		/// </summary>
		private bool AdjustUp()
		{
			bool moved = true;

			//check if we're adjusting the top left
			if(_adjustingTopLeft)
			{
				_topAdjustment--;
				//check it we've reached the limit
				if(_topAdjustment < 0)
				{
					_topAdjustment = 0;
					moved = false;
				}
				
				//Adjust the screen
				ResetFormBounds();

				return moved;
			}
			
			_bottomAdjustment--;
			if(_bottomAdjustment > 0){
				_bottomAdjustment = 0;
				moved = false;
			}
			
			//Adjust the screen
			ResetFormBounds();

			return moved;
		}
		
		/// <summary>
		/// Move the current corner down
		/// </summary>
		private bool AdjustDown()
		{
			bool moved = true;

			//check if we're adjusting the top left
			if(_adjustingTopLeft)
			{
				_topAdjustment++;
				//check it we've reached the limit
				if(_topAdjustment < 0)
				{
					_topAdjustment = 0;
					moved = false;
				}
				
				//Adjust the screen
				ResetFormBounds();

				return moved;
			}
			
			_bottomAdjustment++;
			// Bottom is capped at 0, the same way as right.
			if(_bottomAdjustment > 0){
				_bottomAdjustment = 0;
				moved = false;
			}
			
			//Adjust the screen
			ResetFormBounds();

			return moved;
		}

		/// <summary>
		/// Reset the AppForms form bounds with our current 
		/// adjustment settings
		/// </summary>
		private void ResetFormBounds()
		{
			// If MainForm is not an AppForm, the "as" cast yields null and "is" is false. Nothing
			// is applied in that case.
			AppForm theForm = MainForm as AppForm;
			//if we're not an AppForm then return
			if(!(theForm is AppForm))
			{
				return;				
			}

			theForm.AdjustLeft = _leftAdjustment;
			theForm.AdjustRight = _rightAdjustment;
			theForm.AdjustTop = _topAdjustment;
			theForm.AdjustBottom = _bottomAdjustment;
			
			// The four values are assigned first so that SetRenderTargetBounds picks up all of
			// them together.
			theForm.SetRenderTargetBounds();

		}
		#endregion
	}
}
