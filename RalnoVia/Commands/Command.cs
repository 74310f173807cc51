// Missing command system: named commands that skins bind by name (through CommandConverter),
// the manager that hands out one Command per name, and the standard commands of the programs.
using System;
using System.Collections;
using System.ComponentModel;

namespace RalnoVia.Commands 
{
	public delegate void CommandExecuteHandler(object sender, CommandExecuteArgs e);

	[TypeConverter(typeof(CommandConverter))]
	public class Command 
	{
		public event CommandExecuteHandler Execute;

		public void Fire()
		{
			Fire(new CommandExecuteArgs());
		}

		public void Fire(CommandExecuteArgs args)
		{
			CommandExecuteHandler handler = Execute;
			if (handler != null)
				handler(this, args);
		}
	}

	public sealed class SingletonCommandManager 
	{
		public static readonly SingletonCommandManager Instance = new SingletonCommandManager();

		private Hashtable _commands = new Hashtable();

		/// <summary>The command of that name, created on first use.</summary>
		public Command Register(string name)
		{
			lock (_commands)
			{
				Command command = _commands[name] as Command;
				if (command == null)
				{
					command = new Command();
					_commands[name] = command;
				}
				return command;
			}
		}
	}

	public class StandardCommands 
	{
		public class Application 
		{
			public static readonly Command Exit = SingletonCommandManager.Instance.Register("Application.Exit");
			public static readonly Command FindOptionCommand = SingletonCommandManager.Instance.Register("Application.FindOption");
			public static readonly Command HideOptionGroupCommand = SingletonCommandManager.Instance.Register("Application.HideOptionGroup");
			public static readonly Command ShowOptionGroupCommand = SingletonCommandManager.Instance.Register("Application.ShowOptionGroup");
			public static readonly Command ToggleOptionsCommand = SingletonCommandManager.Instance.Register("Application.ToggleOptions");
			public static readonly Command HideScreenSaver = SingletonCommandManager.Instance.Register("Application.HideScreenSaver");
			public static readonly Command ShowScreenSaver = SingletonCommandManager.Instance.Register("Application.ShowScreenSaver");
			public static readonly Command ShowScreen = SingletonCommandManager.Instance.Register("Application.ShowScreen");
			public static readonly Command ShowDefaultScreen = SingletonCommandManager.Instance.Register("Application.ShowDefaultScreen");
		}

		public class Player 
		{
			public static readonly Command PlayAudio = SingletonCommandManager.Instance.Register("Player.PlayAudio");
			public static readonly Command PlayVideo = SingletonCommandManager.Instance.Register("Player.PlayVideo");
			public static readonly Command PlayDVD = SingletonCommandManager.Instance.Register("Player.PlayDVD");
			public static readonly Command StopAudio = SingletonCommandManager.Instance.Register("Player.StopAudio");
			public static readonly Command StopVideo = SingletonCommandManager.Instance.Register("Player.StopVideo");
			public static readonly Command StopDVD = SingletonCommandManager.Instance.Register("Player.StopDVD");
			public static readonly Command ToggleShuffle = SingletonCommandManager.Instance.Register("Player.ToggleShuffle");
		}
	}
}
