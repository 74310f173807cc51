// Setup.cs: RalnoVia.Firefly.Settings.Setup, the choices the Firefly settings screen offers for a remote button:
// one per program shortcut Firefly knows (Config.Programs: its Programs folder and the Media Center programs),
// each launching that program, and the text shown for a button's actions when the profile stores none.
using System;
using System.Collections.Specialized;
using System.IO;
using RalnoVia.Firefly.Core;
using RalnoVia.Util;

namespace RalnoVia.Firefly.Settings
{
	public static class Setup
	{
		/// <summary>Adds "program name" -> actions launching it, for every program shortcut</summary>
		public static void GetActions(HybridDictionary actions, FireflyButton button)
		{
			FileInfo[] programs = Config.Instance.Programs;
			if (programs == null)
				return;
			foreach (FileInfo program in programs)
				actions[Path.GetFileNameWithoutExtension(program.Name)] = new RalnoVia.Firefly.Core.Action[] { new LaunchAction(program.FullName, "") };
		}

		/// <summary>The name of the program the actions launch, else the kind of the first action</summary>
		public static string GetDescription(RalnoVia.Firefly.Core.Action[] actions)
		{
			foreach (RalnoVia.Firefly.Core.Action action in actions)
			{
				LaunchableAction launch = action as LaunchableAction;
				if (launch != null && launch.Program.Length > 0)
					return Path.GetFileNameWithoutExtension(launch.Program.Substring(launch.Program.LastIndexOfAny(new char[] { '\\', '/' }) + 1));
			}
			return actions[0].GetType().Name;
		}
	}
}
