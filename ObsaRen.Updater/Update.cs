/*
 * Stages an application update and later installs it. A background worker asks a licensing service
 * which versions are newer, merges each version's file list into one list of per-file actions,
 * reads each file's size, downloads the files into a temp folder, backs up the install folder and
 * writes the list to disk. FinishUpdateByCopy, possibly in a fresh instance, reloads that list,
 * waits for the listed processes to exit, then deletes, appends or copies each file into place.
 * Callers see progress and errors only through the UpdateProgress event. A one-second Forms timer
 * counts time spent in blocking network calls and cancels the worker after about 26 ticks without
 * a reset. StartUpdate must run before Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Net;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Xml.Serialization;
using System.Globalization;
using System.Resources;
using System.Diagnostics;
using System.Text;
using PriviTorActivation = LanbeNo.PriviTorActivation;

namespace ObsaRen.Updater
{
	public class Update
	{
		#region "structures"
		/// <summary>
		/// One entry per server-relative path, merged across all newer versions; all members are
		/// public fields so XmlSerializer can persist the list between the staging and copying
		/// steps.
		/// </summary>
		[Serializable]
		public struct FileDownloadStructure
		{
			/// <summary>
			/// Overwritten by each later version that lists the same path, so the newest listing
			/// decides which version directory the file is fetched from.
			/// </summary>
			public string version;        //version of file update
			public string filename;       //url path to file on server for downloading
			public string localFileName;  //complete path of local filename
			public string shortFileName;  //short filename of local file for compare
			/// <summary>
			/// Built as temp folder + short name + running index, so two files with the same short
			/// name in different server folders do not overwrite each other in temp.
			/// </summary>
			public string tempFileName;   //name of file in temp folder

			/// <summary>
			/// CheckVersion always sets delete and download as an opposite pair;
			/// DownloadFilesContent may later clear download for skipped help or resource files and
			/// for files it already copied.
			/// </summary>
			public bool delete;           //flag for deletion from instalation 
			public bool download;         //flag for downloading from server

			/// <summary>
			/// Filled from the response Content-Length during the presence check; entries that are
			/// not downloaded get 0.
			/// </summary>
			public ulong filelength;        //real length of file on server and after downloading file
		}
		#endregion

		#region "Private variables region"

		/// <summary>
		/// Names appended after downloadUrl + "/" + version to address a file inside one version
		/// directory on the update server.
		/// </summary>
		private const string httpVersionFile = "/v.txt";
		private const string httpLicenceFile = "/l.txt";
		private const string httpLanguageFile = "/j.txt";
		private const string httpLicenceFileCommon = "/s.txt";
		private const string httpFileList = "/prenos.txt";
		private const string httpUpgradeText = "/prenos_opis.rtf";

		/// <summary>
		/// Set by the download loop when cancellation is pending; DoWork reads it to report a
		/// cancel instead of an error.
		/// </summary>
		private bool canceled = false;

		/// <summary>
		/// Maps version to its RTF release notes; ShowInfo joins all values into one document.
		/// </summary>
		private Dictionary<string, string> versionRTF;

		/// <summary>
		/// Null until CheckVersion or LoadFileDownloadInfo fills it; a null list after CheckVersion
		/// means the service returned no versions.
		/// </summary>
		private List<FileDownloadStructure> filesToDownload;

		private string downloadUrl = null;

		private string startupPath;

		private CultureInfo culture;

		private ResourceManager LocRM =
			new ResourceManager("ObsaRen.Updater.Strings", typeof(Update).Assembly);

		/// <summary>
		/// Lies inside tempPath, which lets DeleteFolder(tempPath, false) empty temp while keeping
		/// the backup.
		/// </summary>
		private string backupPath;
		private string tempPath;

		/// <summary>
		/// These folders, together with tempPath, are skipped when the install folder is backed up.
		/// </summary>
		private string dodatkiPath;
		private string kopijaPath;
		private string logsPath;

		/// <summary>
		/// Ticks counted by timerTimeout_Tick since the last reset; reset to 0 before every
		/// blocking request or read.
		/// </summary>
		private Int32 timeoutCount = 0;
		private string priponkaPath;

		private string appVersion;

		private string serialNumber;
		private string licGuid;
		private int licVersion;

		private bool useBetaChannel = false;

		/// <summary>
		/// When true, help files (.CHM) are never downloaded and DownloadComplete marks the run as
		/// faulty.
		/// </summary>
		private bool startedFromSimpleShop = true;

		private BackgroundWorker bwUpdate;

		/// <summary>
		/// This first instance has no Tick handler; getFileContent replaces it with a timer wired
		/// to timerTimeout_Tick at 1000 ms, and all later Start and Stop calls act on that
		/// replacement.
		/// </summary>
		private System.Windows.Forms.Timer timerTimeout = new System.Windows.Forms.Timer();

		private SelectLanguage language = new SelectLanguage();

		#endregion

		/// <summary>
		/// Paths are built by appending "\temp" and similar, so applicationStartupPath must not end
		/// in a backslash: "C:\App" gives backupPath "C:\App\temp\backup".
		/// </summary>
		public Update(bool fromSimpleShop, string applicationStartupPath, CultureInfo culture, string appVersion,
			string serialNumber, string licGuid, int licVersion)
		{
			startupPath = applicationStartupPath;
			startedFromSimpleShop = fromSimpleShop;
			this.appVersion = appVersion;
			this.serialNumber = serialNumber;
			this.licGuid = licGuid;
			this.licVersion = licVersion;
			this.culture = culture;

			if (this.culture != null)
			{
				// Only the constructing thread's UI culture changes; the worker thread keeps its
				// own.
				Thread.CurrentThread.CurrentUICulture = this.culture;
			}

			backupPath = startupPath + "\\temp\\backup";
			tempPath = startupPath + "\\temp";
			dodatkiPath = startupPath + "\\Dodatki";
			kopijaPath = startupPath + "\\Kopija";
			logsPath = startupPath + "\\logs";
			priponkaPath = startupPath + "\\Priponka";
		}

		#region "Public Members"
		/// <summary>
		/// Maps the service answer to an int: Success gives NewVersionAvailable, the two recognised
		/// error texts give AfterAllowed or ReactivationNeeded, and any other failure gives
		/// NoNewVersions.
		/// </summary>
		public static int CheckForNewVersion(bool useBetaChannel, string startupPath, string appVersion,
			string serialNumber, string licGuid, int licVersion)
		{
			PriviTorActivation.PriviTorUpdateType ret =
				CheckForUpdates(useBetaChannel, startupPath,
			appVersion, serialNumber, licGuid, licVersion);

			if (ret.Success)
			{
				return (int)UpdateRet.NewVersionAvailable;
			}
			else
			{
				if (!ret.Success && ret.Error == "AFTERALLOWED")
				{
					return (int)UpdateRet.AfterAllowed;
				}
				if (!ret.Success && ret.Error == "Reactivation needed")
				{
					return (int)UpdateRet.ReactivationNeeded;
				}
			}

			return (int)UpdateRet.NoNewVersions;
		}

		private static PriviTorActivation.PriviTorUpdateType CheckForUpdates(bool useBetaChannel, string startupPath,
			string appVersion, string serialNumber, string licGuid, int licVersion)
		{
			// The client waits at most 5000 ms; the version sent is the current version joined
			// with the OS version string by "-".
			PriviTorActivation.SimpleLicence sl =
				new PriviTorActivation.SimpleLicence();
			sl.Url = "http://licensing.example/Activation/SimpleLicence.svc";
			sl.Timeout = 5000;

			return sl.CheckForUpdates(
				GetCurrentVersion(appVersion, startupPath) + "-" + Environment.OSVersion.VersionString,
				serialNumber, licGuid, licVersion,
				true,
				UpdateRepositoryUrl.GetApplicationType(useBetaChannel), true, "Obderen");
		}


		public static string GetCurrentVersion(string appVersion, string startupPath)
		{
			string currentVersion = appVersion;

			try
			{
				currentVersion = File.ReadAllText(startupPath + "\\v.txt");

				// Case-insensitive test; the cut happens at the first "#", so "123456#sql" becomes
				// "123456".
				if (currentVersion.ToUpper().EndsWith("#SQL"))
				{
					currentVersion = currentVersion.Substring(0, currentVersion.IndexOf("#"));
				}

				if (currentVersion.Length == 6)
				{
					// Each Insert shifts later characters, so the positions 1, 3, 5 refer to the
					// string as it grows after each insertion.
					currentVersion = currentVersion.Insert(1, ".");
					currentVersion = currentVersion.Insert(3, ".");
					currentVersion = currentVersion.Insert(5, ".");
				}
				else
				{
					if (currentVersion.Length == 7)
					{
						currentVersion = currentVersion.Insert(1, ".");
						currentVersion = currentVersion.Insert(3, ".");
						currentVersion = currentVersion.Insert(6, ".");
					}
					else
					{
						currentVersion = appVersion;
					}
				}

				if (currentVersion.ToCharArray().Any(x => !Char.IsNumber(x) && x != '.'))
					currentVersion = appVersion;
			}
			catch
			{
				currentVersion = appVersion;
			}


			return currentVersion;
		}

		/// <summary>
		/// Deletes a file and ignores any exception it raises.
		/// </summary>
		private static void DeleteFileSafe(string fileName)
		{
			try
			{
				File.Delete(fileName);
			}
			catch { }
		}
		#endregion

		#region "public functions region"
		/// <summary>
		/// Cancels the update process
		/// </summary>
		public void Cancel()
		{
			// Throws if StartUpdate has not created bwUpdate; the request is only noticed between
			// 4096-byte reads in DownloadFilesContent.
			bwUpdate.CancelAsync();
		}

		public bool FinishUpdateByCopy()
		{
			try
			{
				// A fresh instance has no list in memory and reads the one saved by
				// SaveFileDownloadInfo. If that read fails, it waits 5 seconds, kills matching
				// processes and tries once more; a second failure ends up in the outer catch.
				if (filesToDownload == null)
				{
					try
					{
						LoadFileDownloadInfo();
					}
					catch
					{
						Thread.Sleep(5000);
						try
						{
							var workingProcesses = Process.GetProcesses();
							foreach (Process obderen in workingProcesses.Where(pr =>
								pr.ProcessName.ToLower() == "obderen" || pr.ProcessName.ToLower() == "obderen.exe"))
							{
								obderen.Kill();
							}
						}
						catch { }
						LoadFileDownloadInfo();
					}
				}
			}
			catch (Exception ex)
			{
				// Writes under Application.StartupPath, not the startupPath given to the
				// constructor.
				using (StreamWriter sr = File.CreateText(Application.StartupPath + "\\temp\\__newVerInfo.err"))
				{
					sr.WriteLine(ex.Message);
					sr.WriteLine(ex.StackTrace);
					sr.Close();
				}
				MessageBox.Show("Napaka pri posodobitvi: " + ex.Message, "Opozorilo",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}

			try
			{
				// Re-checks the process list after each OK; Cancel in the dialog aborts the whole
				// copy and returns false.
				while (IsSimpleShopRunning())
				{
					if (MessageBox.Show("Prosim zaprite Obderen predno nadaljujete.", "Obderen posodobitev", MessageBoxButtons.OKCancel,
						MessageBoxIcon.Exclamation) == DialogResult.Cancel)
					{
						MessageBox.Show("Posodabljanje prekinjeno.", "Obderen posodobitev", MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation);
						return false;
					}
				}


				// Entries are applied in list order. Delete entries remove the local file, falling
				// back to a ".bak" rename; download entries overwrite the local file from temp.
				// Entries with neither flag are left untouched. An exception stops the loop and
				// returns false, and files already replaced stay replaced.
				for (int i = 0; i <= filesToDownload.Count - 1; i++)
				{
					FileDownloadStructure listItem = filesToDownload[i];
					if (listItem.delete)
					{
						//delete files
						try
						{
							File.Delete(listItem.localFileName);
						}
						catch
						{
							try
							{
								File.Move(listItem.localFileName, listItem.localFileName + ".bak");
							}
							catch { }
						}
						continue;
					}

					if (listItem.download)
					{
						// This file's content is appended to the local copy instead of replacing
						// it.
						if (listItem.shortFileName.ToUpper() == "DBUPDATE.TXT")
						{
							string allText = File.ReadAllText(listItem.tempFileName);

							File.AppendAllText(listItem.localFileName, allText);
						}
						else
						{
							File.Copy(listItem.tempFileName, listItem.localFileName, true);
						}

						// The temp copy is removed only after a successful copy or append.
						File.Delete(listItem.tempFileName);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Napaka pri posodobitvi: " + ex.Message, "Opozorilo",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		/// <summary>
		/// Substring match on lowercased process names, so any process whose name contains one of
		/// the four fragments keeps FinishUpdateByCopy waiting.
		/// </summary>
		private bool IsSimpleShopRunning()
		{
			var workingProcesses = Process.GetProcesses();

			foreach (Process currentProcess in workingProcesses)
			{
				if (currentProcess.ProcessName.ToLower().Contains("obderen")) return true;
				if (currentProcess.ProcessName.ToLower().Contains("detectnetframework")) return true;
				if (currentProcess.ProcessName.ToLower().Contains("keeprunning")) return true;
				if (currentProcess.ProcessName.ToLower().Contains("rfidlogcomparer")) return true;
			}

			return false;
		}

		/// <summary>
		/// Writes XML despite the .bin extension and replaces any earlier file;
		/// LoadFileDownloadInfo reads the same path and throws if it is missing.
		/// </summary>
		private void SaveFileDownloadInfo()
		{
			using (Stream file = File.Open(tempPath + "\\__newVerInfo.bin", FileMode.Create))
			{
				XmlSerializer xz = new XmlSerializer(typeof(List<FileDownloadStructure>));
				xz.Serialize(file, filesToDownload);
				file.Close();
			}
		}
		private void LoadFileDownloadInfo()
		{
			using (Stream file = File.Open(tempPath + "\\__newVerInfo.bin", FileMode.Open))
			{
				XmlSerializer xz = new XmlSerializer(typeof(List<FileDownloadStructure>));
				filesToDownload = (List<FileDownloadStructure>)xz.Deserialize(file);
			}
		}
		/// <summary>
		/// Does nothing until CheckVersion has filled versionRTF.
		/// </summary>
		public void ShowInfo()
		{
			if (versionRTF != null)
			{
				Info infoForm = new Info();
				infoForm.SetContent(
					string.Join("",
								 versionRTF.Select(x => x.Value).ToArray()));

				infoForm.ShowDialog();
			}
		}

		/// <summary>
		/// Starts the update process
		/// </summary>
		public void StartUpdate(bool useBetaChannel)
		{
			this.useBetaChannel = useBetaChannel;

			// An empty URL is reported straight to UpdateProgress on the calling thread, and no
			// worker is started.
			downloadUrl = UpdateRepositoryUrl.GetUrl(-1, useBetaChannel);

			if (string.IsNullOrWhiteSpace(downloadUrl))
			{
				OnUpdateProgress(new UpdateProgressEventArgs("Url not available", new Exception("Url not available")));
				return;
			}

			// A new worker on every call; RunWorkerAsync passes no argument, so DoWork's
			// e.Argument is null and the worker thread's culture is not changed.
			bwUpdate = new BackgroundWorker();
			bwUpdate.WorkerReportsProgress = true;
			bwUpdate.WorkerSupportsCancellation = true;
			bwUpdate.DoWork += bwUpdate_DoWork;
			bwUpdate.ProgressChanged += bwUpdate_ProgressChanged;
			bwUpdate.RunWorkerCompleted += bwUpdate_RunWorkerCompleted;

			bwUpdate.RunWorkerAsync();
		}

		#endregion

		#region "events"
		/// <summary>
		/// Only exceptions escaping DoWork reach here; success is signalled earlier by a
		/// CompletedOK progress report.
		/// </summary>
		private void bwUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
				OnUpdateProgress(new UpdateProgressEventArgs("Napaka pri posodobitvi", e.Error));
		}

		/// <summary>
		/// When the worker is started from a UI thread, this runs on that thread, so UpdateProgress
		/// handlers may touch controls.
		/// </summary>
		private void bwUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.UserState is UpdateProgressEventArgs)
				OnUpdateProgress((UpdateProgressEventArgs)e.UserState);
		}

		/// <summary>
		/// Set by any step that fails; InitializeDownloads and DownloadComplete read or set it to
		/// stop the run.
		/// </summary>
		bool processFaulty = false;

		/// <summary>
		/// Steps run in order: prepare temp, build the file list, read sizes, download, back up,
		/// save the list. Each failing step reports and returns early, so the list is saved only
		/// after every download finished without cancel.
		/// </summary>
		private void bwUpdate_DoWork(object sender, DoWorkEventArgs e)
		{
			bwUpdate.ReportProgress(0, new UpdateProgressEventArgs(0, 0, "Posodabljanje..."));
			if (e.Argument != null)
			{
				Thread.CurrentThread.CurrentUICulture = (CultureInfo)e.Argument;
			}
			processFaulty = false;

			//tempPath
			try
			{
				// An existing temp folder is emptied except for the backup subfolder; a missing
				// one is created.
				if (Directory.Exists(tempPath))
				{
					DeleteFolder(tempPath, false);
				}
				else
				{
					CreateFolder(tempPath);
				}
			}
			catch (Exception ex)
			{
				bwUpdate.ReportProgress(0, new UpdateProgressEventArgs("Napaka pri pripravi datotek", ex));
				DownloadComplete(true);
				return;
			}

			try
			{
				bwUpdate.ReportProgress(0, new UpdateProgressEventArgs(0, 0, "Pričetek posodobitve"));
				// False means faulty or already current; a null list means the service listed no
				// versions.
				if (!InitializeDownloads())
				{
					processFaulty = true;
					DownloadComplete(true);
					return;
				}
				if (filesToDownload == null)
				{
					DownloadComplete(true);
					return;
				}
			}
			catch (Exception ex)
			{
				bwUpdate.ReportProgress(0, new UpdateProgressEventArgs("Napaka pri pripravi prenosa", ex));
				DownloadComplete(true);
				return;
			}
			SelectLanguage.AddLanguageManual("");

			try
			{
				bwUpdate.ReportProgress(0, new UpdateProgressEventArgs(0, 0, "Prenos"));
				ulong totalDownloadLength = 0;
				// The content step returns false only on cancel; throwing turns that into the
				// catch below, where the canceled flag tells a cancel from a network error.
				if (DownloadFilesCheckPresence(ref totalDownloadLength))
				{
					if (!DownloadFilesContent(totalDownloadLength))
					{
						throw new Exception();
					}
				}
			}
			catch (Exception ex)
			{
				if (canceled)
				{
					bwUpdate.ReportProgress(0, new UpdateProgressEventArgs(0, 0, "Prekinjeno")
					{
						Type = UpdateProgressType.Canceled
					});
					try
					{
						// After a cancel the partly downloaded temp files are removed, keeping the
						// backup folder.
						if (Directory.Exists(tempPath))
						{
							DeleteFolder(tempPath, false);
						}
					}
					catch { }
				}
				else
				{
					bwUpdate.ReportProgress(0, new UpdateProgressEventArgs("Napaka pri prenosu", ex));
				}
				DownloadComplete(true);
				return;
			}
			if (!Directory.Exists(tempPath))
			{
				Directory.CreateDirectory(tempPath);
			}
			if (!Directory.Exists(backupPath))
			{
				Directory.CreateDirectory(backupPath);
			}

			// Backup is best effort: exceptions are ignored, and CopyFolder reports each file that
			// fails to copy.
			try
			{
				//try to create backup of running program
				DeleteFolder(backupPath, true);
				CopyFolderWithSubsWithoutTempPath(startupPath, backupPath);
			}
			catch (Exception)
			{

			}


			// Saved only now, so FinishUpdateByCopy never sees a list whose downloads are
			// incomplete.
			SaveFileDownloadInfo();
			bwUpdate.ReportProgress(100, new UpdateProgressEventArgs(100, 100,
				"Na voljo nova različica")
			{
				Type = UpdateProgressType.CompletedOK
			});
		}
		#endregion

		#region "public events region"
		/// <summary>
		/// Occurs when the background process reports progress.
		/// </summary>
		public event UpdateProgressHandler UpdateProgress;
		/// <summary>
		/// Raised from the worker's ProgressChanged handler and, when the URL is missing, directly
		/// from StartUpdate.
		/// </summary>
		protected virtual void OnUpdateProgress(UpdateProgressEventArgs e)
		{
			if (UpdateProgress != null)
				UpdateProgress(this, e);
		}
		#endregion
		#region "private functions region"

		/// <summary>
		/// Not reset between calls, so once 11 WebExceptions have occurred over the instance's
		/// lifetime the next one is rethrown.
		/// </summary>
		int totalDownloadFilesCheckPresenceRetryCount = 0;
		/// <summary>
		/// Derives the local, short and temp names for every entry and, for download entries,
		/// issues a request only to read Content-Length. For "/bin/a.dll" under "C:\App", the first
		/// downloaded file gets local "C:\App\bin\a.dll", short "a.dll" and temp
		/// "C:\App\temp\a.dll0". A WebException resumes the scan at the failing index.
		/// </summary>
		private bool DownloadFilesCheckPresence(ref ulong totalFileLength, int startFileIndex = 0)
		{
			HttpWebResponse response;
			FileDownloadStructure listItem;
			int i = 0;
			int localTempIndex = 0;
			try
			{
				for (i = startFileIndex; i <= filesToDownload.Count - 1; i++)
				{
					listItem = filesToDownload[i];

					listItem.localFileName = startupPath + listItem.filename.Replace("/", "\\");
					listItem.shortFileName = listItem.filename.Substring(listItem.filename.LastIndexOf("/") + 1);
					listItem.tempFileName = tempPath + "\\" + listItem.shortFileName + localTempIndex.ToString();

					if (listItem.download)
					{
						timeoutCount = 0;
						timerTimeout.Start();

						HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(downloadUrl +
							 "/" + listItem.version +
							 listItem.filename);
						webRequest.Timeout = 6000;
						// The 6000 ms request timeout and the tick counter both apply here.
						response = (HttpWebResponse)webRequest.GetResponse();
						timerTimeout.Stop();

						listItem.filelength = (ulong)response.ContentLength;
						// Running total used by DownloadFilesContent to cap the overall byte
						// count.
						totalFileLength = totalFileLength + listItem.filelength;
						localTempIndex = localTempIndex + 1;
						response.GetResponseStream().Close();
					}
					else
					{
						listItem.filelength = 0;
					}
					// The entry is a struct copy, so it must be stored back or the new names and
					// length are lost.
					filesToDownload[i] = listItem;
				}
				bwUpdate.ReportProgress(0, new UpdateProgressEventArgs(0, 0, "Prenašam..."));
				return true;
			}
			catch (System.Net.WebException ex)
			{
				timerTimeout.Stop();

				totalDownloadFilesCheckPresenceRetryCount++;
				if (totalDownloadFilesCheckPresenceRetryCount > 10)
					throw new System.Net.WebException(ex.ToString());

				bwUpdate.ReportProgress(0, new UpdateProgressEventArgs("Napaka pri posodabljanju. Preverite vašo povezavo z omrežjem.", ex));
				// On retry totalFileLength keeps the lengths already added for earlier entries.
				return DownloadFilesCheckPresence(ref totalFileLength, i);
			}
		}

		/// <summary>
		/// Shared across all retries for the life of the instance, like the presence-check counter.
		/// </summary>
		int totalDownloadFilesContentRetryCount = 0;
		/// <summary>
		/// Downloads each download entry into its temp file in 4096-byte reads, reports per-file
		/// and overall progress, and creates the local folder chain the file will later be copied
		/// to. Returns false when cancelled; a WebException retries from the failing index.
		/// </summary>
		private bool DownloadFilesContent(ulong totalFileLength, int startFileIndex = 0)
		{
			Int64 contentLength;
			Int64 bytesWritten;
			int realIndex;
			int i = 0;
			FileDownloadStructure listItem;
			ulong totalWrittenBytes = 0;
			HttpWebResponse response = null;
			string tempPath;
			double speed = -1;
			int speedCounter = 0;
			Stopwatch sw = new Stopwatch();
			double speedBytes = 0;

			try
			{
				realIndex = startFileIndex;
				for (i = startFileIndex; i <= filesToDownload.Count - 1; i++)
				{
					realIndex = realIndex + 1;
					listItem = filesToDownload[i];

					if (listItem.download)
					{
                        // Help files are skipped when started from the shop or when the language
                        // check rejects them; RemoveAt plus Insert writes the modified copy back
                        // at the same index.
                        if (listItem.shortFileName.ToUpper().EndsWith(".CHM"))
                        {
                            if (startedFromSimpleShop || !SelectLanguage.CheckFileDownload(listItem.shortFileName))
                            {
                                listItem.download = false;
                                filesToDownload.RemoveAt(i);
                                filesToDownload.Insert(i, listItem);
                                continue;
                            }
                        }

                        // Resource DLLs are checked by their full server path, not the short name.
                        if (listItem.shortFileName.ToUpper().EndsWith("RESOURCES.DLL") 
                            && !SelectLanguage.CheckFileDownload(listItem.filename))
                        {
                            listItem.download = false;
                            filesToDownload.RemoveAt(i);
                            filesToDownload.Insert(i, listItem);
                            continue;
                        }


						HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(downloadUrl +
							 "/" + listItem.version +
							 listItem.filename);
						// No request timeout (-1); stalls are caught only by the tick counter.
						webRequest.Timeout = -1;

						timeoutCount = 0;
						timerTimeout.Start();
						response = (HttpWebResponse)webRequest.GetResponse();
						timerTimeout.Stop();

						contentLength = response.ContentLength;

						// Overall percent is (i + 1) * 100 / count, e.g. the third file of 8 gives
						// 300 / 8 = 37.
						bwUpdate.ReportProgress(0, new UpdateProgressEventArgs(
							0,
							(i + 1) * 100 / filesToDownload.Count,
							 "(" + realIndex.ToString() +
							  "/" + filesToDownload.Count.ToString() + ") " + listItem.shortFileName));
						// For "/a/b/c.dll" this creates startupPath\a and startupPath\a\b, so the
						// final copy has a target folder.
						tempPath = listItem.filename.Substring(0,
							listItem.filename.LastIndexOf("/"));

						string[] folders = tempPath.Split("/".ToCharArray());
						tempPath = startupPath;
						foreach (string item in folders)
						{
							if (!string.IsNullOrWhiteSpace(item))
							{
								tempPath = tempPath + "\\" + item;
								if (!Directory.Exists(tempPath))
								{
									Directory.CreateDirectory(tempPath);
								}
							}
						}

						using (FileStream fs = new FileStream(listItem.tempFileName, FileMode.Create))
						{
							bytesWritten = 0;
							speed = -1;
							speedCounter = 0;
							speedBytes = 0;
							while (true)
							{
								// Cancellation is checked once per chunk, before each read.
								if (bwUpdate.CancellationPending)
								{
									canceled = true;
									break;
								}
								sw.Start();
								byte[] dataByteBuffer = new byte[4096];

								timeoutCount = 0;
								timerTimeout.Start();
								int numberOfDataBytesInBuffer =
									response.GetResponseStream().Read(dataByteBuffer, 0, 4096);
								timerTimeout.Stop();

								bytesWritten = bytesWritten + numberOfDataBytesInBuffer;
								totalWrittenBytes = totalWrittenBytes + (ulong)numberOfDataBytesInBuffer;
								speedBytes = speedBytes + numberOfDataBytesInBuffer;

								// Per-file percent; a response without length (-1 or 0) reports 0.
								int percentageCompletion = contentLength > 0
									? (int)(bytesWritten * 100 / contentLength)
									: 0;


								// Keeps the overall byte count from passing the total measured in
								// the presence check.
								if (totalWrittenBytes > totalFileLength)
								{
									totalWrittenBytes = totalFileLength;
								}

								if (numberOfDataBytesInBuffer == 0)
								{
									break;
								}
								else
								{
									fs.Write(dataByteBuffer, 0, numberOfDataBytesInBuffer);
									sw.Stop();
									speedCounter++;
									// Every 10 chunks the speed is computed from bytes over the
									// stopwatch time, e.g. 40960 bytes in 500 ms gives 81920 bytes
									// per second; the stopwatch runs only while reading and
									// writing.
									if (speedCounter >= 10)
									{
										if (sw.ElapsedMilliseconds != 0)
											speed = speedBytes / (sw.ElapsedMilliseconds / 1000d);
										sw.Reset();
										speedBytes = 0;
										speedCounter = 0;

										bwUpdate.ReportProgress(
											percentageCompletion,
											new UpdateProgressEventArgs(
												percentageCompletion,
												(i + 1) * 100 / filesToDownload.Count,
												"(" + realIndex.ToString() +
												"/" + filesToDownload.Count.ToString() + ") " + listItem.shortFileName)
											{
												Length = contentLength,
												Read = bytesWritten,
												CurrentSpeed = speed
											});
									}
								}
							}//while (true)

							response.GetResponseStream().Close();
							fs.Close();

							if (!canceled)
							{
								// The updater executable and its resources are copied into place
								// at once and their download flag is cleared, so
								// FinishUpdateByCopy skips them.
								if (listItem.filename.ToLower().Contains("applyupdate.exe")
									|| listItem.filename.ToLower().Contains("applyupdate.resources"))
								{
									File.Copy(
										listItem.tempFileName, listItem.localFileName, true);
									File.Delete(listItem.tempFileName);
									listItem.download = false;
								}
							}
						}//using (FileStream fs = new FileStream())
					}

					if (!canceled)
					{
						// Stores the possibly changed copy back so the saved list reflects cleared
						// download flags.
						filesToDownload[i] = listItem;
						bwUpdate.ReportProgress(
							100,
							new UpdateProgressEventArgs(
								100,
								(i + 1) * 100 / filesToDownload.Count,
								"(" + realIndex.ToString() +
								"/" + filesToDownload.Count.ToString() + ") " + listItem.shortFileName));
					}
					else
					{
						bwUpdate.ReportProgress(100, new UpdateProgressEventArgs(100, 100, "Prekinjeno...")
						{
							Type = UpdateProgressType.Canceled
						});
						break;
					}
				}
				return !canceled;
			}
			catch (System.Net.WebException ex)
			{
				// A retry restarts at the failing file, with the overall byte count and file
				// counter starting over from that index.
				timerTimeout.Stop();
				if (response != null)
					response.Close();

				totalDownloadFilesContentRetryCount++;
				if (totalDownloadFilesContentRetryCount > 10)
					throw new System.Net.WebException(ex.ToString());

				bwUpdate.ReportProgress(0,
					new UpdateProgressEventArgs("Napaka pri posodabljanju. Preverite vašo povezavo z omrežjem. Število poskusov: " +
					totalDownloadFilesContentRetryCount.ToString() + " / 10",
					null));
				return DownloadFilesContent(totalFileLength, i);
			}
		}

		/// <summary>
		/// Returns false only when the service reports no success. Otherwise it builds
		/// filesToDownload by merging the file lists of the returned versions in order. Any
		/// exception sets processFaulty and still returns true, so InitializeDownloads stops the
		/// run on the flag.
		/// </summary>
		private bool CheckVersion()
		{
			try
			{
				PriviTorActivation.PriviTorUpdateType ret = CheckForUpdates(useBetaChannel, startupPath,
				appVersion, serialNumber, licGuid, licVersion);

				if (!ret.Success) return false;

				string[] newVersions = ret.Versions;

				if (newVersions != null)
				{
					filesToDownload = new List<FileDownloadStructure>();
					versionRTF = new Dictionary<string, string>();
					bool lastVersionReached = false;
					foreach (string newVersion in newVersions)
					{
						if (!lastVersionReached)
						{
							string verCode = getUpdateTextInfo(newVersion);
							if (verCode.Length > 0)
								versionRTF.Add(newVersion, verCode);

							string[] fileListRaw = getFileList(newVersion);
							if (fileListRaw == null)
							{
								throw new Exception("Napaka na posodobitvenem strežniku - /prenos.txt.");
							}
							foreach (string rawFileListItem in fileListRaw)
							{
								string fileListItem = rawFileListItem;

								bool delete = false;
								// A leading "#" marks the path for deletion instead of download.
								if (fileListItem.StartsWith("#"))
								{
									fileListItem = fileListItem.Substring(1);
									delete = true;
								}


								bool found = false;
								// This file is never merged, so every version that lists it adds
								// its own entry and each copy is appended in turn; other paths
								// match case-sensitively.
								if (fileListItem.ToUpper() != "/DBUPDATE.TXT")
								{
									for (int j = 0; j < filesToDownload.Count; j++)
									{
										FileDownloadStructure item = filesToDownload[j];
										if (item.filename == fileListItem)
										{
											found = true;
											item.version = newVersion;
											if (delete)
											{
												item.delete = true;
												item.download = false;
											}
											else
											{
												item.delete = false;
												item.download = true;
											}
											filesToDownload[j] = item;
										}
									}
								}
								if (!found)
								{
									FileDownloadStructure item = new FileDownloadStructure();
									if (delete)
									{
										item.download = false;
										item.delete = true;
									}
									else
									{
										item.download = true;
										item.delete = false;
									}
									item.version = newVersion;
									item.filename = fileListItem;
									filesToDownload.Add(item);
								}
							}

							// A version ending in "@" is itself processed, "@" included in its
							// URLs, and every later version is ignored.
							if (newVersion.EndsWith("@"))
							{
								lastVersionReached = true;
							}
						}
					}
				}
			}
			catch (Exception)
			{
				processFaulty = true;
				return true;
			}

			return true;
		}

		/// <summary>
		/// Fetches a version's file list, drops line breaks and splits on "|", e.g.
		/// "/a.dll|#/b.dll\r\n" gives "/a.dll" and "#/b.dll". Empty content or an error returns
		/// null, which makes CheckVersion throw.
		/// </summary>
		private string[] getFileList(string version)
		{
			string[] retVal = null;
			try
			{
				string content = getFileContent(downloadUrl + "/" +
					 version + httpFileList, "ASCII", true);
				if (content.Length > 0)
				{
					content = content.Replace("\r", "");
					content = content.Replace("\n", "");
					content = content.Replace("\r\n", "");
					retVal = content.Split("|".ToCharArray(),
						StringSplitOptions.RemoveEmptyEntries);
				}
			}
			catch (Exception exc)
			{
				bwUpdate.ReportProgress(0, new UpdateProgressEventArgs("Napaka pri pridobivanju seznama.", exc));
				processFaulty = true;
			}
			return retVal;
		}

		/// <summary>
		/// Release notes are optional: errors are swallowed and showError is false, so a missing
		/// file yields "".
		/// </summary>
		private string getUpdateTextInfo(string version)
		{
			string retVal = "";
			try
			{
				timeoutCount = 0;
				timerTimeout.Start();
				retVal = getFileContent(downloadUrl + "/" +
					version + httpUpgradeText, "win1250", false);
				timerTimeout.Stop();
			}
			catch (Exception)
			{
				timerTimeout.Stop();
			}
			return retVal;
		}

		/// <summary>
		/// Returns false both when already current (reported as a message) and when any step set
		/// processFaulty.
		/// </summary>
		private bool InitializeDownloads()
		{
			if (!CheckVersion())
			{
				if (processFaulty)
					return false;
				else
				{
					bwUpdate.ReportProgress(0, new UpdateProgressEventArgs("Program je že posodobljen.", null));
					return false;
				}
			}
			if (processFaulty)
				return false;
			return true;
		}


		/// <summary>
		/// Reads the whole body into memory and decodes it with one of three encodings; a body
		/// without a positive Content-Length, or any error, returns "". An unrecognised encoding
		/// name returns "0".
		/// </summary>
		private string getFileContent(string httpFileName, string useEncoding = "ASCII", bool showError = true)
		{
			WebResponse response = null;
			try
			{
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(new Uri(httpFileName));
				webRequest.Timeout = 60000;

				timeoutCount = 0;
				// Each call replaces the shared timer, so the tick handler is wired only after the
				// first call here.
				timerTimeout = new System.Windows.Forms.Timer();
				timerTimeout.Tick += new EventHandler(timerTimeout_Tick);
				timerTimeout.Interval = 1000;
				timerTimeout.Start();
				response = webRequest.GetResponse();
				timerTimeout.Stop();

				string retVal = "0";

				//Download
				Int64 contentLength = response.ContentLength;
				if (contentLength > 0)
				{
					Byte[] buffer;
					using (MemoryStream outputFile = new MemoryStream())
					{
						//Save
						while (true)
						{
							byte[] dataByteBuffer = new byte[4096];

							timeoutCount = 0;
							timerTimeout.Start();
							int numberOfDataBytesInBuffer =
								response.GetResponseStream().Read(dataByteBuffer, 0, 4096);
							timerTimeout.Stop();

							if (numberOfDataBytesInBuffer == 0)
								break;

							outputFile.Write(dataByteBuffer, 0, numberOfDataBytesInBuffer);
						}

						buffer = outputFile.ToArray();
						response.GetResponseStream().Close();
						outputFile.Close();
					}
					if (useEncoding.Equals("ASCII"))
						retVal = Encoding.ASCII.GetString(buffer, 0, (int)contentLength);
					if (useEncoding.Equals("UTF-8"))
						retVal = Encoding.UTF8.GetString(buffer, 0, (int)contentLength);
					if (useEncoding.Equals("win1250"))
						retVal = Encoding.GetEncoding(1250).GetString(buffer, 0, (int)contentLength);

					return retVal;
				}
			}
			catch (Exception exc)
			{
				timerTimeout.Stop();
				if (showError)
				{
					bwUpdate.ReportProgress(0, new UpdateProgressEventArgs("Napaka pri pridobivanju vsebine.", exc));
					processFaulty = true;
				}
			}
			finally
			{
				if (response != null)
					response.Close();
			}
			return "";
		}

		/// <summary>
		/// Runs once per second on the thread that owns the timer's message loop. When the count is
		/// already above 24, i.e. on the 26th tick without a reset, it stops the timer, requests
		/// worker cancellation and reports an error.
		/// </summary>
		private void timerTimeout_Tick(Object sender, EventArgs e)
		{
			if (timeoutCount > 24)
			{
				timerTimeout.Stop();
				bwUpdate.CancelAsync();
				bwUpdate.ReportProgress(0, new UpdateProgressEventArgs("Prišlo je do napake pri prenašanju datotek.", null));
				DownloadComplete(true);
			}
			timeoutCount++;
		}

		/// <summary>
		/// Its only effect is to set processFaulty when started from the shop.
		/// </summary>
		private void DownloadComplete(bool cancelled)
		{
			if (startedFromSimpleShop)
			{
				processFaulty = true;
				return;
			}
		}

		/// <summary>
		/// Deletes all files and folders within a given folder, including or excluding backup path
		/// </summary>
		/// <param name="folder">The folder to delete</param>
		/// <remarks></remarks>
		private void DeleteFolder(string folder, bool includeBackup = false)
		{
			// Clears content recursively but never removes the folder passed in; when
			// includeBackup is false, any subfolder whose path contains backupPath is left whole.
			// Files or folders that cannot be deleted are skipped silently.
			foreach (string f in Directory.GetDirectories(folder))
			{
				if (includeBackup || !f.Contains(backupPath))
				{
					DeleteFolder(f, includeBackup);
					DeleteFilesInFolder(f);
					try
					{
						Directory.Delete(f);
					}
					catch (Exception)
					{
					}
				}
			}
			DeleteFilesInFolder(folder);
		}
		/// <summary>
		/// Deletes all files within a given folder
		/// </summary>
		/// <param name="folder">The folder to delete the files for</param>
		/// <remarks></remarks>
		private void DeleteFilesInFolder(string folder)
		{
			foreach (string f in Directory.GetFiles(folder))
			{
				try
				{
					File.Delete(f);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Rebuilds the path one piece at a time from the part before the first backslash, e.g.
		/// "C:\App\temp" creates "C:\App" then "C:\App\temp"; pieces ending in ":" are skipped
		/// because the start already holds them. A path with no backslash makes Substring throw.
		/// </summary>
		private void CreateFolder(string folder)
		{
			string path = folder.Substring(0, folder.IndexOf("\\"));
			string[] listFolder = folder.Split("\\".ToCharArray());
			foreach (string item in listFolder)
			{
				if (!string.IsNullOrWhiteSpace(item) && !item.EndsWith(":"))
				{
					path = path + "\\" + item;
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}
				}
			}
		}

		/// <summary>
		/// Copy files in specific folder with all files and folders
		/// </summary>
		/// <param name="sourceFolder">Folder to copy</param>
		/// <param name="destinationFolder">Where to copy folder</param>
		private void CopyFolderWithSubsWithoutTempPath(string sourceFolder, string destinationFolder)
		{
			// Exact string comparison against the five excluded folders; since backupPath lies
			// inside tempPath, the backup is never copied into itself.
			string[] folders = Directory.GetDirectories(sourceFolder);
			CopyFolder(sourceFolder, destinationFolder);
			foreach (string folder in folders)
			{
				if (folder != tempPath &&
					folder != dodatkiPath &&
					folder != kopijaPath &&
					folder != logsPath &&
					folder != priponkaPath)
				{
					string name = destinationFolder + folder.Substring(folder.LastIndexOf("\\"));
					CopyFolderWithSubsWithoutTempPath(folder, name);
				}
			}
		}

		/// <summary>
		/// Copy files in specific folder
		/// </summary>
		/// <param name="sourceFolder">Folder to copy</param>
		/// <param name="destinationFolder">Where to copy folder</param>
		private void CopyFolder(string sourceFolder, string destinationFolder)
		{
			// desktop.ini is skipped; a file that fails to copy is reported and the rest are still
			// copied.
			string[] files = Directory.GetFiles(sourceFolder);
			if (!Directory.Exists(destinationFolder))
			{
				CreateFolder(destinationFolder);
			}
			foreach (string file in files)
			{
				if (new FileInfo(file).Name.ToLower() == "desktop.ini") continue;
				string name = destinationFolder + file.Substring(file.LastIndexOf("\\"));
				try
				{
					File.Copy(file, name, true);
				}
				catch (Exception ex)
				{
					bwUpdate.ReportProgress(0,
						 new UpdateProgressEventArgs("Nastal je problem pri kopiranju datoteke " + file + ". Posodobitev se bo nadaljevala brez izdelane varnostne kopije.",
						  ex));
				}
			}
		}

		#endregion
	}
}
