using System.Diagnostics;
using System.IO;
using Xunit;

namespace BeyondMedia.Tests
{
	public class DotNetDetectComponentsTests
	{
		[Fact]
		public void AnswersZeroWhenManagedDirectX9IsNotInstalled()
		{
			string exe = Path.Combine(Path.GetDirectoryName(typeof(DotNetDetectComponentsTests).Assembly.Location), "DotNetDetectComponents.exe");
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\"");
			info.UseShellExecute = false;
			using (Process process = Process.Start(info))
			{
				process.WaitForExit(60000);
				Assert.Equal(0, process.ExitCode);
			}
		}
	}
}
