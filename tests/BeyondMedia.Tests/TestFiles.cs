using System;
using System.IO;

namespace BeyondMedia.Tests
{
	/// <summary>A temporary folder for the files a test writes; deleted afterwards.</summary>
	public sealed class TestFiles : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "bmtest-" + Guid.NewGuid().ToString("N"));

		public TestFiles()
		{
			Directory.CreateDirectory(Dir);
		}

		public string Write(string name, string text)
		{
			string path = Path.Combine(Dir, name);
			File.WriteAllText(path, text);
			return path;
		}

		public void Dispose()
		{
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
