using System;
using System.Globalization;
using System.IO;

namespace ElraVia
{
	/// <summary>
	/// Appends timestamped lines to Config.LogFile. When the log grows past MaxLogSize it becomes
	/// Config.LogFilePrevious and a new log is started.
	/// </summary>
	public static class Logger
	{
		const long MaxLogSize = 1024 * 1024;
		static readonly object sync = new object();

		public static void CreateLog(string message)
		{
			lock (sync)
			{
				try
				{
					var logFile = Config.LogFile;
					if (File.Exists(logFile) && new FileInfo(logFile).Length > MaxLogSize)
					{
						File.Delete(Config.LogFilePrevious);
						File.Move(logFile, Config.LogFilePrevious);
					}

					File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message + Environment.NewLine);
				}
				catch (IOException)
				{
					// A line that cannot be written is lost; logging never breaks the caller.
				}
			}
		}

		public static void CreateLog(Exception ex)
		{
			CreateLog(ex.ToString());
		}
	}
}
