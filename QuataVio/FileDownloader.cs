/*
 * Keeps a folder of image files up to date on a worker thread. After checking the configured
 * folders and creating any that are missing, it reads a feature flag and builds a per-OEM URL from
 * the base URL. It then downloads a file list XML and fetches each listed file whose timestamp is
 * newer than the local copy. For each name, it copies whichever of the default or downloaded copy
 * is newer into the final folder. If the list cannot be downloaded, every file in the default
 * folder is copied instead, and any failure inside the worker just ends that run.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

using RalnoVia.Registration;

namespace RalnoVia.BeyondMedia
{
	public class FileDownloader
	{
		/// <summary>
		/// Name of the file list both on the server, where it is appended to the internal URL, and
		/// in the downloaded folder, where it is deleted after parsing.
		/// </summary>
		const string _FILES_XML = "FilesList.xml";
		/// <summary>
		/// The path is evaluated from the document node, so the root element must be DownloadFiles.
		/// Each FileName element's text is a file name, and its Timestamp attribute is a Windows
		/// file time.
		/// </summary>
		const string _FILENODES_PATH = "DownloadFiles/FileName";

		string _defaultFilesPath;
		string _downloadedFilesPath;
		string _finalFilesPath;
		string _baseURL;
		/// <summary>
		/// Set only by InitializeInternalObjects, and it ends with '/' so file names can be
		/// appended directly.
		/// </summary>
		string _internalURL;

		/// <summary>
		/// Latest worker started by StartUpdate; StopUpdate aborts it and clears the reference.
		/// </summary>
		Thread _updateThread;

		public string DefaultFilesPath
		{
			get { return _defaultFilesPath; }
			set { _defaultFilesPath = value; }
		}
        
		public string DownloadedFilesPath
		{
			get { return _downloadedFilesPath; }
			set { _downloadedFilesPath = value; }
		}
        
		public string FinalFilesPath
		{
			get { return _finalFilesPath; }
			set { _finalFilesPath = value; }
		}
        
		public string BaseURL
		{
			get { return _baseURL; }
			set { _baseURL = value; }
		}

		public string InternalURL
		{
			get { return _internalURL; }
		}

		/// <summary>
		/// Refilled from the feature manager on each run; when false, the worker returns before any
		/// network access or file copy.
		/// </summary>
		bool _shouldDownload = false;

		/// <summary>
		/// Leaves every path empty, so the properties must be set before StartUpdate or
		/// AreInputsValid rejects the run.
		/// </summary>
		public FileDownloader()
		{
			_defaultFilesPath = string.Empty;
			_downloadedFilesPath = string.Empty;
			_finalFilesPath = string.Empty;
			_baseURL = string.Empty;
		}

		public FileDownloader(string defaultFilesPath, string downloadedFilesPath, string finalFilesPath, string baseURL)
		{
			_defaultFilesPath = defaultFilesPath;
			_downloadedFilesPath = downloadedFilesPath;
			_finalFilesPath = finalFilesPath;
			_baseURL = baseURL;
		}

		/// <summary>
		/// Each call starts a new thread and overwrites _updateThread, so StopUpdate can only reach
		/// the most recent one.
		/// </summary>
		public void StartUpdate()
		{
			_updateThread = new Thread(new ThreadStart(UpdateImagesProc));
			_updateThread.Start();
		}

		/// <summary>
		/// Abort raises ThreadAbortException in UpdateImagesProc, whose handler calls ResetAbort so
		/// the worker ends quietly instead of the exception being rethrown.
		/// </summary>
		public void StopUpdate()
		{
			if (_updateThread == null)
				return;
			
			if (_updateThread.IsAlive == false)
			{
				_updateThread = null;
				return;
			}
			
			_updateThread.Abort();
			_updateThread = null;
		}

		/// <summary>
		/// Order matters here. Inputs are validated and folders created before
		/// InitializeInternalObjects, which needs _baseURL, and the flag that method reads decides
		/// whether anything is downloaded.
		/// </summary>
		void UpdateImagesProc()
		{
			try
			{
				if (!AreInputsValid())
					return;

				InitializeInternalObjects();

				if (!_shouldDownload)
					return;

				WebClient downloader = new WebClient();
            
				string xmlFilename;
				// Without a file list there are no per-file timestamps, so the fallback publishes
				// the default folder's files instead.
				if (!DownloadContentFile(downloader, out xmlFilename))
				{
					CopyDefaultFiles();
					return;
				}

				// Only names that stay inside every folder are returned, and SwapOutImages then
				// picks a source copy for each.
				ArrayList nameList = ParseXMLFile(downloader, xmlFilename);

				SwapOutImages(nameList);
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
			}
			catch (Exception)
			{}
		}

		/// <summary>
		/// Returns false at the first failing check. As a side effect it creates any missing
		/// folder, so a true result means the required folders exist. DefaultFilesPath may be
		/// empty, but DownloadedFilesPath, FinalFilesPath and BaseURL may not.
		/// </summary>
		bool AreInputsValid()
		{
			try
			{
				// Check if the default files path exists
				if (_defaultFilesPath != null && _defaultFilesPath != string.Empty)
				{
					try
					{
						DirectoryInfo d = new DirectoryInfo(_defaultFilesPath);
						if (!d.Exists)
							d.Create();
					}
					catch (Exception e)
					{
						throw new Exception("FileDownloader - Invalid Inputs: DefaultFilesPath is invalid\r\n", e);
					}
				}

				// Check if the downloaded files path exists
				if (_downloadedFilesPath == null || _downloadedFilesPath == string.Empty)
					throw new Exception("FileDownloader - Invalid Inputs: DownloadedFilesPath does not exist");
				else
				{
					try
					{
						DirectoryInfo d = new DirectoryInfo(_downloadedFilesPath);
						if (!d.Exists)
							d.Create();
					}
					catch (Exception e)
					{
						throw new Exception("FileDownloader - Invalid Inputs: DownloadedFilesPath is invalid", e);
					}
				}

				// Check if the final files path exists
				if (_finalFilesPath == null || _finalFilesPath == string.Empty)
					throw new Exception("FileDownloader - Invalid Inputs: FinalFilesPath does not exist");
				else
				{
					try
					{
						DirectoryInfo d = new DirectoryInfo(_finalFilesPath);
						if (!d.Exists)
							d.Create();
					}
					catch (Exception e)
					{
						throw new Exception("FileDownloader - Invalid Inputs: FinalFilesPath is invalid", e);
					}
				}

				// Check if the base URL is valid
				if (_baseURL == null || _baseURL == string.Empty)
					throw new Exception("FileDownloader - Invalid Inputs: BaseURL does not exist");
				else
				{
					try
					{
						// new Uri(string) throws for a relative string, so BaseURL must be
						// absolute.
						Uri u = new Uri(_baseURL);
					}
					catch (Exception e)
					{
						throw new Exception("FileDownloader - Invalid Inputs: BaseURL is invalid", e);
					}
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		void InitializeInternalObjects()
		{
			SingletonFeatureManager.Instance.GetFeatureAsBool(FeatureIndex.ShouldDownloadPitch, out _shouldDownload);
			if (!_shouldDownload)
				return;

			// Trimming first avoids a doubled slash: a base of "x/" with an OEM value of 12 gives
			// "x/12/". A non-numeric OEM value throws here, and the worker's catch ends the run.
			_internalURL = _baseURL.TrimEnd("/".ToCharArray());
			_internalURL = _internalURL + "/" + Convert.ToUInt32(SingletonFeatureManager.Instance.OEM, System.Globalization.NumberFormatInfo.InvariantInfo).ToString() + "/";
		}

		/// <summary>
		/// Timestamps are Windows file times. A timestamp of 0 deletes the local copy, so the later
		/// swap falls back to the default file. Otherwise the file is fetched when missing or
		/// older. For example, a local time of 100 against a list value of 200 triggers a download,
		/// then stamps the file with 200 so the next run compares equal and skips it.
		/// </summary>
		void DownloadFileIfNecessary(WebClient downloader, string filename, string downloadedTimestamp)
		{
			try
			{
				FileInfo d = new FileInfo(Path.Combine(_downloadedFilesPath, filename));

				long filetime = Convert.ToInt64(downloadedTimestamp, System.Globalization.NumberFormatInfo.InvariantInfo);

				if (filetime == 0)
				{
					d.Delete();
					return;
				}

				if (!d.Exists || (d.LastWriteTime.ToFileTime() < filetime))
				{
					downloader.DownloadFile(_internalURL + filename, d.FullName);
					d.LastWriteTime = DateTime.FromFileTime(filetime);
				}
			}
			catch (Exception)
			{}
		}

		/// <summary>
		/// Clears read-only on any previous list so DownloadFile can overwrite it. Any failure
		/// returns false and sends the worker to the default-file fallback.
		/// </summary>
		bool DownloadContentFile(WebClient downloader, out string xmlFilename)
		{
			xmlFilename = string.Empty;

			try
			{
				xmlFilename = Path.Combine(_downloadedFilesPath, _FILES_XML);

				// remove any read-only attributes
				if (File.Exists(xmlFilename))
				{
					FileAttributes attrs = File.GetAttributes(xmlFilename);
					attrs &= ~FileAttributes.ReadOnly;
					File.SetAttributes(xmlFilename, attrs);
				}

				downloader.DownloadFile(_internalURL + _FILES_XML, xmlFilename);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Uses every file name in the default folder. An empty DefaultFilesPath makes
		/// DirectoryInfo throw, which the worker's catch absorbs.
		/// </summary>
		void CopyDefaultFiles()
		{
			DirectoryInfo d = new DirectoryInfo(_defaultFilesPath);
			FileInfo[] files = d.GetFiles();

			ArrayList nameList = new ArrayList();
			
			foreach (FileInfo f in files)
			{
				nameList.Add(f.Name);
			}

			SwapOutImages(nameList);
		}

		ArrayList ParseXMLFile(WebClient downloader, string xmlFilename)
		{
			ArrayList retval = new ArrayList();

			try
			{
				XmlDocument doc = new XmlDocument();
				// A null resolver stops Load from fetching external resources such as a DTD.
				doc.XmlResolver = null;
				doc.Load(xmlFilename);

				XmlNodeList nodes = doc.SelectNodes(_FILENODES_PATH);

				foreach (XmlNode n in nodes)
				{
					// A name is kept only if it resolves inside the downloaded and final folders,
					// and inside the default folder when one is set; for example, "..\a.png" is
					// dropped.
					if (!IsInsideFolder(_downloadedFilesPath, n.InnerText) ||
						!IsInsideFolder(_finalFilesPath, n.InnerText) ||
						(_defaultFilesPath != null && _defaultFilesPath != string.Empty && !IsInsideFolder(_defaultFilesPath, n.InnerText)))
						continue;

					// The name is listed before the download attempt, so a failed or deleted
					// download still reaches SwapOutImages, which then uses the default copy if
					// present.
					retval.Add(n.InnerText);

					// A node without a Timestamp attribute throws here, which ends the loop and
					// returns only the names gathered so far.
					DownloadFileIfNecessary(downloader, n.InnerText, n.Attributes["Timestamp"].InnerText);
				}
            
				// The list is deleted after use, with read-only cleared first because Delete fails
				// on a read-only file.
				FileInfo d = new FileInfo(xmlFilename);
				if (d.Exists)
				{
					FileAttributes attrs = File.GetAttributes(xmlFilename);
					attrs &= ~FileAttributes.ReadOnly;
					File.SetAttributes(xmlFilename, attrs);

					d.Delete();
				}
			}
			catch (Exception)
			{}

			return retval;
		}

		/// <summary>
		/// The separator appended to the base stops a sibling such as "imgs" from matching folder
		/// "img". A rooted filename makes Path.Combine return it unchanged, so it passes only if it
		/// already lies under the folder. Invalid path characters return false.
		/// </summary>
		static bool IsInsideFolder(string folder, string filename)
		{
			try
			{
				string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string fullPath = Path.GetFullPath(Path.Combine(folder, filename));
				return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// For each name, copies to the final folder whichever source exists, or the newer one when
		/// both do. A tie favours the downloaded file because the comparison is strict. Names with
		/// neither source are skipped, and one file's failure does not stop the rest.
		/// </summary>
		void SwapOutImages(ArrayList filenameList)
		{
			DirectoryInfo defaultDirInfo = new DirectoryInfo(_defaultFilesPath);
			DirectoryInfo finalDirInfo = new DirectoryInfo(_finalFilesPath);

			foreach (string filename in filenameList)
			{
				try
				{
					FileInfo defaultFile = new FileInfo(Path.Combine(_defaultFilesPath, filename));
					FileInfo downloadedFile = new FileInfo(Path.Combine(_downloadedFilesPath, filename));
					FileInfo finalFile = new FileInfo(Path.Combine(_finalFilesPath, filename));
                
					// Wasn't there a file all along?
					if (!defaultFile.Exists && !downloadedFile.Exists)
					{
						// No files exists so don't do anything
						continue;
					}
					else
					{
						// Only one file existed
						if (defaultFile.Exists && !downloadedFile.Exists)
						{
							CopyFinalFile(defaultFile, finalFile);
							continue;
						}
						else if (!defaultFile.Exists && downloadedFile.Exists)
						{
							CopyFinalFile(downloadedFile, finalFile);
							continue;
						}

						// The new file downloaded is older than the default.  Use the default.
						if (downloadedFile.LastWriteTime < defaultFile.LastWriteTime)
							CopyFinalFile(defaultFile, finalFile);
						else
							CopyFinalFile(downloadedFile, finalFile);
					}
				}
				catch (Exception)
				{}
			}
		}

		/// <summary>
		/// An existing target has read-only cleared and is deleted first, since CopyTo with
		/// overwrite cannot replace a read-only file.
		/// </summary>
		void CopyFinalFile(FileInfo fromFile, FileInfo toFile)
		{
			try
			{
				// remove any read-only attributes
				if (toFile.Exists)
				{
					FileAttributes attrs = File.GetAttributes(toFile.FullName);
					attrs &= ~FileAttributes.ReadOnly;
					File.SetAttributes(toFile.FullName, attrs);        
					toFile.Delete();
				}

				fromFile.CopyTo(toFile.FullName, true);
			}
			catch (Exception)
			{}
		}
	}
}
