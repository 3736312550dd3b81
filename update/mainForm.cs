/*
 * Downloads and installs a program update from an HTTP update server, or unpacks a
 * password-protected ZIP archive that the user picks. On load, StartDownload runs
 * BackgroundWorker1_DoWork on a worker thread, and the worker then works through these steps in
 * order: it empties the temp folder; CheckVersion runs a licence check and turns the server's
 * version list and per-version file lists into filesToDownload; sizes are measured and every file
 * is downloaded into the temp folder; the install folder is backed up; FinishUpdateByCopy copies,
 * appends or deletes files in place. filesToDownload is shared state that each step reads and
 * rewrites entry by entry, while ProcessFaulty and _downloadSuccessfull report the outcome.
 * Methods that touch controls marshal themselves onto the UI thread through Invoke. When
 * constructed with fromSimpleShop, completion dialogs are skipped and the UI thread waits for the
 * worker.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace update
{
	[DesignerGenerated]
	public class mainForm : Form
	{
		/// <summary>
		/// Delegate types passed to Control.Invoke so that worker-thread code can run the matching
		/// UI method on the form's thread.
		/// </summary>
		public delegate void ChangeTextsSafe(string fileName, long length, long position, int percent, double speed);

		public delegate void ChangeTotalProgressSafe(object progress, object total);

		public delegate void DownloadCompleteSafe(bool cancelled);

		public delegate void EmptySafe();

		private delegate void InvokeSub(bool updateDatabase);

		public delegate void ShowRTFBoxSafe(string text);

		/// <summary>
		/// One entry per server-relative path. filename is the path with forward slashes, version
		/// is the numeric version segment used in its URL, and delete and download are set as
		/// opposites by CheckVersion. The struct is a value type, so every change is made on a copy
		/// that must be written back into filesToDownload.
		/// </summary>
		private struct fileDownloadStructure
		{
			public string version;

			public string filename;

			public string localFileName;

			public string shortFileName;

			public string tempFileName;

			public bool delete;

			public bool download;

			public ulong filelength;
		}

		/// <summary>
		/// The plain and SQL roots hold the same URL, so the SQL switch in CheckVersion changes
		/// which radio button is checked but not the server.
		/// </summary>
		private const string httpRootPath1 = "https://updates.example/posodobitev/";

		private const string httpRootPath1Sql = "https://updates.example/posodobitev/";

		private const string httpVersionFile = "/v.txt";

		private const string httpLicenceFile = "/l.txt";

		private const string httpLanguageFile = "/j.txt";

		private const string httpLicenceFileCommon = "/s.txt";

		/// <summary>
		/// Appended after root + "/" + version, e.g. version "123" gives .../123 followed by this
		/// name, to fetch the '|'-separated file list for that version.
		/// </summary>
		private const string httpFileList = "/prenos.txt";

		private const string httpUpgradeText = "/prenos_opis.rtf";

		/// <summary>
		/// True when started with fromSimpleShop. It suppresses UI text updates, turns
		/// DownloadComplete into a fault flag, and stops the worker before files are copied into
		/// place.
		/// </summary>
		private bool StartFromSimpleShop;

		private CultureInfo culture;

		private string startupPath;

		private string httpRootPath;

		private string httpRootPathSql;

		/// <summary>
		/// Counts TimerTimeout ticks since the last network call started. Each read or request
		/// resets it to 0, so only a single stalled call can reach the limit.
		/// </summary>
		private int timeoutCount;

		private bool offLineUpdate;

		/// <summary>
		/// Maps each raw version string from the server (suffixes included) to its RTF release
		/// notes. It feeds the version combo box and ShowRTFBox.
		/// </summary>
		private Dictionary<string, string> versionRTF;

		private const string zipPassword = "<zip-password>";

		private int updateTime;

		/// <summary>
		/// Created empty in the constructor and filled by CheckVersion. The size check sets the
		/// local, short and temp names and lengths, the download step clears download for skipped
		/// types, and FinishUpdateByCopy applies the result.
		/// </summary>
		private List<fileDownloadStructure> filesToDownload;

		/// <summary>
		/// Set when a step fails after already showing its own message. InitializeDownloads and the
		/// StartDownload wait loop test it, and DoWork clears it at start.
		/// </summary>
		private bool ProcessFaulty;

		private bool UpdateMustActivateAgain;

		/// <summary>
		/// Lies inside TempPath, which is why the temp cleanup skips it and the backup copy
		/// excludes TempPath.
		/// </summary>
		private string BackupPath;

		private string TempPath;

		private string DodatkiPath;

		private string KopijaPath;

		private string logsPath;

		private string PriponkaPath;

		/// <summary>
		/// Static so it can be read after the form is gone. It becomes true only when the worker
		/// finishes in fromSimpleShop mode.
		/// </summary>
		private static bool _downloadSuccessfull;

		/// <summary>
		/// Retry counters that persist across the recursive retries of the size and download steps.
		/// Each allows 10 retries in total; the 11th failure is rethrown.
		/// </summary>
		private int totalDownloadFilesCheckPresenceRetryCount;

		private int totalDownloadFilesContentRetryCount;

		private IContainer components;

		[AccessedThroughProperty("BackgroundWorker1")]
		private BackgroundWorker _BackgroundWorker1;

		[AccessedThroughProperty("LinkLabel1")]
		private LinkLabel _LinkLabel1;

		[AccessedThroughProperty("TimerTimeout")]
		private System.Windows.Forms.Timer _TimerTimeout;

		[AccessedThroughProperty("ComboBoxVersion")]
		private ComboBox _ComboBoxVersion;

		[AccessedThroughProperty("Timer1")]
		private System.Windows.Forms.Timer _Timer1;

		public static bool DownloadSuccessfull => _downloadSuccessfull;

		[field: AccessedThroughProperty("Label2")]
		internal virtual Label Label2 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("Label3")]
		internal virtual Label Label3 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("ProgressBar1")]
		internal virtual ProgressBar ProgressBar1 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		/// <summary>
		/// The setter detaches the handler from the old component and attaches it to the new one,
		/// so the assignment in InitializeComponent is what wires the event. The other
		/// handler-backed properties below follow the same pattern.
		/// </summary>
		internal virtual BackgroundWorker BackgroundWorker1
		{
			get
			{
				return _BackgroundWorker1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				DoWorkEventHandler handler = BackgroundWorker1_DoWork;
				if (_BackgroundWorker1 != null)
				{
					_BackgroundWorker1.DoWork -= handler;
				}
				_BackgroundWorker1 = value;
				if (_BackgroundWorker1 != null)
				{
					_BackgroundWorker1.DoWork += handler;
				}
			}
		}

		[field: AccessedThroughProperty("Label4")]
		internal virtual Label Label4 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("Label5")]
		internal virtual Label Label5 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		internal virtual LinkLabel LinkLabel1
		{
			get
			{
				return _LinkLabel1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				LinkLabelLinkClickedEventHandler handler = LinkLabel1_LinkClicked;
				if (_LinkLabel1 != null)
				{
					_LinkLabel1.LinkClicked -= handler;
				}
				_LinkLabel1 = value;
				if (_LinkLabel1 != null)
				{
					_LinkLabel1.LinkClicked += handler;
				}
			}
		}

		[field: AccessedThroughProperty("RichTextBoxUpdate")]
		internal virtual RichTextBox RichTextBoxUpdate { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("LabelSkupaj")]
		internal virtual Label LabelSkupaj { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("ProgressBarTotal")]
		internal virtual ProgressBar ProgressBarTotal { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("CheckBoxRunPrivitor")]
		internal virtual CheckBox CheckBoxRunPrivitor { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		internal virtual System.Windows.Forms.Timer TimerTimeout
		{
			get
			{
				return _TimerTimeout;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler handler = TimerTimeout_Tick;
				if (_TimerTimeout != null)
				{
					_TimerTimeout.Tick -= handler;
				}
				_TimerTimeout = value;
				if (_TimerTimeout != null)
				{
					_TimerTimeout.Tick += handler;
				}
			}
		}

		internal virtual ComboBox ComboBoxVersion
		{
			get
			{
				return _ComboBoxVersion;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler handler = ComboBoxVersion_SelectedIndexChanged;
				if (_ComboBoxVersion != null)
				{
					_ComboBoxVersion.SelectedIndexChanged -= handler;
				}
				_ComboBoxVersion = value;
				if (_ComboBoxVersion != null)
				{
					_ComboBoxVersion.SelectedIndexChanged += handler;
				}
			}
		}

		[field: AccessedThroughProperty("rbServer2")]
		internal virtual RadioButton rbServer2 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("rbServer1")]
		internal virtual RadioButton rbServer1 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("rbServer1sql")]
		internal virtual RadioButton rbServer1sql { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("rbServer2sql")]
		internal virtual RadioButton rbServer2sql { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("ToolTip1")]
		internal virtual ToolTip ToolTip1 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		internal virtual System.Windows.Forms.Timer Timer1
		{
			get
			{
				return _Timer1;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				EventHandler handler = Timer1_Tick;
				if (_Timer1 != null)
				{
					_Timer1.Tick -= handler;
				}
				_Timer1 = value;
				if (_Timer1 != null)
				{
					_Timer1.Tick += handler;
				}
			}
		}

		[field: AccessedThroughProperty("Label1")]
		internal virtual Label Label1 { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		[field: AccessedThroughProperty("lDatabaseUpgradeDetected")]
		internal virtual Label lDatabaseUpgradeDetected { get; [MethodImpl(MethodImplOptions.Synchronized)] set; }

		/// <summary>
		/// Ends the run. In fromSimpleShop mode it only sets ProcessFaulty, which ends
		/// StartDownload's wait loop. Otherwise it re-enters on the UI thread, shows the outcome,
		/// optionally starts the program and closes the form.
		/// </summary>
		public void DownloadComplete(bool cancelled)
		{
			if (StartFromSimpleShop)
			{
				ProcessFaulty = true;
				return;
			}
			if (InvokeRequired)
			{
				DownloadCompleteSafe method = DownloadComplete;
				// Invoke blocks the worker until the UI thread has shown the message and closed
				// the form.
				Invoke(method, cancelled);
				return;
			}
			if (cancelled)
			{
				Label4.Text = "Prekinjeno";
			}
			else
			{
				// Starts the executable found directly in the install folder only on success, and
				// only if the checkbox (checked by default) is still ticked.
				if (CheckBoxRunPrivitor.Checked)
				{
					Process.Start(startupPath + "\\QuaveLia.exe");
				}
				Label4.Text = "Prenos uspešen";
				MessageBox.Show("Uspešno prenešeno!", "Obderen posodobitev", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			Close();
		}

		/// <summary>
		/// Refreshes the per-file labels and progress bar. The download loop calls it through
		/// Invoke, so it runs on the UI thread. Sizes are bytes shown as KB rounded to two places,
		/// e.g. length 1536 shows "1.5 KB".
		/// </summary>
		public void ChangeTexts(string fileName, long length, long position, int percent, double speed)
		{
			Text = "Obderen posodobitev";
			Label3.Text = "Velikost datoteke: " + Conversions.ToString(Math.Round(length / 1024.0, 2)) + " KB";
			Label5.Text = "Prenašanje: " + fileName;
			Label4.Text = "Prenešeno " + Conversions.ToString(Math.Round(position / 1024.0, 2)) + " KB od skupaj " + Conversions.ToString(Math.Round(length / 1024.0, 2)) + " KB (" + percent + "%)";
			// -1 is the value DownloadFilesContent passes until it has timed its first five
			// blocks.
			if (speed == -1.0)
			{
				Label2.Text = "Hitrost: izračunavanje...";
			}
			else
			{
				Label2.Text = "Hitrost: " + Conversions.ToString(Math.Round(speed / 1024.0, 2)) + " KB/s";
			}
			ProgressBar1.Value = percent;
			LabelSkupaj.Text = "Skupen prenos";
			CheckBoxRunPrivitor.Text = "Po končani posodobitvi samodejno odpri Obderen";
			LinkLabel1.Text = "O posodabljanju...";
		}

		/// <summary>
		/// Worker body. Each step that fails shows the generic error and calls
		/// DownloadComplete(true) before returning, so later steps never run on a partial result.
		/// The backup step is the exception: a failure there only warns.
		/// </summary>
		private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			// The UI culture is per thread, so the worker must set the culture passed from
			// StartDownload itself.
			if (e.Argument != null)
			{
				Thread.CurrentThread.CurrentUICulture = (CultureInfo)e.Argument;
			}
			_downloadSuccessfull = false;
			ProcessFaulty = false;
			try
			{
				// An existing temp folder is emptied rather than deleted, keeping its backup
				// subfolder. A missing one is created segment by segment.
				if (Directory.Exists(TempPath))
				{
					DeleteTempFolder(TempPath);
				}
				else
				{
					CreateFolder(TempPath);
				}
			}
			catch (Exception)
			{
				ShowErrorMessage();
				DownloadComplete(cancelled: true);
				return;
			}
			try
			{
				if (!InitializeDownloads())
				{
					ProcessFaulty = true;
					DownloadComplete(cancelled: true);
					return;
				}
				if (filesToDownload == null)
				{
					DownloadComplete(cancelled: true);
					return;
				}
			}
			catch (Exception)
			{
				ShowErrorMessage();
				DownloadComplete(cancelled: true);
				return;
			}
			try
			{
				ulong TotalFileLength = 0uL;
				// The size check returns true or throws, so in practice this throws only when the
				// download step returns false after a cancellation.
				if (DownloadFilesCheckPresence(ref TotalFileLength) && !DownloadFilesContent(TotalFileLength))
				{
					throw new Exception();
				}
			}
			catch (Exception)
			{
				ShowErrorMessage();
				DownloadComplete(cancelled: true);
				return;
			}
			// Any exception while setting these labels from the worker thread is ignored so that
			// the update still proceeds.
			if (!StartFromSimpleShop)
			{
				try
				{
					Label5.Text = "Poteka ustvarjanje varnostne kopije in posodobitev Obderen programa";
					Label3.Text = "";
					Label2.Text = "";
					Label4.Text = "Prenešeno 100%";
				}
				catch (Exception)
				{
				}
			}
			// Recreated here because the cleanup and download steps do not guarantee that these
			// folders exist.
			if (!Directory.Exists(TempPath))
			{
				Directory.CreateDirectory(TempPath);
			}
			if (!Directory.Exists(BackupPath))
			{
				Directory.CreateDirectory(BackupPath);
			}
			try
			{
				// The old backup is cleared first so that it holds only the current install. The
				// copy leaves out temp, logs and the other excluded folders.
				DeleteBackupFolder(BackupPath);
				CopyFolderWithSubsWithoutTempPath(startupPath, BackupPath);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + "\r\n\r\nPosodobitev se bo nadaljevala brez izdelane varnostne kopije.", "Napaka pri izdelavi varnostne kopije", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			// In fromSimpleShop mode the downloaded files stay in the temp folder; only the
			// success flag is set for the waiting UI thread.
			if (!StartFromSimpleShop)
			{
				FinishUpdateByCopy();
			}
			else
			{
				_downloadSuccessfull = true;
			}
		}

		/// <summary>
		/// First pass over filesToDownload. It fills in the derived names for every entry and, for
		/// entries to download, requests the file to read its ContentLength, summing the lengths
		/// into TotalFileLength. The body is never read here; the stream is closed right away.
		/// </summary>
		private bool DownloadFilesCheckPresence(ref ulong TotalFileLength, int startFileIndex = 0)
		{
			checked
			{
				bool result;
				int i = 0;
				try
				{
					int downloadCount = 0;
					int lastIndex = filesToDownload.Count - 1;
					i = startFileIndex;
					while (i <= lastIndex)
					{
						fileDownloadStructure fileDownloadStructure = filesToDownload[i];
						// Example: filename "/sub/a.dll" gives localFileName startupPath +
						// "\sub\a.dll" and shortFileName "a.dll". The tempFileName gets the count
						// of earlier downloads as a suffix, e.g. "a.dll2".
						fileDownloadStructure.localFileName = startupPath + fileDownloadStructure.filename.Replace("/", "\\");
						fileDownloadStructure.shortFileName = fileDownloadStructure.filename.Substring(fileDownloadStructure.filename.LastIndexOf("/") + 1);
						// The numeric suffix keeps temp files distinct when the same short name
						// appears several times, such as the DBUPDATE.TXT entries that
						// CheckVersion adds once per version.
						fileDownloadStructure.tempFileName = TempPath + "\\" + fileDownloadStructure.shortFileName + downloadCount;
						if (fileDownloadStructure.download)
						{
							timeoutCount = 0;
							TimerTimeout.Start();
							HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(httpRootPath + "/" + fileDownloadStructure.version + fileDownloadStructure.filename);
							httpWebRequest.Timeout = 6000;
							HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
							TimerTimeout.Stop();
							// This cast is checked, so an unknown length (-1) raises
							// OverflowException. That is not a WebException, so it escapes to the
							// catch in DoWork.
							fileDownloadStructure.filelength = checked((ulong)httpWebResponse.ContentLength);
							TotalFileLength += fileDownloadStructure.filelength;
							downloadCount++;
							httpWebResponse.GetResponseStream().Close();
						}
						else
						{
							fileDownloadStructure.filelength = 0uL;
						}
						filesToDownload[i] = fileDownloadStructure;
						i++;
					}
					if (!StartFromSimpleShop)
					{
						UpdateProgressBar(0uL, TotalFileLength);
					}
					result = true;
				}
				catch (WebException ex)
				{
					// After a network error the user is warned and the pass resumes at the failing
					// index i. TotalFileLength already holds the sizes of the entries before it,
					// since it is passed by ref.
					TimerTimeout.Stop();
					totalDownloadFilesCheckPresenceRetryCount++;
					if (totalDownloadFilesCheckPresenceRetryCount > 10)
					{
						throw new WebException(ex.ToString());
					}
					MessageBox.Show("Napaka pri posodabljanju. Preverite vašo povezavo z omrežjem.", "Opozorilo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					result = DownloadFilesCheckPresence(ref TotalFileLength, i);
				}
				return result;
			}
		}

		/// <summary>
		/// Second pass, which streams every entry still marked for download into its temp file in
		/// 4096-byte blocks. It returns false only on cancellation. Network errors resume at the
		/// failing index, so that file is downloaded again from the start.
		/// </summary>
		private bool DownloadFilesContent(ulong TotalFileLength, int startFileIndex = 0)
		{
			bool result;
			ulong downloadedBytes = 0uL;
			Stopwatch stopwatch = new Stopwatch();
			checked
			{
				int i = 0;
				HttpWebResponse httpWebResponse = null;
				try
				{
					int fileNumber = startFileIndex;
					int lastIndex = filesToDownload.Count - 1;
					i = startFileIndex;
					while (i <= lastIndex)
					{
						fileNumber++;
						fileDownloadStructure fileDownloadStructure = filesToDownload[i];
						if (fileDownloadStructure.download)
						{
							// .CHM and RESOURCES.DLL files are not downloaded. Clearing download
							// also makes FinishUpdateByCopy skip them.
							if (fileDownloadStructure.shortFileName.ToUpper().EndsWith(".CHM"))
							{
								fileDownloadStructure.download = false;
								// Writing the copy back at index i keeps the list order that the
								// retry index relies on.
								filesToDownload.RemoveAt(i);
								filesToDownload.Insert(i, fileDownloadStructure);
								i++;
								continue;
							}
							if (fileDownloadStructure.shortFileName.ToUpper().EndsWith("RESOURCES.DLL"))
							{
								fileDownloadStructure.download = false;
								filesToDownload.RemoveAt(i);
								filesToDownload.Insert(i, fileDownloadStructure);
								i++;
								continue;
							}
							HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(httpRootPath + "/" + fileDownloadStructure.version + fileDownloadStructure.filename);
							// There is no request timeout here; TimerTimeout_Tick acts as the
							// watchdog instead.
							httpWebRequest.Timeout = -1;
							timeoutCount = 0;
							TimerTimeout.Start();
							httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
							TimerTimeout.Stop();
							long contentLength = httpWebResponse.ContentLength;
							if (!StartFromSimpleShop)
							{
								Invoke(new ChangeTextsSafe(ChangeTexts), "(" + fileNumber + "/" + filesToDownload.Count + ") " + fileDownloadStructure.shortFileName, contentLength, 0L, 0, 0);
							}
							// Creates the target's folder chain under the install folder before
							// writing, e.g. "/sub/x/a.dll" ensures startupPath\sub and
							// startupPath\sub\x exist. A file at the root has an empty prefix and
							// creates nothing.
							string folder = startupPath;
							foreach (string folderName in fileDownloadStructure.filename.Substring(0, fileDownloadStructure.filename.LastIndexOf("/")).Split('/'))
							{
								if (folderName != "")
								{
									folder = folder + "\\" + folderName;
									if (!Directory.Exists(folder))
									{
										Directory.CreateDirectory(folder);
									}
								}
							}
							using (FileStream fileStream = new FileStream(fileDownloadStructure.tempFileName, FileMode.Create))
							{
								long fileBytesRead = 0L;
								double speed = -1.0;
								int blockCount = 0;
								while (true)
								{
									// CancelAsync from TimerTimeout_Tick surfaces here, between
									// blocks, and abandons the partial temp file.
									if (BackgroundWorker1.CancellationPending)
									{
										return false;
									}
									stopwatch.Start();
									byte[] buffer = new byte[4096];
									timeoutCount = 0;
									TimerTimeout.Start();
									int bytesRead = httpWebResponse.GetResponseStream().Read(buffer, 0, 4096);
									TimerTimeout.Stop();
									fileBytesRead += bytesRead;
									downloadedBytes += (ulong)bytesRead;
									// Example: 2048 of 8192 bytes read gives 25. The progress call
									// happens before the end-of-stream check, so the final 100% is
									// shown on the zero-length read.
									short percent = (short)Math.Round(fileBytesRead * 100.0 / contentLength);
									if (!StartFromSimpleShop)
									{
										Invoke(new ChangeTextsSafe(ChangeTexts), "(" + fileNumber + "/" + filesToDownload.Count + ") " + fileDownloadStructure.shortFileName, contentLength, fileBytesRead, percent, speed);
									}
									// downloadedBytes is kept no larger than TotalFileLength.
									if (downloadedBytes > TotalFileLength)
									{
										downloadedBytes = TotalFileLength;
									}
									if (bytesRead == 0)
									{
										break;
									}
									fileStream.Write(buffer, 0, bytesRead);
									stopwatch.Stop();
									blockCount++;
									// Every 5 blocks the speed is measured as 5 × 4096 = 20480
									// bytes over the elapsed time, e.g. 400 ms gives 51200 B/s,
									// shown as 50 KB/s. The stopwatch includes the network reads
									// and the disk writes.
									if (blockCount >= 5)
									{
										if (stopwatch.ElapsedMilliseconds != 0L)
										{
											speed = 20480.0 / (stopwatch.ElapsedMilliseconds / 1000.0);
										}
										stopwatch.Reset();
										blockCount = 0;
									}
								}
								httpWebResponse.GetResponseStream().Close();
							}
						}
						filesToDownload[i] = fileDownloadStructure;
						if (!StartFromSimpleShop)
						{
							// The total bar counts files, not bytes, replacing the byte-based
							// maximum set by the size pass. Example: after entry 3 of 10 it shows
							// 3/10.
							UpdateProgressBar(Convert.ToUInt64(i + 1), Convert.ToUInt64(filesToDownload.Count));
						}
						i++;
					}
					result = true;
				}
				catch (WebException ex)
				{
					// The response is closed so that the retry's new request does not hold the old
					// connection open.
					TimerTimeout.Stop();
					if (httpWebResponse != null)
					{
						httpWebResponse.Close();
					}
					totalDownloadFilesContentRetryCount++;
					if (totalDownloadFilesContentRetryCount > 10)
					{
						throw new WebException(ex.ToString());
					}
					MessageBox.Show("Napaka pri posodabljanju. Preverite vašo povezavo z omrežjem." + Environment.NewLine + "Število poskusov: " + totalDownloadFilesContentRetryCount + " / 10", "Opozorilo", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					result = DownloadFilesContent(TotalFileLength, i);
				}
				return result;
			}
		}

		/// <summary>
		/// Applies filesToDownload in list order. Entries marked delete are removed, or renamed to
		/// .bak if deletion fails. Downloaded entries are copied over their targets, and
		/// DBUPDATE.TXT is appended instead. Any uncaught failure reports the error and cancels the
		/// run.
		/// </summary>
		public bool FinishUpdateByCopy()
		{
			bool result;
			try
			{
				if (!StartFromSimpleShop)
				{
					// The loop repeats until no matching process remains. Cancel aborts the run
					// before any file is changed.
					while (IsSimpleShopRunning())
					{
						if (Interaction.MsgBox("Pred nadaljevanjem prosim zaprite program Obderen.", MsgBoxStyle.OkCancel, "Obderen posodobitev") == MsgBoxResult.Cancel)
						{
							MessageBox.Show("Posodabljanje prekinjeno.", "Obderen posodobitev", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							ShowErrorMessage();
							DownloadComplete(cancelled: true);
							return false;
						}
					}
				}
				int i = 0;
				checked
				{
					int lastIndex = filesToDownload.Count - 1;
					while (i <= lastIndex)
					{
						fileDownloadStructure fileDownloadStructure = filesToDownload[i];
						if (fileDownloadStructure.delete)
						{
							try
							{
								// If the file cannot be deleted (e.g. it is locked), it is renamed
								// to .bak; if that also fails, the file is left as it is.
								File.Delete(fileDownloadStructure.localFileName);
							}
							catch (Exception)
							{
								try
								{
									File.Move(fileDownloadStructure.localFileName, fileDownloadStructure.localFileName + ".bak");
								}
								catch (Exception)
								{
								}
							}
						}
						else if (fileDownloadStructure.download)
						{
							// Appending means the scripts of several versions accumulate in list
							// order in the local file instead of replacing it.
							if (fileDownloadStructure.shortFileName.ToUpper() == "DBUPDATE.TXT")
							{
								string contents = File.ReadAllText(fileDownloadStructure.tempFileName);
								File.AppendAllText(fileDownloadStructure.localFileName, contents);
							}
							else
							{
								// In fromSimpleShop mode the running program may hold its files,
								// so the existing target is first renamed to .bak, clearing the
								// way for the copy.
								if (StartFromSimpleShop)
								{
									try
									{
										File.Move(fileDownloadStructure.localFileName, fileDownloadStructure.localFileName + ".bak");
									}
									catch (Exception)
									{
									}
								}
								File.Copy(fileDownloadStructure.tempFileName, fileDownloadStructure.localFileName, overwrite: true);
							}
							// Temp files are removed only after a successful copy or append, so a
							// failure leaves them for inspection.
							File.Delete(fileDownloadStructure.tempFileName);
						}
						i++;
					}
					if (!StartFromSimpleShop)
					{
						DownloadComplete(cancelled: false);
					}
					return true;
				}
			}
			catch (Exception)
			{
				ShowErrorMessage();
				DownloadComplete(cancelled: true);
				result = false;
			}
			return result;
		}

		private void mainForm_Load(object sender, EventArgs e)
		{
			StartDownload();
		}

		private void StartDownload()
		{
			// Starts on the first server every time, including when the timeout dialog restarts
			// the download. CheckVersion may switch to the SQL root later.
			httpRootPath = httpRootPath1;
			rbServer1.Checked = true;
			httpRootPathSql = httpRootPath1Sql;
			rbServer1sql.Checked = false;
			if (culture != null)
			{
				BackgroundWorker1.RunWorkerAsync(culture);
			}
			else
			{
				BackgroundWorker1.RunWorkerAsync();
			}
			if (StartFromSimpleShop)
			{
				// In fromSimpleShop mode the UI thread blocks, polling every 100 ms until the
				// worker stops or a fault or success flag is set, and then closes the form.
				while (BackgroundWorker1.IsBusy & !ProcessFaulty & !_downloadSuccessfull)
				{
					Thread.Sleep(100);
				}
				Close();
			}
		}

		/// <summary>
		/// Offline path: the user picks a ZIP whose entry date is checked, the temp folder is
		/// cleared, the install folder is backed up, and every archive entry is extracted over the
		/// install folder. Unlike the online path, a backup failure here exits the application.
		/// </summary>
		private void StartOffLineUpdate()
		{
			DateTime validUntil = default(DateTime);
			string zipFileName = "";
			if (culture != null)
			{
				Thread.CurrentThread.CurrentUICulture = culture;
			}
			if (!CheckZipFileDate(ref zipFileName, validUntil))
			{
				MessageBox.Show("Vaša licenčna datoteka nima zadostnih pravic. Če želite nadaljevati posodabljanje programa se obrnite na vašega lokalnega prodajalca ali na podporno ekipo programa Obderen.", "Opozorilo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				Application.Exit();
				return;
			}
			try
			{
				if (Directory.Exists(TempPath))
				{
					DeleteTempFolder(TempPath);
				}
				else
				{
					CreateFolder(TempPath);
				}
			}
			catch (Exception)
			{
				ShowErrorMessage();
				DownloadComplete(cancelled: true);
				return;
			}
			if (!Directory.Exists(BackupPath))
			{
				Directory.CreateDirectory(BackupPath);
			}
			try
			{
				DeleteBackupFolder(BackupPath);
				CopyFolderWithSubsWithoutTempPath(startupPath, BackupPath);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				Application.Exit();
				return;
			}
			// The user must close the running program before any file is overwritten; Cancel ends
			// the run.
			while (IsSimpleShopRunning())
			{
				if (Interaction.MsgBox("Pred nadaljevanjem prosim zaprite program Obderen.", MsgBoxStyle.OkCancel, "Obderen posodobitev") == MsgBoxResult.Cancel)
				{
					MessageBox.Show("Posodabljanje prekinjeno.", "Obderen posodobitev", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					ShowErrorMessage();
					DownloadComplete(cancelled: true);
					return;
				}
			}
			try
			{
				// The archive password must be set before the first GetNextEntry so that encrypted
				// entries can be read. Entry names are joined to startupPath as they are.
				using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(zipFileName)))
				{
					zipInputStream.Password = zipPassword;
					ZipEntry nextEntry = zipInputStream.GetNextEntry();
					checked
					{
						while (nextEntry != null)
						{
							if (nextEntry.IsFile)
							{
								if (nextEntry.Name != "")
								{
									string path = startupPath + "\\" + nextEntry.Name;
									// An existing target is deleted before File.Create.
									if (File.Exists(path))
									{
										File.Delete(path);
									}
									using (FileStream fileStream = File.Create(path))
									{
										byte[] buffer = new byte[2049];
										while (true)
										{
											int bytesRead = zipInputStream.Read(buffer, 0, buffer.Length);
											if (bytesRead <= 0)
											{
												break;
											}
											fileStream.Write(buffer, 0, bytesRead);
										}
										fileStream.Close();
									}
								}
							}
							else if (nextEntry.IsDirectory)
							{
								string folder = startupPath + "\\" + nextEntry.Name;
								if (!Directory.Exists(folder))
								{
									Directory.CreateDirectory(folder);
								}
							}
							nextEntry = zipInputStream.GetNextEntry();
						}
					}
					zipInputStream.Close();
				}
				// Success is reported only after every entry has been written; any exception
				// reports failure instead.
				DownloadComplete(cancelled: false);
			}
			catch (Exception)
			{
				ShowErrorMessage();
				DownloadComplete(cancelled: true);
			}
		}

		/// <summary>
		/// Translates CheckVersion's code: 2 means the licence lacks rights, 0 means already up to
		/// date, and 1 continues unless ProcessFaulty was set. It then requires the main program to
		/// be closed, killing it after each OK until none is found.
		/// </summary>
		private bool InitializeDownloads()
		{
			int versionState = CheckVersion();
			if (versionState == 2)
			{
				MessageBox.Show("Vaša licenčna datoteka nima zadostnih pravic. Če želite nadaljevati posodabljanje programa se obrnite na vašega lokalnega prodajalca ali na podporno ekipo programa Obderen.", "Opozorilo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			if (versionState == 0)
			{
				MessageBox.Show("Program je že posodobljen.", "Obderen posodobitev", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			if (ProcessFaulty)
			{
				return false;
			}
			if (!StartFromSimpleShop)
			{
				while (IsSimpleShopRunning())
				{
					if (Interaction.MsgBox("Pred nadaljevanjem prosim zaprite program Obderen.", MsgBoxStyle.OkCancel, "Obderen posodobitev") == MsgBoxResult.Cancel)
					{
						MessageBox.Show("Posodabljanje prekinjeno.", "Obderen posodobitev", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}
					KillSimpleShopApplication();
				}
			}
			return true;
		}

		/// <summary>
		/// Downloads the version's file list and splits it on '|' after removing line breaks, e.g.
		/// "/a.dll|\r\n#/b.dll" gives "/a.dll" and "#/b.dll". An empty or failed download returns
		/// null, which CheckVersion treats as a server error.
		/// </summary>
		private string[] getFileList(string version)
		{
			string[] result = null;
			try
			{
				string fileContent = getFileContent(httpRootPath + "/" + version + httpFileList);
				if (fileContent.Length > 0)
				{
					fileContent = fileContent.Replace("\r", "");
					fileContent = fileContent.Replace("\n", "");
					fileContent = fileContent.Replace("\r\n", "");
					result = fileContent.Split('|');
				}
			}
			catch (Exception)
			{
				ShowErrorMessage();
				ProcessFaulty = true;
			}
			return result;
		}

		/// <summary>
		/// Fetches the version's RTF notes as Windows-1250 text without showing errors. Any failure
		/// yields "".
		/// </summary>
		private string getUpdateTextInfo(string version)
		{
			string result;
			try
			{
				timeoutCount = 0;
				TimerTimeout.Start();
				result = getFileContent(httpRootPath + "/" + version + httpUpgradeText, "win1250", ShowError: false);
				TimerTimeout.Stop();
			}
			catch (Exception)
			{
				TimerTimeout.Stop();
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Case-insensitive substring match on process names, so any process whose name contains
		/// the fixed text counts.
		/// </summary>
		private bool IsSimpleShopRunning()
		{
			checked
			{
				Process[] processes = Process.GetProcesses();
				for (int i = 0; i < processes.Length; i++)
				{
					if (processes[i].ProcessName.ToLower().Contains("obderen"))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Returns 0 (nothing to do), 1 (continue) or 2 (licence refused). For 1 it builds
		/// filesToDownload from the version list. Versions are processed in server order, so a
		/// later version's entry for a path overrides an earlier one's version and action.
		/// Exceptions also return 1 but set ProcessFaulty, which InitializeDownloads checks.
		/// </summary>
		private int CheckVersion()
		{
			checked
			{
				bool updateDatabase = false;
				try
				{
					string contents = File.ReadAllText(startupPath + "\\v.txt");
					// A version file ending in #SQL selects the SQL server root and keeps only the
					// text before '#'.
					if (contents.ToUpper().EndsWith("#SQL"))
					{
						httpRootPath = httpRootPathSql;
						contents = contents.Substring(0, contents.IndexOf("#"));
						rbServer1.Checked = false;
						rbServer2.Checked = false;
						rbServer1sql.Checked = false;
						rbServer2sql.Checked = false;
						if (httpRootPathSql == httpRootPath1Sql)
						{
							rbServer1sql.Checked = true;
						}
						else
						{
							rbServer2sql.Checked = true;
						}
					}
					LanbeNo.Result result2 = CheckForUpdates();
					if (result2 == null)
					{
						return 0;
					}
					// A failed check with an empty error means no update is available. Any error
					// text, such as the DEMO result, means the licence is refused.
					if (!result2.Success)
					{
						if (result2.Error == null || Operators.CompareString(result2.Error, "", TextCompare: false) == 0)
						{
							return 0;
						}
						return 2;
					}
					string[] versions = result2.Versions;
					if (versions != null)
					{
						versionRTF = new Dictionary<string, string>();
						bool lastVersionReached = false;
						foreach (string version in versions)
						{
							if (!lastVersionReached)
							{
								// Conversion.Val takes the leading numeric part, so "123+@"
								// becomes "123". That part serves as the URL segment and the
								// stored version, while the raw string stays the notes key.
								string updateTextInfo = getUpdateTextInfo(Conversions.ToString(Conversion.Val(version)));
								if (updateTextInfo.Length > 0)
								{
									versionRTF.Add(version, updateTextInfo);
								}
								else if (!StartFromSimpleShop)
								{
									HideRTFBox();
								}
								string[] fileList = getFileList(Conversions.ToString(Conversion.Val(version)));
								if (fileList == null)
								{
									throw new Exception("Napaka na posodobitvenem strežniku - /prenos.txt.");
								}
								foreach (string listedFile in fileList)
								{
									bool deleteFile = false;
									string fileName = listedFile;
									// A leading '#' marks the path for deletion rather than
									// download.
									if (fileName.StartsWith("#"))
									{
										fileName = fileName.Substring(1);
										deleteFile = true;
									}
									bool alreadyListed = false;
									// Every path except exactly /DBUPDATE.TXT is merged with an
									// existing entry of the same name. DBUPDATE.TXT is never
									// merged, so each version adds its own entry and its script is
									// appended later.
									if (fileName.ToUpper() != "/DBUPDATE.TXT")
									{
										for (int j = 0; j < filesToDownload.Count; j++)
										{
											fileDownloadStructure fileDownloadStructure = filesToDownload[j];
											if (fileDownloadStructure.filename == fileName)
											{
												alreadyListed = true;
												fileDownloadStructure.version = Conversions.ToString(Conversion.Val(version));
												if (deleteFile)
												{
													fileDownloadStructure.delete = true;
													fileDownloadStructure.download = false;
												}
												else
												{
													fileDownloadStructure.delete = false;
													fileDownloadStructure.download = true;
												}
												filesToDownload[j] = fileDownloadStructure;
											}
										}
									}
									else if (fileName.ToUpper().Contains("DBUPDATE.TXT") || fileName.ToUpper().Contains("DBUPDATESQL.TXT"))
									{
										updateDatabase = true;
									}
									if (!alreadyListed)
									{
										fileDownloadStructure newFile = default(fileDownloadStructure);
										if (deleteFile)
										{
											newFile.download = false;
											newFile.delete = true;
											newFile.version = Conversions.ToString(Conversion.Val(version));
											newFile.filename = fileName;
										}
										else
										{
											newFile.download = true;
											newFile.delete = false;
											newFile.version = Conversions.ToString(Conversion.Val(version));
											newFile.filename = fileName;
										}
										filesToDownload.Add(newFile);
									}
								}
								// A version ending in '@' is the last one processed; the versions
								// after it are skipped.
								if (version.EndsWith("@"))
								{
									lastVersionReached = true;
								}
								// A '+' suffix, or a DBUPDATE.TXT entry, flags that the update
								// includes a database upgrade, which is shown on the form.
								if (version.EndsWith("+") | version.EndsWith("+@"))
								{
									updateDatabase = true;
								}
							}
						}
						if (!StartFromSimpleShop && versionRTF.Count > 0)
						{
							SetComboboxVersion(updateDatabase);
						}
					}
				}
				catch (Exception)
				{
					ShowErrorMessage();
					ProcessFaulty = true;
					return 1;
				}
				return 1;
			}
		}

		/// <summary>
		/// Returns the licence check's Success. A null result or an exception gives false, and an
		/// exception also sets ProcessFaulty.
		/// </summary>
		private bool CheckLicence()
		{
			try
			{
				LanbeNo.Result result2 = CheckForUpdates();
				if (result2 != null)
				{
					return result2.Success;
				}
			}
			catch (Exception projectError)
			{
				ProjectData.SetProjectError(projectError);
				Exception ex = projectError;
				ProcessFaulty = true;
				ProjectData.ClearProjectError();
				return false;
			}
			return false;
		}

		/// <summary>
		/// Formats the installed version, requires the licence library and licence file next to the
		/// program, then loads the library by reflection. From its Licence object it reads the
		/// serial number and licence generation and passes them to the external check. If any
		/// reflected step yields nothing, it returns null, which CheckVersion treats as no update.
		/// </summary>
		private LanbeNo.Result CheckForUpdates()
		{
			checked
			{
				string text = File.ReadAllText(startupPath + "\\v.txt");
				if (text.ToUpper().EndsWith("#SQL"))
				{
					text = text.Substring(0, text.IndexOf("#"));
				}
				if (text.Length == 6)
				{
					text = text.Insert(1, ".");
					text = text.Insert(3, ".");
					text = text.Insert(5, ".");
				}
				else if (text.Length == 7)
				{
					text = text.Insert(1, ".");
					text = text.Insert(3, ".");
					text = text.Insert(6, ".");
				}
				// A missing library or licence file returns a "DEMO" error, which CheckVersion
				// maps to code 2.
				if (!File.Exists(startupPath + "\\Litoolsce.dll"))
				{
					return new LanbeNo.Result
					{
						Error = "DEMO",
						Success = false
					};
				}
				if (!File.Exists(startupPath + "\\obsaren.lic"))
				{
					return new LanbeNo.Result
					{
						Error = "DEMO",
						Success = false
					};
				}
				Type type = Assembly.LoadFile(startupPath + "\\Litoolsce.dll").GetType("Litoolsce.Licence");
				if (type != null)
				{
					object objectValue = RuntimeHelpers.GetObjectValue(Activator.CreateInstance(type));
					MethodInfo method = type.GetMethod("InitLicense");
					if (method != null)
					{
						if (Conversions.ToBoolean(method.Invoke(RuntimeHelpers.GetObjectValue(objectValue), null)))
						{
							PropertyInfo property = type.GetProperty("Current");
							if (property != null)
							{
								object objectValue2 = RuntimeHelpers.GetObjectValue(property.GetValue(RuntimeHelpers.GetObjectValue(objectValue), null));
								Type type2 = objectValue2.GetType();
								// The licence generation defaults to 1. It is taken from
								// LicenceVersion if that property exists, and is 2 when only
								// HiredValidTo exists. Only generation 3 or higher also sends the
								// Gid.
								int num = 1;
								if (type2.GetProperties().FirstOrDefault((PropertyInfo pp) => Operators.CompareString(pp.Name, "LicenceVersion", TextCompare: false) == 0) != null)
								{
									num = Conversions.ToInteger(type2.GetProperty("LicenceVersion").GetValue(RuntimeHelpers.GetObjectValue(objectValue2), null));
								}
								else if (type2.GetProperties().FirstOrDefault((PropertyInfo pp) => Operators.CompareString(pp.Name, "HiredValidTo", TextCompare: false) == 0) != null)
								{
									num = 2;
								}
								string aId = Conversions.ToString(type2.GetProperty("SerialNumber").GetValue(RuntimeHelpers.GetObjectValue(objectValue2), null));
								string gId = null;
								if (num >= 3)
								{
									gId = Conversions.ToString(type2.GetProperty("Gid").GetValue(RuntimeHelpers.GetObjectValue(objectValue2), null));
								}
								return new LanbeNo.Check().Do(text, aId, gId, num, GetApplicationType());
							}
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// 1 for an installation whose version file ends in #SQL (any case), otherwise 0.
		/// </summary>
		private int GetApplicationType()
		{
			string contents = File.ReadAllText(startupPath + "\\v.txt");
			bool flag = false;
			if (contents.ToUpper().EndsWith("#SQL"))
			{
				flag = true;
				contents = contents.Substring(0, contents.IndexOf("#"));
			}
			return flag ? 1 : 0;
		}

		/// <summary>
		/// Reads the whole body into memory and decodes the first ContentLength bytes as ASCII,
		/// UTF-8 or Windows-1250. Any other encoding name returns "0". A missing or zero length
		/// (ContentLength ≤ 0) and any exception return "". With ShowError, an exception also shows
		/// the error and sets ProcessFaulty.
		/// </summary>
		private string getFileContent(string httpFileName, string UseEncoding = "ASCII", bool ShowError = true)
		{
			checked
			{
				try
				{
					HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(httpFileName));
					httpWebRequest.Timeout = 60000;
					timeoutCount = 0;
					TimerTimeout.Start();
					HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
					TimerTimeout.Stop();
					// This cast is checked, so a body longer than int.MaxValue throws and is
					// caught like a network error.
					int contentLength = (int)httpWebResponse.ContentLength;
					if (contentLength > 0)
					{
						byte[] buffer;
						using (MemoryStream memoryStream = new MemoryStream())
						{
							while (true)
							{
								byte[] block = new byte[4096];
								timeoutCount = 0;
								TimerTimeout.Start();
								int bytesRead = httpWebResponse.GetResponseStream().Read(block, 0, 4096);
								TimerTimeout.Stop();
								if (bytesRead == 0)
								{
									break;
								}
								memoryStream.Write(block, 0, bytesRead);
							}
							buffer = memoryStream.ToArray();
							httpWebResponse.GetResponseStream().Close();
						}
						return UseEncoding.Equals("ASCII") ? Encoding.ASCII.GetString(buffer, 0, contentLength) : (UseEncoding.Equals("UTF-8") ? Encoding.UTF8.GetString(buffer, 0, contentLength) : (UseEncoding.Equals("win1250") ? Encoding.GetEncoding(1250).GetString(buffer, 0, contentLength) : "0"));
					}
					httpWebResponse.Close();
				}
				catch (Exception)
				{
					TimerTimeout.Stop();
					if (ShowError)
					{
						ShowErrorMessage();
						ProcessFaulty = true;
					}
				}
				return "";
			}
		}

		private void LinkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MessageBox.Show("Obderen posodobitev v1.0.0.0 (updates.example)\r\n", "Obderen posodobitev", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		private void ShowErrorMessage()
		{
			MessageBox.Show("Pri posodabljanju je prišlo do napake. Možni vzroki:\r\n1) Napaka pri pridobivanju podatkov\r\n2) Napaka pri lokalni povezavi\r\n3) Napaka na posodobitvenem strežniku", "Obderen posodobitev", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Shows the notes for a version key and enlarges the form to fit the box. The key must be
		/// in versionRTF, otherwise the lookup throws.
		/// </summary>
		private void ShowRTFBox(string text)
		{
			if (InvokeRequired)
			{
				Invoke(new ShowRTFBoxSafe(ShowRTFBox), text);
				return;
			}
			RichTextBoxUpdate.Rtf = versionRTF[text];
			RichTextBoxUpdate.Visible = true;
			Height = 312;
		}

		private void HideRTFBox()
		{
			if (InvokeRequired)
			{
				EmptySafe method = HideRTFBox;
				Invoke(method);
			}
			else
			{
				RichTextBoxUpdate.Visible = false;
				// 185 is the height without the notes box; ShowRTFBox restores 312.
				Height = 185;
			}
		}

		/// <summary>
		/// Sets the total progress bar on the UI thread. The Invoke path boxes the values and
		/// converts them back.
		/// </summary>
		private void UpdateProgressBar(ulong progress, ulong total)
		{
			if (InvokeRequired)
			{
				ChangeTotalProgressSafe method = delegate(object a0, object a1)
				{
					UpdateProgressBar(Conversions.ToULong(a0), Conversions.ToULong(a1));
				};
				Invoke(method, progress, total);
			}
			else
			{
				checked
				{
					// The casts are checked, so values over int.MaxValue throw. Maximum is set
					// first so that Value never exceeds it.
					ProgressBarTotal.Maximum = (int)total;
					ProgressBarTotal.Value = (int)progress;
				}
			}
		}

		/// <summary>
		/// Deletes each file separately, ignoring ones that cannot be removed.
		/// </summary>
		private void DeleteFilesInFolder(string folder)
		{
			checked
			{
				string[] files = Directory.GetFiles(folder);
				foreach (string path in files)
				{
					try
					{
						File.Delete(path);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Empties a folder depth-first, deleting files and then subfolders. Any subfolder whose
		/// path contains BackupPath is kept with its contents, so an existing backup survives the
		/// cleanup.
		/// </summary>
		private void DeleteTempFolder(string folder)
		{
			checked
			{
				string[] directories = Directory.GetDirectories(folder);
				foreach (string text in directories)
				{
					if (!text.Contains(BackupPath))
					{
						DeleteTempFolder(text);
						DeleteFilesInFolder(text);
						try
						{
							Directory.Delete(text);
						}
						catch (Exception)
						{
						}
					}
				}
				DeleteFilesInFolder(folder);
			}
		}

		/// <summary>
		/// Same depth-first emptying without exclusions; the folder itself is kept. Failures are
		/// ignored, so leftovers may remain.
		/// </summary>
		private void DeleteBackupFolder(string folder)
		{
			checked
			{
				string[] directories = Directory.GetDirectories(folder);
				foreach (string path in directories)
				{
					DeleteBackupFolder(path);
					DeleteFilesInFolder(path);
					try
					{
						Directory.Delete(path);
					}
					catch (Exception)
					{
					}
				}
				DeleteFilesInFolder(folder);
			}
		}

		/// <summary>
		/// Creates each missing folder of an absolute path in turn. Example: "C:\app\temp" starts
		/// from "C:", skips the drive segment, and ensures "C:\app" and then "C:\app\temp" exist. A
		/// path without a backslash makes Substring throw.
		/// </summary>
		private void CreateFolder(string folder)
		{
			checked
			{
				string text = folder.Substring(0, folder.IndexOf("\\"));
				foreach (string folderName in folder.Split('\\'))
				{
					if (folderName != "" & !folderName.EndsWith(":"))
					{
						text = text + "\\" + folderName;
						if (!Directory.Exists(text))
						{
							Directory.CreateDirectory(text);
						}
					}
				}
			}
		}

		/// <summary>
		/// Recursively copies a folder tree, skipping the temp, Dodatki, Kopija, logs and Priponka
		/// folders, which are compared by full path. Leaving out temp keeps the backup from copying
		/// into itself.
		/// </summary>
		private void CopyFolderWithSubsWithoutTempPath(string sourceFolder, string destinationFolder)
		{
			checked
			{
				string[] directories = Directory.GetDirectories(sourceFolder);
				CopyFolder(sourceFolder, destinationFolder);
				foreach (string text in directories)
				{
					if (text != TempPath & text != DodatkiPath & text != KopijaPath & text != logsPath & text != PriponkaPath)
					{
						string text2 = destinationFolder + text.Substring(text.LastIndexOf("\\"));
						CopyFolderWithSubsWithoutTempPath(text, text2);
					}
				}
			}
		}

		/// <summary>
		/// Copies the folder's direct files with overwrite, skipping desktop.ini. A file that fails
		/// is reported and the copy goes on.
		/// </summary>
		private void CopyFolder(string sourceFolder, string destinationFolder)
		{
			checked
			{
				string[] files = Directory.GetFiles(sourceFolder);
				if (!Directory.Exists(destinationFolder))
				{
					CreateFolder(destinationFolder);
				}
				foreach (string text in files)
				{
					if (new FileInfo(text).Name.ToLower() != "desktop.ini")
					{
						string destFileName = destinationFolder + text.Substring(text.LastIndexOf("\\"));
						try
						{
							File.Copy(text, destFileName, overwrite: true);
						}
						catch (Exception ex)
						{
							MessageBox.Show("Nastal je problem pri kopiranju datoteke " + text + Environment.NewLine + ex.ToString() + "\r\n" + "\r\nPosodobitev se bo nadaljevala brez izdelane varnostne kopije.", "Napaka pri izdelavi varnostne kopije", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
					}
				}
			}
		}

		/// <summary>
		/// All paths are derived from applicationStartupPath, which should be an absolute path
		/// without a trailing backslash, e.g. "C:\app" gives TempPath "C:\app\temp". The UI culture
		/// is set here for the UI thread and passed to the worker separately.
		/// </summary>
		public mainForm(bool fromSimpleShop, string applicationStartupPath, CultureInfo culture)
		{
			checked
			{
				Load += mainForm_Load;
				StartFromSimpleShop = false;
				filesToDownload = new List<fileDownloadStructure>();
				UpdateMustActivateAgain = false;
				totalDownloadFilesCheckPresenceRetryCount = 0;
				totalDownloadFilesContentRetryCount = 0;
				InitializeComponent();
				startupPath = applicationStartupPath;
				StartFromSimpleShop = fromSimpleShop;
				this.culture = culture;
				if (this.culture != null)
				{
					Thread.CurrentThread.CurrentUICulture = this.culture;
				}
				BackupPath = startupPath + "\\temp\\backup";
				TempPath = startupPath + "\\temp";
				DodatkiPath = startupPath + "\\Dodatki";
				KopijaPath = startupPath + "\\Kopija";
				logsPath = startupPath + "\\logs";
				PriponkaPath = startupPath + "\\Priponka";
			}
		}

		/// <summary>
		/// Fires every 5 s while a network call is timed. It triggers on the tick that finds
		/// timeoutCount above 24, i.e. the 26th tick, about 130 s. It then cancels the worker and
		/// offers a retry, which calls StartDownload again, or closes the form.
		/// </summary>
		private void TimerTimeout_Tick(object sender, EventArgs e)
		{
			checked
			{
				if (timeoutCount > 24)
				{
					TimerTimeout.Stop();
					BackgroundWorker1.CancelAsync();
					if (Interaction.MsgBox("Pri prenašanju posodobitvenih datotek je prišlo do napake." + Environment.NewLine + "Prenos ni bil uspešno opravljen, zato ponovno zaženite posodobitveno orodje." + Environment.NewLine + "Posodobitveni proces se bo zaprl.", MsgBoxStyle.RetryCancel, "Napaka") == MsgBoxResult.Retry)
					{
						StartDownload();
					}
					else
					{
						Close();
					}
				}
				timeoutCount++;
			}
		}

		/// <summary>
		/// Lists the note versions with each key inserted at index 0, reversing the dictionary
		/// order. Selecting index 0 raises SelectedIndexChanged, which shows that version's notes.
		/// </summary>
		private void SetComboboxVersion(bool updateDatabase)
		{
			if (InvokeRequired)
			{
				Invoke(new InvokeSub(SetComboboxVersion), updateDatabase);
				return;
			}
			foreach (string item in versionRTF.Keys)
			{
				ComboBoxVersion.Items.Insert(0, item);
			}
			if (ComboBoxVersion.Items.Count <= 0)
			{
				ComboBoxVersion.Enabled = false;
			}
			else
			{
				ComboBoxVersion.SelectedIndex = 0;
			}
			if (updateDatabase)
			{
				lDatabaseUpgradeDetected.Visible = true;
			}
			else
			{
				lDatabaseUpgradeDetected.Visible = false;
			}
		}

		private void ComboBoxVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowRTFBox(Conversions.ToString(ComboBoxVersion.SelectedItem));
		}

		/// <summary>
		/// Asks the user for a ZIP and accepts it only if the archive's main-program entry (matched
		/// ignoring case) is dated no later than validUntil. Cancelling, a missing file, a missing
		/// entry or an unreadable archive all return false.
		/// </summary>
		private bool CheckZipFileDate(ref string zipFileName, DateTime validUntil)
		{
			using (OpenFileDialog openFileDialog = new OpenFileDialog())
			{
				openFileDialog.DefaultExt = "*.zip";
				openFileDialog.CheckFileExists = true;
				openFileDialog.Filter = "ZIP files|*.zip";
				openFileDialog.Multiselect = false;
				openFileDialog.Title = "Odprite Obderen ZIP datoteko za nadgradnjo";
				if (openFileDialog.ShowDialog() == DialogResult.Cancel)
				{
					return false;
				}
				try
				{
					zipFileName = openFileDialog.FileName;
					if (!File.Exists(zipFileName))
					{
						return false;
					}
					ZipFile zipFile = new ZipFile(zipFileName)
					{
						Password = zipPassword
					};
					if (DateTime.Compare(zipFile[zipFile.FindEntry("Obderen.exe", ignoreCase: true)].DateTime, validUntil) > 0)
					{
						return false;
					}
				}
				catch (Exception projectError)
				{
					ProjectData.SetProjectError(projectError);
					Exception ex = projectError;
					ProjectData.ClearProjectError();
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Timer1 is enabled at design time with a 1 s interval, so this shows the seconds since
		/// the form was created.
		/// </summary>
		private void Timer1_Tick(object sender, EventArgs e)
		{
			updateTime = checked(updateTime + 1);
			Label1.Text = updateTime.ToString();
		}

		/// <summary>
		/// Kills every process whose lowercase name contains the fixed text, the same test
		/// IsSimpleShopRunning uses.
		/// </summary>
		private void KillSimpleShopApplication()
		{
			checked
			{
				Process[] processes = Process.GetProcesses();
				foreach (Process process in processes)
				{
					if (process.ProcessName.ToLower().Contains("obderen"))
					{
						process.Kill();
					}
				}
			}
		}

		[DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Besides the layout, this sets TimerTimeout's 5000 ms interval, which TimerTimeout_Tick's
		/// limit depends on. It also enables cancellation on the worker, starts Timer1, and hides
		/// the notes box until ShowRTFBox is called.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainForm));
			Label2 = new System.Windows.Forms.Label();
			Label3 = new System.Windows.Forms.Label();
			ProgressBar1 = new System.Windows.Forms.ProgressBar();
			BackgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			Label4 = new System.Windows.Forms.Label();
			Label5 = new System.Windows.Forms.Label();
			LinkLabel1 = new System.Windows.Forms.LinkLabel();
			RichTextBoxUpdate = new System.Windows.Forms.RichTextBox();
			LabelSkupaj = new System.Windows.Forms.Label();
			ProgressBarTotal = new System.Windows.Forms.ProgressBar();
			CheckBoxRunPrivitor = new System.Windows.Forms.CheckBox();
			TimerTimeout = new System.Windows.Forms.Timer(components);
			ComboBoxVersion = new System.Windows.Forms.ComboBox();
			rbServer2 = new System.Windows.Forms.RadioButton();
			rbServer1 = new System.Windows.Forms.RadioButton();
			rbServer1sql = new System.Windows.Forms.RadioButton();
			rbServer2sql = new System.Windows.Forms.RadioButton();
			ToolTip1 = new System.Windows.Forms.ToolTip(components);
			Label1 = new System.Windows.Forms.Label();
			lDatabaseUpgradeDetected = new System.Windows.Forms.Label();
			Timer1 = new System.Windows.Forms.Timer(components);
			SuspendLayout();
			Label2.AutoSize = true;
			Label2.Location = new System.Drawing.Point(12, 75);
			Label2.Name = "Label2";
			Label2.Size = new System.Drawing.Size(81, 13);
			Label2.TabIndex = 1;
			Label2.Text = "Hitrost prenosa:";
			Label3.AutoSize = true;
			Label3.Location = new System.Drawing.Point(12, 48);
			Label3.Name = "Label3";
			Label3.Size = new System.Drawing.Size(92, 13);
			Label3.TabIndex = 2;
			Label3.Text = "Velikost datoteke:";
			ProgressBar1.Location = new System.Drawing.Point(12, 105);
			ProgressBar1.Name = "ProgressBar1";
			ProgressBar1.Size = new System.Drawing.Size(495, 23);
			ProgressBar1.TabIndex = 3;
			BackgroundWorker1.WorkerReportsProgress = true;
			BackgroundWorker1.WorkerSupportsCancellation = true;
			Label4.AutoSize = true;
			Label4.Location = new System.Drawing.Point(12, 131);
			Label4.Name = "Label4";
			Label4.Size = new System.Drawing.Size(37, 13);
			Label4.TabIndex = 6;
			Label4.Text = "Status";
			Label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			Label5.Location = new System.Drawing.Point(12, 11);
			Label5.Name = "Label5";
			Label5.Size = new System.Drawing.Size(455, 33);
			Label5.TabIndex = 7;
			Label5.Text = "Prenašanje:";
			LinkLabel1.AutoSize = true;
			LinkLabel1.LinkColor = System.Drawing.Color.Black;
			LinkLabel1.Location = new System.Drawing.Point(425, 325);
			LinkLabel1.Name = "LinkLabel1";
			LinkLabel1.Size = new System.Drawing.Size(92, 13);
			LinkLabel1.TabIndex = 4;
			LinkLabel1.TabStop = true;
			LinkLabel1.Text = "O posodabljanju...";
			LinkLabel1.VisitedLinkColor = System.Drawing.Color.Black;
			RichTextBoxUpdate.AcceptsTab = true;
			RichTextBoxUpdate.Location = new System.Drawing.Point(12, 158);
			RichTextBoxUpdate.Name = "RichTextBoxUpdate";
			RichTextBoxUpdate.ReadOnly = true;
			RichTextBoxUpdate.Size = new System.Drawing.Size(495, 118);
			RichTextBoxUpdate.TabIndex = 2;
			RichTextBoxUpdate.Text = "";
			RichTextBoxUpdate.Visible = false;
			LabelSkupaj.AutoSize = true;
			LabelSkupaj.Location = new System.Drawing.Point(12, 279);
			LabelSkupaj.Name = "LabelSkupaj";
			LabelSkupaj.Size = new System.Drawing.Size(79, 13);
			LabelSkupaj.TabIndex = 15;
			LabelSkupaj.Text = "Skupen prenos";
			ProgressBarTotal.Location = new System.Drawing.Point(12, 295);
			ProgressBarTotal.Name = "ProgressBarTotal";
			ProgressBarTotal.Size = new System.Drawing.Size(495, 23);
			ProgressBarTotal.TabIndex = 16;
			CheckBoxRunPrivitor.AutoSize = true;
			CheckBoxRunPrivitor.Checked = true;
			CheckBoxRunPrivitor.CheckState = System.Windows.Forms.CheckState.Checked;
			CheckBoxRunPrivitor.Location = new System.Drawing.Point(15, 324);
			CheckBoxRunPrivitor.Name = "CheckBoxRunPrivitor";
			CheckBoxRunPrivitor.Size = new System.Drawing.Size(269, 17);
			CheckBoxRunPrivitor.TabIndex = 3;
			CheckBoxRunPrivitor.Text = "Po končani posodobitvi samodejno odpri Obderen";
			CheckBoxRunPrivitor.UseVisualStyleBackColor = true;
			TimerTimeout.Interval = 5000;
			ComboBoxVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			ComboBoxVersion.FormattingEnabled = true;
			ComboBoxVersion.Location = new System.Drawing.Point(344, 131);
			ComboBoxVersion.Name = "ComboBoxVersion";
			ComboBoxVersion.Size = new System.Drawing.Size(163, 21);
			ComboBoxVersion.TabIndex = 1;
			rbServer2.AutoSize = true;
			rbServer2.Enabled = false;
			rbServer2.Location = new System.Drawing.Point(499, 7);
			rbServer2.Name = "rbServer2";
			rbServer2.Size = new System.Drawing.Size(14, 13);
			rbServer2.TabIndex = 19;
			ToolTip1.SetToolTip(rbServer2, "Server 2");
			rbServer2.UseVisualStyleBackColor = true;
			rbServer1.AutoSize = true;
			rbServer1.Enabled = false;
			rbServer1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			rbServer1.Location = new System.Drawing.Point(479, 7);
			rbServer1.Name = "rbServer1";
			rbServer1.Size = new System.Drawing.Size(14, 13);
			rbServer1.TabIndex = 20;
			ToolTip1.SetToolTip(rbServer1, "Server 1");
			rbServer1.UseVisualStyleBackColor = true;
			rbServer1sql.AutoSize = true;
			rbServer1sql.Enabled = false;
			rbServer1sql.Location = new System.Drawing.Point(479, 26);
			rbServer1sql.Name = "rbServer1sql";
			rbServer1sql.Size = new System.Drawing.Size(14, 13);
			rbServer1sql.TabIndex = 21;
			ToolTip1.SetToolTip(rbServer1sql, "Server 1 SQL");
			rbServer1sql.UseVisualStyleBackColor = true;
			rbServer2sql.AutoSize = true;
			rbServer2sql.Enabled = false;
			rbServer2sql.Location = new System.Drawing.Point(499, 26);
			rbServer2sql.Name = "rbServer2sql";
			rbServer2sql.Size = new System.Drawing.Size(14, 13);
			rbServer2sql.TabIndex = 22;
			ToolTip1.SetToolTip(rbServer2sql, "Server 2 SQL");
			rbServer2sql.UseVisualStyleBackColor = true;
			Label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			Label1.AutoSize = true;
			Label1.ForeColor = System.Drawing.SystemColors.ControlDark;
			Label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			Label1.Location = new System.Drawing.Point(482, 279);
			Label1.Name = "Label1";
			Label1.Size = new System.Drawing.Size(25, 13);
			Label1.TabIndex = 23;
			Label1.Text = "000";
			lDatabaseUpgradeDetected.AutoSize = true;
			lDatabaseUpgradeDetected.ForeColor = System.Drawing.Color.Maroon;
			lDatabaseUpgradeDetected.Location = new System.Drawing.Point(263, 89);
			lDatabaseUpgradeDetected.Name = "lDatabaseUpgradeDetected";
			lDatabaseUpgradeDetected.Size = new System.Drawing.Size(244, 13);
			lDatabaseUpgradeDetected.TabIndex = 24;
			lDatabaseUpgradeDetected.Text = "POSODOBITEV VSEBUJE NADGRADNJO BAZE";
			lDatabaseUpgradeDetected.Visible = false;
			Timer1.Enabled = true;
			Timer1.Interval = 1000;
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(517, 345);
			Controls.Add(lDatabaseUpgradeDetected);
			Controls.Add(Label1);
			Controls.Add(rbServer2sql);
			Controls.Add(rbServer1);
			Controls.Add(rbServer1sql);
			Controls.Add(ComboBoxVersion);
			Controls.Add(CheckBoxRunPrivitor);
			Controls.Add(rbServer2);
			Controls.Add(ProgressBarTotal);
			Controls.Add(LabelSkupaj);
			Controls.Add(RichTextBoxUpdate);
			Controls.Add(LinkLabel1);
			Controls.Add(Label5);
			Controls.Add(Label4);
			Controls.Add(ProgressBar1);
			Controls.Add(Label3);
			Controls.Add(Label2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MaximumSize = new System.Drawing.Size(533, 384);
			MinimumSize = new System.Drawing.Size(533, 384);
			Name = "mainForm";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "Obderen posodobitev";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
