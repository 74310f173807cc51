// Stand-in for RegistrationStatus of the vendor's licence library (RalnoVia.Registration).
// Only the states the callers name exist (014_sources/src/CyreRia/QuataVio/QuataVio/FeatureManager.cs:45,125);
// both are "not registered": the stand-in has no registered or trial state to report.
namespace RalnoVia.Registration
{
	public enum RegistrationStatus
	{
		NotRegistered = 0,
		NotRegisteredTrialExpired = 1
	}
}
