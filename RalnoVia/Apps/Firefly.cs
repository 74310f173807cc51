// Firefly.cs: RalnoVia.Apps.Firefly, the Firefly remote's documents and profiles directories
// (<Personal>/Firefly/, <Personal>/Firefly/Profiles/), created on first access; both end in a separator.
using System;
using System.IO;

namespace RalnoVia.Apps {
	public static class Firefly {
		public static string FireflyDocumentsDirectory {
			get { return Dir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Firefly")); }
		}

		public static string FireflyProfilesDirectory {
			get { return Dir(FireflyDocumentsDirectory + "Profiles"); }
		}

		private static string Dir(string path) {
			Directory.CreateDirectory(path);
			return path + Path.DirectorySeparatorChar;
		}
	}
}
