// Missing action framework: what a menu item, setting or input binding runs when chosen.
using System;
using System.Diagnostics;
using RalnoVia.Commands;

namespace RalnoVia.Action
{
	public enum ActionState
	{
		NotStarted,
		StartingUp,
		Running,
		ShuttingDown,
		Disabled,
		Finished,
		Hidden
	}

	public interface IAction
	{
		void Execute();
		ActionState State { get; }
	}

	/// <summary>Fires a command, with optional data.</summary>
	public class ExecuteCommand : IAction
	{
		private Command _command;
		private object _data;

		/// <summary>For XAML: Command and Data set as attributes</summary>
		public ExecuteCommand()
		{
		}

		public ExecuteCommand(Command command) : this(command, null)
		{
		}

		public ExecuteCommand(Command command, object data)
		{
			_command = command;
			_data = data;
		}

		public Command Command
		{
			get { return _command; }
			set { _command = value; }
		}

		/// <summary>What the command is fired with (CommandExecuteArgs.Data)</summary>
		public object Data
		{
			get { return _data; }
			set { _data = value; }
		}

		public ActionState State
		{
			get { return _command != null ? ActionState.NotStarted : ActionState.Disabled; }
		}

		public void Execute()
		{
			if (_command != null)
				_command.Fire(new CommandExecuteArgs(_data));
		}
	}

	/// <summary>Asks the host program (LaunchApplication.ExecuteCommand) to run a program.</summary>
	public class LaunchApplication : IAction
	{
		public static readonly Command ExecuteCommand = SingletonCommandManager.Instance.Register("LaunchApplication.ExecuteCommand");

		private string _directory = string.Empty;
		private string _executable = string.Empty;
		private string _commandLine = string.Empty;

		public string Directory
		{
			get { return _directory; }
			set { _directory = value; }
		}

		public string Executable
		{
			get { return _executable; }
			set { _executable = value; }
		}

		public string CommandLine
		{
			get { return _commandLine; }
			set { _commandLine = value; }
		}

		public ActionState State
		{
			get { return ActionState.NotStarted; }
		}

		public void Execute()
		{
			ExecuteCommand.Fire(new CommandExecuteArgs(this));
		}
	}

	/// <summary>Opens a file (shortcut, document) the way the shell does.</summary>
	public class ShellExecute : IAction
	{
		private string _path;

		public ShellExecute(string path)
		{
			_path = path;
		}

		public ActionState State
		{
			get { return ActionState.NotStarted; }
		}

		public void Execute()
		{
			try
			{
				string target = new RalnoVia.Util.ShellShortcut(_path).Path;		// a shell link: start its target
				ProcessStartInfo info = new ProcessStartInfo(target.Length > 0 ? target : _path);
				info.UseShellExecute = true;
				Process.Start(info);
			}
			catch (Exception e)
			{
				Logging.WriteLog("[ShellExecute] Unable to open " + _path + ": " + e.Message);
			}
		}
	}
}
