// Stand-in for BeyondMediaFeatureSet of the vendor's licence library (RalnoVia.Registration.BeyondMedia):
// the feature values that belong to a registration status. Every status the stand-in knows is "not registered",
// and for it the gate holds, without the program throwing or quitting by itself:
//   ShouldShowUpdateScreen  True   update screen created and shown (BMMainFrame.SyncUpdateScreen/TryToShowUpdateScreen;
//                                  must stay true while key entry is forced, else TryToForceKeyEntry throws)
//   ShouldForceKeyEntry     True   UI locked to the update screen (BMMainFrame.TryToForceKeyEntry, UpdateScreen_Exit)
//   ShouldDownloadPitch     False  no pitch download (FileDownloader.InitializeInternalObjects)
//   ShouldPlaybackDVD       False  no DVD: DVDScreen shows its trial box (SponsorScreens.cs:146)
//   ShouldShowTrialDaysLeft False  no trial: no "(N days remaining)" title, no trial TextWindow
//   ModeName                "Beyond Media (not registered)" / "Beyond Media (trial expired)"  window title
//   UpdateScreenMessage     text for the update screen, by status
//   BaseURLKey              not found: the update check keeps its own URL setting
// Any other name is "not found" (false, value untouched). Nothing here throws. SetOEMCode is kept but changes no answer.
using System;
using System.Globalization;
using RalnoVia.OEM;

namespace RalnoVia.Registration.BeyondMedia
{
	public class BeyondMediaFeatureSet
	{
		private const string ShouldPlaybackDVD = "ShouldPlaybackDVD";

		private RegistrationStatus _status = RegistrationStatus.NotRegistered;
		private OEMCode _code = OEMCode.None;

		public BeyondMediaFeatureSet()
		{
		}

		public void SetStatus(RegistrationStatus status)
		{
			_status = status;
		}

		public void SetOEMCode(OEMCode code)
		{
			_code = code;
		}

		public bool GetFeature(string featureName, ref string featureValue)
		{
			string value = Lookup(featureName);
			if (value == null)
				return false;
			featureValue = value;
			return true;
		}

		public bool GetFeatureAsBool(string featureName, ref bool featureValue)
		{
			string value = Lookup(featureName);
			bool parsed;
			if (value == null || !bool.TryParse(value, out parsed))
				return false;
			featureValue = parsed;
			return true;
		}

		public bool GetFeatureAsInt(string featureName, ref int featureValue)
		{
			string value = Lookup(featureName);
			int parsed;
			if (value == null || !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
				return false;
			featureValue = parsed;
			return true;
		}

		// The feature table of a not-registered status (the only kind there is); null = not found.
		private string Lookup(string featureName)
		{
			bool expired = _status == RegistrationStatus.NotRegisteredTrialExpired;
			switch (featureName)
			{
				case FeatureIndex.ShouldShowUpdateScreen: return bool.TrueString;
				case FeatureIndex.ShouldForceKeyEntry: return bool.TrueString;
				case FeatureIndex.ShouldDownloadPitch: return bool.FalseString;
				case ShouldPlaybackDVD: return bool.FalseString;
				case FeatureIndex.ShouldShowTrialDaysLeft: return bool.FalseString;
				case FeatureIndex.ModeName:
					return expired ? "Beyond Media (trial expired)" : "Beyond Media (not registered)";
				case FeatureIndex.UpdateScreenMessage:
					return expired
						? "Your Beyond Media trial has expired. Please enter a product key to continue."
						: "Beyond Media is not registered. Please enter a product key to continue.";
				default: return null; // BaseURLKey and anything else: not found
			}
		}
	}
}
