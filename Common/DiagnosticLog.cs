/*
 * Writes nested, timestamped trace lines to a per-weekday log file shared by all threads. A static
 * counter tracks the open log scopes. Lock opens the file when the count is zero and writes an
 * entry line marked '->'. Unlock writes an exit line marked '<-' and closes the file when the
 * count returns to zero. Each instance wraps one scope: the constructor enters it and Dispose
 * leaves it, so instances fit a using block.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Common
{
	public class DiagnosticLog : IDisposable
	{
		#region Attributes

		private string m_Message;
		private static object m_SyncObject = new object();
		private static FileStream m_LogFile;
		private static StreamWriter m_TextWriter;
		/// <summary>
		/// Number of open scopes across all threads; it also sets the indentation at two spaces per
		/// level.
		/// </summary>
		private static int m_LogFileLocks;

		#endregion

		#region Static methods
		
		public static void LogLine(string message)
		{
			Lock(message);
			Unlock(null);
		}
		
		
		/// <summary>
		/// ex must not be null, since its Message is read.
		/// </summary>
		public static void LogLine(string message, Exception ex)
		{
			Lock(null);
			LogLine(string.Format("{0} {1}", message, ex.Message), "  ");
			Unlock(null);
		}
		
		
		private static void LogLine(string message, string direction)
		{
			if (string.IsNullOrEmpty(message) == false)
			{
				// The writer is shared by all threads; Lock calls this while it holds the monitor already.
				lock (m_SyncObject)
				{
					// Columns: timestamp, thread ID padded to five characters, indentation, direction
					// marker, then the message.
					m_TextWriter.WriteLine(string.Format("{0:dd.MM.yyyy HH:mm:ss.ffff} {1,5} {2} {4,2} {3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, new string(' ', 2*m_LogFileLocks), message, direction));
					m_TextWriter.Flush();
				}
			}
		}
		
		
		private static void Lock(string message)
		{
			Monitor.Enter(m_SyncObject);
			
			try
			{
				if (m_LogFileLocks == 0)
				{
					string logFilePath = Path.Combine(Path.GetDirectoryName(Application.CommonAppDataPath), "LogFiles");
					Directory.CreateDirectory(logFilePath);
					// One file per weekday name, for example Log-Monday.log.
					logFilePath = Path.Combine(logFilePath, string.Format("Log-{0:dddd}.log", DateTime.Now));

					FileMode fileMode;
					if (File.Exists(logFilePath) == true)
					{
						DateTime lastLogDate = File.GetLastWriteTime(logFilePath);
						// A file last written on another day comes from an earlier week and is
						// overwritten; a file written today is appended to.
						if (lastLogDate.DayOfYear == DateTime.Now.DayOfYear)
						{
							fileMode = FileMode.Append;
						}
						else
						{
							fileMode = FileMode.Create;
						}
					}
					else
					{
						fileMode = FileMode.Create;
					}
					
					m_LogFile = new FileStream(logFilePath, fileMode, FileAccess.Write);
					m_TextWriter = new StreamWriter(m_LogFile);
				}
				
				// A null or empty message writes nothing but still opens a scope.
				LogLine(message, "->");
				m_LogFileLocks++;
			}
			finally
			{
				Monitor.Exit(m_SyncObject);
			}
		}
		
		
		private static void Unlock(string message)
		{
			Monitor.Enter(m_SyncObject);
			try
			{
				m_LogFileLocks--;
				if (string.IsNullOrEmpty(message) == false)
				{
					m_TextWriter.WriteLine(string.Format("{0:dd.MM.yyyy HH:mm:ss.ffff} {1,5} {2} <- {3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, new string(' ', 2*m_LogFileLocks), message));
					m_TextWriter.Flush();
				}
				if (m_LogFileLocks == 0)
				{
					m_TextWriter.Dispose();
					m_LogFile.Dispose();
				}
			}
			finally
			{
				Monitor.Exit(m_SyncObject);
			}
		}

		#endregion
		
		#region Construction
		
		public DiagnosticLog(string message)
		{
			m_Message = message;
			Lock(m_Message);
		}
		
		#endregion
		
		#region Methods
		public void Dispose()
		{
			Unlock(m_Message);
		}
		
		
		public void Log(Exception ex)
		{
			Log(ex.Message);
		}


		/// <summary>
		/// Writes through the file opened by the constructor, so call it only before Dispose.
		/// </summary>
		public void Log(string message)
		{
			LogLine(string.Format("{0} {1}", m_Message, message), "  ");
		}
		#endregion
	
	}
}
