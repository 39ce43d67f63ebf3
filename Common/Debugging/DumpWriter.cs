/*
 * Writes minidumps of the running process and turns unhandled exceptions into a dump, a diagnostic
 * log entry and a message box. Initialize must run first. It captures the current synchronization
 * context, builds the dump file name pattern from the entry assembly's name and file version,
 * hooks the Windows Forms and AppDomain exception events, and starts DumpUtil.exe if present. Each
 * handler logs, writes dumps through CreateDump, raises AfterCrashDumpWritten and shows a message
 * naming the dump folder. When the application is to end, it then raises BeforeEmergencyExit and
 * exits with code 1.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Common.Properties;
using System.Security.Principal;
using System.Reflection;
using System.Diagnostics;

namespace Common.Debugging
{
	#region Documentation

	/// <summary>
	/// Helper class to create dumps
	/// </summary>

	#endregion
	
	public static class DumpWriter
	{
		#region Constants

		const string DbgHelpDll = "DbgHelp.dll";
		
		#endregion
		
		#region Types

		/// <summary>
		/// Matches the layout of the native exception information structure that is passed by
		/// reference to MiniDumpWriteDump.
		/// </summary>
		private struct MinidumpExceptionInfo
		{
			public int ThreadId;
			public IntPtr ExceptionPointers;
			public bool ClientPointers;
		}


		/// <summary>
		/// Bit flags passed unchanged as the native dump type; MiniDumpAll combines full memory
		/// with handle data.
		/// </summary>
		[Flags]
		public enum eDumpType : int
		{
			MiniDumpNormal                         = 0,
			MiniDumpWithDataSegs                   = 1,
			MiniDumpWithFullMemory                 = 2,
			MiniDumpWithHandleData                 = 4,
			MiniDumpFilterMemory                   = 8,
			MiniDumpScanMemory                     = 16,
			MiniDumpWithUnloadedModules            = 32,
			MiniDumpWithIndirectlyReferencedMemory = 64,
			MiniDumpFilterModulePaths              = 128,
			MiniDumpWithProcessThreadData          = 256,
			MiniDumpWithPrivateReadWriteMemory     = 512,
			MiniDumpWithoutOptionalData            = 1024,
			MiniDumpWithFullMemoryInfo             = 2048,
			MiniDumpWithThreadInfo                 = 4096,
			MiniDumpWithCodeSegs                   = 8192,
			MiniDumpWithoutAuxiliaryState          = 16384,
			MiniDumpWithFullAuxiliaryState         = 32768,
			MiniDumpAll                            = MiniDumpWithFullMemory | MiniDumpWithHandleData,
		}
		#endregion
		
		#region Attributes

		/// <summary>
		/// Composite format pattern with {0} for the timestamp and {1} for the file name suffix. It
		/// is null until Initialize runs, and in that case CreateDump fails silently.
		/// </summary>
		private static string DumpFilenameFormat;
		/// <summary>
		/// Context of the thread that called Initialize, used to run the crash events on that
		/// thread from the AppDomain handler.
		/// </summary>
		private static SynchronizationContext mSyncContext;
		/// <summary>
		/// Path of the most recently attempted dump; the message boxes show its folder.
		/// </summary>
		private static string mLastMiniDumpFile;

		#endregion
		
		#region Construction
		#endregion
		
		#region Properties

		public static eDumpType DumpType = eDumpType.MiniDumpAll;

		#endregion
		
		#region Interoperability
		
		/// <summary>
		/// Creates a mini dump
		/// </summary>
		/// <param name="hProcess">handle to the process that has the crashed thread</param>
		/// <param name="processId">id of the process that has the crashed thread</param>
		/// <param name="fileHandle">handle to the mini dump file</param>
		/// <param name="dumpType">the type of mini dump to be written</param>
		/// <param name="excepInfo">pointer to the minidump exception info</param>
		/// <param name="userInfo">struct specifiying the users stream collection to be written</param>
		/// <param name="extInfo">struct specifying the exceptionhandler callbacks</param>
		/// <returns>true if successful, false otherwhise</returns>
		[DllImport(DbgHelpDll, SetLastError = true)]
		static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, IntPtr fileHandle, int dumpType, ref MinidumpExceptionInfo excepInfo, IntPtr userInfo, IntPtr extInfo);
		
		public static event EventHandler AfterCrashDumpWritten;
		
		public static event EventHandler BeforeEmergencyExit;
		#endregion

		#region Methods

		/// <summary>
		/// Initializes the writer
		/// </summary>
		public static void Initialize()
		{
			// This is null when Initialize runs before a Windows Forms context exists. In that
			// case the Post and Send calls in the AppDomain handler throw, are caught, and the
			// events are skipped.
			mSyncContext = SynchronizationContext.Current;

			// extract assembly version to put it into the dump filename
			Assembly assembly = Assembly.GetEntryAssembly();
			// The entry assembly must carry an AssemblyFileVersionAttribute in a form that Version
			// can parse; otherwise the indexing or the parsing throws here.
			AssemblyFileVersionAttribute fileVersion = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true)[0] as AssemblyFileVersionAttribute;
			Version version = new Version(fileVersion.Version);

			// construct the path to our dump directory
			DumpFilenameFormat = Path.Combine(Path.GetDirectoryName(Application.CommonAppDataPath), "MiniDump");
			// Include version in the file name ...
			DumpFilenameFormat = Path.Combine(DumpFilenameFormat, string.Format("{0} v{1:0}.{2:00}.{3:000} {4}.dmp", assembly.GetName().Name, version.Major, version.Minor, version.Build, "{0:yyyy-MM-dd HH.mm.ss}{1}"));

			InitializeExceptionHandler();
			ExecuteDumpUtil();
		}


		/// <summary>
		/// Create the dump
		/// </summary>
		public static void CreateDump()
		{
			// With the default MiniDumpAll this writes a full dump suffixed ' F' and then a
			// scan-memory dump suffixed ' M', so mLastMiniDumpFile ends up naming the ' M' file.
			CreateDump(DumpType, (DumpType == eDumpType.MiniDumpAll) ? " F" : string.Empty);
			if (DumpType != eDumpType.MiniDumpScanMemory)
			{
				CreateDump(eDumpType.MiniDumpScanMemory, " M");
			}
			ExecuteDumpUtil();
		}


		/// <summary>
		/// Creates a minidump of the application in the subdirectory "MiniDump" with the specified file name suffix.
		/// </summary>
		/// <param name="fileNameSuffix">The file name suffix transporting whatever information is useful in the specific context.</param>
		public static void CreateDump(string fileNameSuffix)
		{
			CreateDump(DumpType, fileNameSuffix);
		}


		/// <summary>
		/// Creates a minidump of the application in the subdirectory "MiniDump" with the specified file name suffix.
		/// </summary>
		/// <param name="fileNameSuffix">The file name suffix transporting whatever information is useful in the specific context.</param>
		public static void CreateDump(eDumpType dumpType, string fileNameSuffix)
		{
			// Every exception in this method is swallowed by the empty catch, so crash handling
			// goes on even when no dump could be written.
			try
			{
				// The timestamp uses dots instead of colons, which Windows does not allow in file
				// names.
				mLastMiniDumpFile = String.Format(DumpFilenameFormat, DateTime.Now, fileNameSuffix);
				// Creates the dump folder when it is missing; CreateDirectory does nothing when it
				// already exists.
				Directory.CreateDirectory(Path.GetDirectoryName(mLastMiniDumpFile));

				using (Process process = Process.GetCurrentProcess())
				{
					using (FileStream fs = new FileStream(mLastMiniDumpFile, FileMode.Create, FileAccess.ReadWrite))
					{
						// construct the exception info structure from system data sources
						MinidumpExceptionInfo exceptionInfo = new MinidumpExceptionInfo();
#pragma warning disable 618
						exceptionInfo.ThreadId = AppDomain.GetCurrentThreadId();
#pragma warning restore 618
						// Pointers of the exception currently being handled on this thread.
						// Outside an exception handler this is zero, and the dump then records no
						// exception.
						exceptionInfo.ExceptionPointers = Marshal.GetExceptionPointers();
						exceptionInfo.ClientPointers = true;

						// create a minidump exe.
						MiniDumpWriteDump(process.Handle, process.Id, fs.SafeFileHandle.DangerousGetHandle(), (int)dumpType, ref exceptionInfo, IntPtr.Zero, IntPtr.Zero);
					}
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Executes the DumpUtil
		/// </summary>
		private static void ExecuteDumpUtil()
		{
			// DumpUtil.exe is optional. It is started only if it sits next to the application
			// executable, hidden and without the shell, and any failure to start it is ignored.
			string dumpUtilPath = Path.Combine(Application.StartupPath, "DumpUtil.exe");
			if (File.Exists(dumpUtilPath) == false)
			{
				return;
			}

			try
			{
				using (Process dumpUtil = new Process())
				{
					dumpUtil.StartInfo = new ProcessStartInfo(dumpUtilPath);
					dumpUtil.StartInfo.ErrorDialog = false;
					dumpUtil.StartInfo.CreateNoWindow = true;
					dumpUtil.StartInfo.UseShellExecute = false;
					dumpUtil.Start();
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Initializes the exception handler
		/// </summary>
		private static void InitializeExceptionHandler()
		{
			// ThreadException covers exceptions on Windows Forms UI threads, where the user may
			// choose to continue. UnhandledException covers all others, and its handler here
			// always ends by exiting.
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
		}


		/// <summary>
		/// Helper triggering the <see cref="AfterCrashDumpWritten"/> event in the UI context
		/// </summary>
		/// <param name="state">State during invokation</param>
		private static void OnAfterCrashDumpWritten(object state)
		{
			try
			{
				if (AfterCrashDumpWritten != null)
				{
					// Exceptions from handlers are swallowed so that a faulty subscriber cannot
					// abort crash handling.
					AfterCrashDumpWritten(null, state as EventArgs);
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Helper triggering the <see cref="BeforeEmergencyExit"/> event in the UI context
		/// </summary>
		/// <param name="state">State during invokation</param>
		private static void OnBeforeEmergencyExit(object state)
		{
			try
			{
				if (BeforeEmergencyExit != null)
				{
					BeforeEmergencyExit(null, state as EventArgs);
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Exception handler system windows forms applications
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Exception ex = e.Exception;

			// The log scope's entry and exit lines bracket the dump writing; the entry line
			// carries the exception message and stack trace.
			using (new DiagnosticLog((ex != null) ? String.Format("Application_ThreadException: {0} {1}", ex.Message, ex.StackTrace) : "Application_ThreadException: No Exception"))
			{
				CreateDump();
			}

			OnAfterCrashDumpWritten(EventArgs.Empty);

			// Answering No raises BeforeEmergencyExit and ends the process; Yes returns and lets
			// the message loop go on.
			if (DialogResult.No == MessageBox.Show(String.Format(Resources.strExceptionCatched, e.Exception.Message, Path.GetDirectoryName(mLastMiniDumpFile)), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				OnBeforeEmergencyExit(EventArgs.Empty);
				ExitApplication();
			}
		}


		/// <summary>
		/// Exception handler for all domains
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject may be any object; a non-Exception leads to the 'No Exception' log
			// line and the handler-failure message.
			Exception ex = e.ExceptionObject as Exception;

			using (new DiagnosticLog((ex != null) ? String.Format("CurrentDomain_UnhandledException: {0} {1}", ex.Message, ex.StackTrace) : "CurrentDomain_UnhandledException: No Exception"))
			{
				CreateDump();
			}

			try
			{
				// Post queues the event asynchronously on the captured context, so it may not run
				// before the process exits below.
				mSyncContext.Post(OnAfterCrashDumpWritten, EventArgs.Empty);
			}
			catch
			{
			}
			
			if (ex != null)
			{
				MessageBox.Show(String.Format(Resources.strExceptionCatchedAndExit, ex.Message, Path.GetDirectoryName(mLastMiniDumpFile)), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				MessageBox.Show(String.Format(Resources.strExceptionHandlerFails, Path.GetDirectoryName(mLastMiniDumpFile)), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			try
			{
				// Send blocks until the handlers have run on the captured thread, so subscribers
				// finish before Environment.Exit.
				mSyncContext.Send(OnBeforeEmergencyExit, EventArgs.Empty);
			}
			catch
			{
			}

			ExitApplication();
		}
		

		/// <summary>
		/// Safely reverts the exception handler and exits the application
		/// </summary>
		private static void ExitApplication()
		{
				// Both handlers are detached first so that an exception raised during shutdown
				// does not enter the dump and message path again.
				Application.ThreadException -= new ThreadExceptionEventHandler(Application_ThreadException);
				AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

			Environment.Exit(1);
		}
		#endregion
	}
}
