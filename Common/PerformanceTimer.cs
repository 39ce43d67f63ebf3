/*
 * A millisecond clock for timeouts and short waits. Tick1ms counts milliseconds from an
 * arbitrary start and never goes back; Wait blocks the calling thread for at least the given
 * number of milliseconds, measured on that clock. Wait does nothing for zero or less.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Common
{
	public static class PerformanceTimer
	{
		private static readonly Stopwatch sStopwatch = Stopwatch.StartNew();

		public static long Tick1ms
		{
			get { return sStopwatch.ElapsedMilliseconds; }
		}

		public static void Wait(int ms)
		{
			if (ms <= 0)
				return;

			long end = Tick1ms + ms;
			Thread.Sleep(ms);
			// Sleep may return a little early on a coarse system clock
			while (Tick1ms < end)
				Thread.Sleep(1);
		}
	}
}
