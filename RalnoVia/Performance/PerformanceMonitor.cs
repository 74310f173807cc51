/*
 * Times nested code regions and prints a tree of their durations to Trace. Each monitor takes a
 * start timestamp when it is constructed and an end timestamp when it is disposed. The constructor
 * links the monitor as a child of the one currently open on the same thread, which is held in a
 * thread-local slot, and Dispose puts that parent back. Monitors must therefore be disposed in
 * reverse order of creation. Report, called on the outermost monitor, prints each node's inclusive
 * and exclusive time and its share of the root's time. All of this is skipped unless a registry
 * flag, read once at type initialization, is set.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace RalnoVia.Performance
{
	public class PerformanceMonitor : IDisposable
	{
		// Stopwatch reads the same counter as kernel32, and works where kernel32 is absent (Mono on Linux).
		static bool QueryPerformanceFrequency(out long lpFrequency) { lpFrequency = Stopwatch.Frequency; return true; }

		static bool QueryPerformanceCounter(out long lpPerformanceCount) { lpPerformanceCount = Stopwatch.GetTimestamp(); return true; }

		static long Frequency = 0; 
		static bool MeasurePerformance = false;
		static LocalDataStoreSlot ParentDataSlot = Thread.AllocateDataSlot();

		static PerformanceMonitor CurrentParent
		{
			get
			{
				return Thread.GetData(ParentDataSlot) as PerformanceMonitor;
			}
			set
			{
				Thread.SetData(ParentDataSlot, value);
			}
		}

		static PerformanceMonitor()
		{
			QueryPerformanceFrequency(out Frequency);

			// A missing key or a non-integer value leaves measuring off, and any nonzero integer
			// turns it on for the life of the process.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\RalnoVia Media", false);
			if ( key != null )
			{
				object o = key.GetValue("MonitorPerformance", 0);
				if ( o is int )
					MeasurePerformance = ( ((int) o) != 0);

				key.Close();
			}
		}

		public static bool IsMeasuringPerformance
		{
			get { return MeasurePerformance; }
		}


		string _name=null;
		long _enterTime=0;
		long _exitTime=0;
		ArrayList _childCounters=null;
		PerformanceMonitor _parent=null;
		

		public PerformanceMonitor()
		{
			if ( !MeasurePerformance )
				return;
			_childCounters = new ArrayList();

			// Frame 1 is the caller of this constructor, so the node is named
			// Namespace.Type.Method after the method that created the monitor.
			StackFrame sf = new StackFrame(1, false);
			MethodBase mi = sf.GetMethod();
			_name = mi.DeclaringType.FullName + "." + mi.Name;
	

			if ( PerformanceMonitor.CurrentParent != null )
			{
				PerformanceMonitor.CurrentParent.Add(this);
				_parent = PerformanceMonitor.CurrentParent;
			}
			PerformanceMonitor.CurrentParent = this;

			QueryPerformanceCounter(out _enterTime);
		}
		
		public PerformanceMonitor(string name)
		{
			if ( !MeasurePerformance )
				return;

			_name = name;
			_childCounters = new ArrayList();

			PerformanceMonitor parent = PerformanceMonitor.CurrentParent;
			if ( parent != null )
			{
                parent.Add(this);
				_parent = parent;
			}
			PerformanceMonitor.CurrentParent = this;

            QueryPerformanceCounter(out _enterTime);
		}

		public long TotalTime
		{
			get { return _exitTime - _enterTime; }
		}

		public int TotalTimeMs
		{
			// Ticks are divided by ticks per millisecond: with a 10,000,000 Hz counter, 25,000,000
			// ticks / 10,000 gives 2500 ms.
			get { return (int) (this.TotalTime / (Frequency / 1000)); }
		}
		
		public void Dispose ()
		{
			if ( !MeasurePerformance )
				return;

			QueryPerformanceCounter(out _exitTime);

			PerformanceMonitor.CurrentParent = _parent;
		}

		private void Add(PerformanceMonitor pc)
		{
			_childCounters.Add(pc);
		}

		public void Report(string file)
		{
			if ( !MeasurePerformance )
				return;

			// For the length of the report, Trace output also goes to the named file.
			TextWriterTraceListener wtl = new TextWriterTraceListener(file);
			Trace.Listeners.Add(wtl);

			Report();

			Trace.Listeners.Remove(wtl);
			wtl.Close();
			wtl.Dispose();
		}

		public void Report()
		{
			if ( !MeasurePerformance )
				return;
			
			Trace.WriteLine("");

			Trace.WriteLine(string.Format("{0,-80}{1,8}{2,25}{3,25}{4,25}", "Method Name", "Time", "% of Total", "Time(frame)", "% of Total(frame)"));
			Trace.WriteLine("===================================================================================================================================================================");

			ReportCore(0, this.TotalTime);

			Trace.WriteLine("===================================================================================================================================================================");
			Trace.WriteLine("");
		}

		private void ReportCore(int level, long totalCost)
		{
			Trace.IndentLevel = level;
			// A negative width left-aligns the name, and each level narrows the column by the
			// indent so the later columns stay aligned; at level 2 with IndentSize 4 the width is
			// -72.
			int levelWidth = -80 + Trace.IndentSize * level;

			int totalTime = (int)(this.TotalTime / (Frequency / 1000));

			long childCost=0;
			foreach( PerformanceMonitor pc in _childCounters )
			{
				childCost += pc.TotalTime;
			}

			int selfTime = (int)((this.TotalTime - childCost) / (Frequency / 1000));
			// Percentages are fractions of the root's ticks, which are passed down unchanged: with
			// a 200 ms root, a 50 ms node with 30 ms of children shows 25% inclusive and 10%
			// exclusive.
			float percentOfTotal = (float) this.TotalTime / (float) totalCost;
			float percentOfTotalExclusive = ((float)(this.TotalTime - childCost)) / (float) totalCost;

			string output = "{0," + levelWidth.ToString() + "}{1,5} ms{2,25:P}{3,22} ms{4,25:P}";
			Trace.WriteLine(String.Format(output, _name, totalTime, percentOfTotal, selfTime, percentOfTotalExclusive));
						
			foreach( PerformanceMonitor pc in _childCounters )
			{
				pc.ReportCore(level + 1, totalCost);
			}

			Trace.IndentLevel = level;
		}			
	}
}
