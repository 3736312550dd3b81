/*
 * Writes leveled log lines to a dated text file, filtering by a numeric level fixed at
 * construction. Each public log method checks the level and calls UpdateSW to open or roll over
 * the writer. It then writes a line prefixed by Header and calls FlushAndClose. If the file cannot
 * be opened, sw stays null and the line is dropped without an error.
 */
using System;
using System.Configuration;
using System.IO;

using Obderen.Contracts;

namespace Obderen.Base
{
	public class Logger : ILog
	{
		private StreamWriter sw;
		private bool close;

		//0 error
		//1 warning
		//2 info
		//3 debug
		private string type = "", filename = "", path = "";
		private DateTime opened = DateTime.Now;

		private int level = 3; //default debug

		/// <summary>
		/// Uses the given level string; the LogPath app setting applies only when path is blank.
		/// </summary>
		public Logger(string type, string level, string filename = null, string path = null, bool close = true)
		{
			if (string.IsNullOrWhiteSpace(path))
				path = ConfigurationManager.AppSettings["LogPath"];

			Init(type, level, filename, path, close);
		}


		/// <summary>
		/// The level comes from the LogLevel app setting, falling back to ERROR when that setting
		/// is missing or empty.
		/// </summary>
		public Logger(string type, string filename = null, string path = null, bool close = true)
		{
			string loglevel = ConfigurationManager.AppSettings["LogLevel"];
			if (loglevel == null || loglevel == "")
				loglevel = "ERROR";

			if (string.IsNullOrWhiteSpace(path))
				path = ConfigurationManager.AppSettings["LogPath"];

			Init(type, loglevel, filename, path, close);
		}

		private void Init(string type, string level, string filename, string path, bool close)
		{
			this.type = type;
			this.filename = filename;
			this.path = path;
			this.close = close;


			// Matching ignores case; any other string, such as "TRACE", gives level 0, so only
			// errors are written.
			level = level.ToUpper();
			if (level == "INFO")
				this.level = 2;
			else if (level == "DEBUG")
				this.level = 3;
			else if (level == "WARNING")
				this.level = 1;
			else
				this.level = 0;
		}


		private void UpdateSW()
		{
			// Reopens when the day of month differs from the one at opening, so a long-lived
			// logger starts a new dated file after midnight.
			if ((sw == null) || (opened.Day != DateTime.Now.Day))
			{
				if (sw != null)
				{
					sw.Close();
					sw = null;
				}
				opened = DateTime.Now;

				try
				{
					if (string.IsNullOrWhiteSpace(path))
						path = @".\logs";

					if (string.IsNullOrWhiteSpace(filename))
						filename = "ss";

					if (!Directory.Exists(path))
						Directory.CreateDirectory(path);

					// The name is path\yyyy-MM-dd_filename.log, with the defaults .\logs and ss
					// filled in above.
					string fn = $"{path}\\{opened.ToString("yyyy-MM-dd")}_{filename}.log";
					if (File.Exists(fn))
					{
						try
						{
							sw = File.AppendText(fn);
						}
						catch
						{
							// If appending fails, for example because the file is held elsewhere,
							// a second file with hours, minutes and seconds in its name is created
							// instead.
							fn = $"{path}\\{opened.ToString("yyyy-MM-dd-HHmmss")}_{filename}.log";
							sw = File.CreateText(fn);
						}
					}
					else
					{
						sw = File.CreateText(fn);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private string Header(int l)
		{
			string msgType = "ERROR";
			if (l == 1)
				msgType = "WARNING";
			else if (l == 2)
				msgType = "INFO";
			else if (l == 3)
				msgType = "DEBUG";

			// Milliseconds are left-padded, so 45 ms prints as ".045"; fields are split by '|' and
			// tabs.
			return DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString().PadLeft(3, '0') + "|" + msgType + "\t|" + type + "\t|";
		}

		public StreamWriter GetStream()
		{
			UpdateSW();
			return sw;
		}

		public void Error(string msg, Exception exc)
		{
			UpdateSW();
			if (sw == null)
				return;
			sw.WriteLine(Header(0) + msg + exc.ToString() + exc.StackTrace);
			FlushAndClose();
		}

		public void Error(string msg)
		{
			UpdateSW();
			if (sw == null)
				return;
			sw.WriteLine(Header(0) + msg);
			FlushAndClose();
		}

		public void Warning(string msg)
		{
			if (level < 1)
				return;
			UpdateSW();
			if (sw == null)
				return;
			sw.WriteLine(Header(1) + msg);
			FlushAndClose();
		}

		public void Warning(string msg, Exception exc)
		{
			if (level < 1)
				return;
			UpdateSW();
			if (sw == null)
				return;
			sw.WriteLine(Header(1) + msg + exc.ToString() + exc.StackTrace);
			FlushAndClose();
		}
		public void Info(string msg)
		{
			if (level < 2)
				return;
			UpdateSW();
			if (sw == null)
				return;
			sw.WriteLine(Header(2) + msg);
			FlushAndClose();
		}


		public void Debug(string msg)
		{
			if (level < 3)
				return;
			UpdateSW();
			if (sw == null)
				return;
			sw.WriteLine(Header(3) + msg);
			FlushAndClose();
		}

		/// <summary>
		/// With close set, nulling sw makes the next UpdateSW reopen the file in append mode for
		/// every line.
		/// </summary>
		private void FlushAndClose()
		{
			sw.Flush();
			if (close)
			{
				sw.Close();
				sw = null;
			}
		}
	}
}
