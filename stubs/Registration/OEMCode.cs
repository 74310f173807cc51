// Stand-in for OEMCode of the vendor's licence library (namespace RalnoVia.OEM).
// Only None is named by callers (FeatureManager.cs:44). The underlying type is uint because
// FileDownloader.cs:211 passes the value through Convert.ToUInt32.
namespace RalnoVia.OEM
{
	public enum OEMCode : uint
	{
		None = 0
	}
}
