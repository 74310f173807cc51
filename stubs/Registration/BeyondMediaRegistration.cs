// Stand-in for BeyondMediaRegistration of the vendor's licence library (RalnoVia.Registration.BeyondMedia).
// It ALWAYS REFUSES and has nothing to configure: no key, setting, file, registry value, date or environment
// variable is read, so nothing can pass it.
//  - GetStatus / GetOEMCode / GetTrialDaysRemaining answer NotRegistered / OEMCode.None / 0 and never throw
//    (FeatureManager.UpdateModeState calls them unguarded, also on its own thread).
//  - TryStartingTrial / Register / SynchronizeWithDotNet / GetProductKey / GetNetworkLicense refuse by throwing
//    UnauthorizedAccessException; every caller catches Exception (FeatureManager.cs:127-132,160-167,180-187,
//    226-232,259-265; HelperApplication.cs:160-166 logs it).
using System;
using RalnoVia.OEM;

namespace RalnoVia.Registration.BeyondMedia
{
	public class BeyondMediaRegistration
	{
		private const string Refusal = "Beyond Media licence stand-in: registration is not available; ";

		public BeyondMediaRegistration()
		{
		}

		public void GetStatus(ref RegistrationStatus status)
		{
			status = RegistrationStatus.NotRegistered;
		}

		public void GetOEMCode(ref OEMCode code)
		{
			code = OEMCode.None;
		}

		public void GetTrialDaysRemaining(ref int days)
		{
			days = 0;
		}

		public void TryStartingTrial()
		{
			throw new UnauthorizedAccessException(Refusal + "a trial cannot be started.");
		}

		public void Register(string productKey)
		{
			throw new UnauthorizedAccessException(Refusal + "the product key was refused.");
		}

		public void SynchronizeWithDotNet()
		{
			throw new UnauthorizedAccessException(Refusal + "the licence cannot be synchronized.");
		}

		public void GetProductKey(ref string productKey)
		{
			throw new UnauthorizedAccessException(Refusal + "there is no product key.");
		}

		public void GetNetworkLicense(ref string license)
		{
			throw new UnauthorizedAccessException(Refusal + "there is no network licence.");
		}
	}
}
