// Logging.cs: RalnoVia.Logging, the application log: timestamped lines appended to <logDir>/<logBaseName>.log.
// Before Initialize the lines go to <BeyondMedia.LogDirectory>/<program name>.log. Thread-safe; the named
// mutex given to Initialize guards the file between processes.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

namespace RalnoVia {
	public static class Logging {
		private static readonly object _lock = new object();
		private static string _logFile;
		private static Mutex _mutex;

		public static void Initialize(string logDir, string logBaseName, string appName, string version, string build, string mutexName) {
			lock (_lock) {
				Directory.CreateDirectory(logDir);
				_logFile = Path.Combine(logDir, logBaseName + ".log");
				try {
					_mutex = new Mutex(false, mutexName);
				} catch (Exception) {
					_mutex = null;		// the in-process lock still applies
				}
			}
			WriteLog("***** " + appName + " log opened (Version: " + version + " Build: " + build + ") *****");
		}

		public static void WriteLog(string message) {
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
				+ " [" + Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture) + "] " + message;
			lock (_lock) {
				bool owned = false;
				try {
					if (_mutex != null) {
						try {
							owned = _mutex.WaitOne(2000, false);
						} catch (AbandonedMutexException) {
							owned = true;
						}
					}
					using (StreamWriter w = new StreamWriter(LogFile, true))
						w.WriteLine(line);
				} catch (Exception e) {
					Trace.WriteLine(line);
					Trace.WriteLine("Logging could not write the log: " + e.Message);
				} finally {
					if (owned)
						_mutex.ReleaseMutex();
				}
			}
		}

		public static void LogUnhandledException(string where, Exception e) {
			WriteLog("Unhandled exception in " + where + ": " + (e == null ? "(no exception)" : e.ToString()));
		}

		private static string LogFile {
			get {
				if (_logFile == null) {
					Assembly entry = Assembly.GetEntryAssembly();
					string name = entry == null ? "RalnoVia" : entry.GetName().Name;
					_logFile = Path.Combine(RalnoVia.Apps.BeyondMedia.LogDirectory, name + ".log");
				}
				return _logFile;
			}
		}
	}
}
