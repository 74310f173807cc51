// Stand-in for FeatureIndex of the vendor's licence library (RalnoVia.Registration): the names of the licence
// features asked through FeatureManager.GetFeature*. Each constant equals its own name (SponsorScreens.cs:146 asks
// "ShouldPlaybackDVD" as a literal, which BeyondMediaFeatureSet answers too).
namespace RalnoVia.Registration
{
	public static class FeatureIndex
	{
		/// <summary>Window title text (BMMainForm.PollingProc).</summary>
		public const string ModeName = "ModeName";
		/// <summary>Show "(N days remaining)" / the trial TextWindow (BMMainForm.PollingProc, BMMainFrame.SyncTrialMessageWindow).</summary>
		public const string ShouldShowTrialDaysLeft = "ShouldShowTrialDaysLeft";
		/// <summary>Names a config key whose value replaces the base of the version-service URL (BMMainForm.UpdatePollingProc).</summary>
		public const string BaseURLKey = "BaseURLKey";
		/// <summary>Show the update/pitch screen (BMMainFrame, MainMenuScreen, ShowUpdateScreen).</summary>
		public const string ShouldShowUpdateScreen = "ShouldShowUpdateScreen";
		/// <summary>Lock the UI on the update screen until a key is entered (BMMainFrame).</summary>
		public const string ShouldForceKeyEntry = "ShouldForceKeyEntry";
		/// <summary>Text shown on the update screen (UpdateScreen.Activate).</summary>
		public const string UpdateScreenMessage = "UpdateScreenMessage";
		/// <summary>Download the pitch pages (FileDownloader).</summary>
		public const string ShouldDownloadPitch = "ShouldDownloadPitch";
	}
}
